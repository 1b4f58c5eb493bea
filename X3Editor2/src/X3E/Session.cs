/*
 * Models saved editor sessions. Each Session is a named list of recently opened files, each paired
 * with a plugin ID, plus the active tab index and an isDefault flag. SessionList holds the named
 * sessions alongside a separate auto-saved session named "_lastState". Its activeSession property
 * treats isDefault as the marker of the active session across both. The remaining types are list
 * containers for supported file types, file associations and URIs, and UriList skips duplicates.
 */
using System;
using System.Collections.Generic;

namespace GALRALIX.X3E
{
	struct RecentFile
	{
		public string fileName;
		public string pluginID;

		public RecentFile(string file, string plugin) { fileName = file; pluginID = plugin; }
	}

	class Session : List<RecentFile>, ICloneable, IComparable<Session>
	{
		public bool isDefault;
		public int activeTab;

		public string name { get; set; }

		public Session()
		{
		}

		public Session(string name)
		{
			this.name = name;
		}

		/// <summary>
		/// RecentFile is a struct, so AddRange copies each entry into the new session.
		/// </summary>
		public Session Clone()
		{
			Session session = new Session();
			session.name = name;
			session.isDefault = isDefault;
			session.activeTab = activeTab;
			session.AddRange(this);
			return session;
		}

		object ICloneable.Clone()
		{
			return Clone();
		}

		int IComparable<Session>.CompareTo(Session other)
		{
			// Compares names case-sensitively, whereas the SessionList name indexer ignores case.
			return string.Compare(this.name, other.name);
		}
	}

	class SessionList : List<Session>, ICloneable
	{
		public Session autoSavedSession;

		public SessionList()
		{
			autoSavedSession = new Session("_lastState");
		}

		public Session activeSession
		{
			get
			{
				// The first flagged session in the list wins, and the auto-saved session is
				// checked only after all of them.
				foreach (Session session in this)
				{
					if (session.isDefault)
					{
						return session;
					}
				}
				if (autoSavedSession != null && autoSavedSession.isDefault)
				{
					return autoSavedSession;
				}

				return null;
			}
			set
			{
				// Clears the flag on every other session, so at most one stays flagged; assigning
				// null clears them all.
				foreach (Session session in this)
				{
					session.isDefault = (session == value);
				}

				if (autoSavedSession != null)
				{
					autoSavedSession.isDefault = (autoSavedSession == value);
				}
			}
		}

		public Session this[string name]
		{
			get
			{
				foreach (Session session in this)
				{
					// Case-insensitive, so "Work" finds a session named "work".
					if (string.Compare(session.name, name, true) == 0)
					{
						return session;
					}
				}

				return null;
			}
		}

		object ICloneable.Clone()
		{
			return Clone();
		}

		public SessionList Clone()
		{
			SessionList list = new SessionList();
			ForEach((s) => { list.Add(s.Clone()); });

			// The auto-saved session is shared by reference between the original and the clone,
			// while the listed sessions are cloned.
			list.autoSavedSession = autoSavedSession;

			return list;
		}
	}

	public class SupportedFileType
	{
		public string name { get; private set; }
		public string[] supportedExtensions { get; private set; }

		public SupportedFileType() { }

		public SupportedFileType(string name, params string[] fileDialogExtensions)
		{
			this.name = name;
			this.supportedExtensions = fileDialogExtensions;
		}
	}

	public class SupportedFiles : List<SupportedFileType>
	{
		private List<string> m_fileNameHints = new List<string>();

		public List<string> fileNameHints { get { return m_fileNameHints; } }

		public SupportedFiles() { }
		public SupportedFiles(params SupportedFileType[] args) { this.AddRange(args); }
	}

	public class AssociatedFiles : List<FileAssociation>
	{
		public AssociatedFiles() { }
		public AssociatedFiles(params FileAssociation[] args) { this.AddRange(args); }
	}

	public class UriList : List<Uri>
	{
		public UriList()
		{ }
		public UriList(IEnumerable<Uri> list)
			: base(list)
		{ }

		public void Add(string url)
		{
			// UriBuilder supplies a default scheme when the string has none, then the Uri overload
			// applies the duplicate check.
			UriBuilder builder = new UriBuilder(url);
			Add(builder.Uri);
		}

		public void Add(Uri uri)
		{
			// Uri's == operator compares values, so an equal address added twice is kept only
			// once.
			if (Find(u => u == uri) == null)
			{
				base.Add(uri);
			}
		}
	}
}
