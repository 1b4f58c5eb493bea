/*
 * Models update data for components. A ComponentVersion holds a version number, a changelog and
 * file entries, and a ComponentVersionChain keeps one component's versions sorted newest first.
 * GetVersionSnapshot folds a chain from oldest to newest into one version, in which each file name
 * appears once with the action and MD5 from the newest version that lists it. UpdateCommon holds
 * shared file and folder names.
 */
using System;
using System.IO;
using System.Collections.Generic;

namespace GALRALIX.X3E.InternetUpdate
{
	class ComponentVersion : IComparable<ComponentVersion>
	{
		public Version version;
		public string changelog;

		public enum FileAction {add, delete}

		public class File
		{
			public string fileName;
			public string md5;
			public FileAction action;
			public UriList uris = new UriList();
		}

		public class FileList : List<File>
		{
			public File Find(string fileName)
			{
				return Find(
					delegate (File f) { return f.fileName == fileName; }
				);
			}
		}

		/// <summary>
		/// The comparison is reversed (other against this), so a sorted list of versions puts the
		/// highest version at index 0.
		/// </summary>
		public int CompareTo(ComponentVersion other)
		{
			return other.version.CompareTo(version);
		}

		public FileList files = new FileList();
	}

	class ComponentVersionChain : SortedList<ComponentVersion, ComponentVersion>
	{
		public string componentID;
		public ComponentVersionChain(string id) { componentID = id; }
		public ComponentVersion latestVersion { get { return Count > 0 ? Keys[0] : null; } }
		public void Add(ComponentVersion version)
		{
			// SortedList rejects a duplicate key with an exception, so two entries with equal
			// version numbers cannot both be added.
			base.Add(version, version);
		}

		public new ComponentVersion this[int index]
		{
			get
			{
				return Keys[index];
			}
		}
		
		public ComponentVersion GetVersionSnapshot()
		{
			if (Count == 0) return null;
			ComponentVersion snapshot = new ComponentVersion();
			// The walk runs from the oldest entry at the last index to the newest, so later
			// versions overwrite earlier file entries.
			for (int i = Count - 1; i >= 0; i--)
			{
				ComponentVersion v = this[i];
				Append(snapshot, v);
			}
			return snapshot;
		}

		private void Append(ComponentVersion snapshot, ComponentVersion v)
		{
			foreach (ComponentVersion.File f in v.files)
			{
				ComponentVersion.File sf = snapshot.files.Find(f.fileName);
				if (sf == null)
				{
					sf = new ComponentVersion.File();
					sf.fileName = f.fileName;
					snapshot.files.Add(sf);

				}
				sf.action = f.action;
				sf.md5 = f.md5;
			}
			snapshot.changelog = v.changelog;
			snapshot.version = v.version;
		}

	}

	class UpdateCommon
	{
		protected const string UPDATE_FILES = "_update.files";
		protected const string DELETE_FILES = "_delete.files";
		protected const string COMPONENT_VERSIONS = "_component.versions";
		protected const string UPDATE_DIR = "Updates";
	}
}
