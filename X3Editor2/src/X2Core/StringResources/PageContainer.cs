/*
 * Keeps an ordered list of pages and looks them up by id, passing every searched id through
 * NormalizePageId so a subclass can map several ids onto one page. LoadXml runs the nested Loader
 * over a game text file; the Loader merges what it reads into existing pages and strings, so
 * loading several files in turn lets later ones override earlier ones. SaveToFile writes the pages
 * back in list order as language, page and t elements.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using GALRALIX.XML;

namespace GALRALIX.X2Core.StringResources
{
	/// <summary>
	/// Pages of strings as a game text file holds them:
	/// &lt;language id&gt;&lt;page id title descr voice&gt;&lt;t id&gt;text&lt;/t&gt;...
	/// </summary>
	public class PageContainer : IEnumerable<Page>
	{
		protected List<Page> m_pages = new List<Page>();

		public int langID { get; set; }

		public int Count
		{
			get { return m_pages.Count; }
		}

		public Page this[int index]
		{
			get { return m_pages[index]; }
		}

		public virtual bool isReadOnly
		{
			get { return false; }
		}

		public int IndexOf(Page page)
		{
			return m_pages.IndexOf(page);
		}

		public Page Find(int id)
		{
			id = NormalizePageId(id);
			return m_pages.Find(p => p.id == id);
		}

		/// <summary>
		/// Adds an empty page.
		/// </summary>
		/// <exception cref="System.ArgumentException">A page of that id exists.</exception>
		public Page CreatePage(int id)
		{
			// CreatePage stores the id as passed, so callers that rely on normalized lookup must
			// pass an already normalized id, as the Loader does.
			if (Find(id) != null)
				throw new ArgumentException(string.Format("Page {0} already exists.", id));
			Page page = new Page(this, id);
			m_pages.Add(page);
			return page;
		}

		public void DeletePage(Page page)
		{
			m_pages.Remove(page);
		}

		protected virtual int NormalizePageId(int id)
		{
			return id;
		}

		/// <summary>
		/// Reads a text file; its strings are added to the pages or override those of the same ids.
		/// </summary>
		protected void LoadXml(Stream stream)
		{
			new Loader(this).Load(stream);
		}

		public void SaveToFile(X2FD.File file)
		{
			XmlWriterSettings settings = new XmlWriterSettings();
			settings.Indent = true;
			settings.IndentChars = "\t";
			// With NewLineHandling.None, newlines inside string texts are written unchanged. With
			// CloseOutput off, the X2FD.File stays open for the caller.
			settings.NewLineHandling = NewLineHandling.None;
			settings.CloseOutput = false;
			using (XmlWriter writer = XmlWriter.Create(file, settings))
			{
				writer.WriteStartDocument();
				writer.WriteStartElement("language");
				writer.WriteAttributeString("id", langID.ToString());
				foreach (Page page in m_pages)
				{
					writer.WriteStartElement("page");
					writer.WriteAttributeString("id", page.id.ToString());
					// Title and descr are omitted when null; on reload the Loader then keeps
					// whatever the page already had.
					if (page.name != null)
						writer.WriteAttributeString("title", page.name);
					if (page.description != null)
						writer.WriteAttributeString("descr", page.description);
					writer.WriteAttributeString("voice", page.voice ? "yes" : "no");
					foreach (String s in page)
					{
						writer.WriteStartElement("t");
						writer.WriteAttributeString("id", s.id.ToString());
						writer.WriteString(s.rawText);
						writer.WriteEndElement();
					}
					writer.WriteEndElement();
				}
				writer.WriteEndElement();
				writer.WriteEndDocument();
			}
		}

		public IEnumerator<Page> GetEnumerator()
		{
			return m_pages.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		class Loader : XmlSaxReader
		{
			PageContainer m_target;
			Page m_page;
			String m_string;

			public Loader(PageContainer target)
			{
				m_target = target;
			}

			protected override void OnBeginElement(Element element)
			{
				int id = Conversion.atoi(element.GetAttribute("id"));
				switch (element.name)
				{
					case "language":
						m_target.langID = id;
						break;
					case "page":
						// Pages must be stored under normalized ids because Find normalizes only
						// the searched id. If NormalizePageId maps 300017 to 17, the new page gets
						// id 17, and both Find(300017) and Find(17) then match it.
						m_page = m_target.Find(id) ?? m_target.CreatePage(m_target.NormalizePageId(id));
						// A missing attribute leaves the earlier file's value in place.
						m_page.name = element.GetAttribute("title") ?? m_page.name;
						m_page.description = element.GetAttribute("descr") ?? m_page.description;
						string voice = element.GetAttribute("voice");
						// Voice is true only for "yes" in any letter case; a missing attribute
						// keeps the previous setting.
						if (voice != null)
							m_page.voice = string.Equals(voice, "yes", StringComparison.OrdinalIgnoreCase);
						break;
					case "t":
						// A t element outside a page is skipped. SetString empties an existing
						// text, so a later file replaces the text instead of appending to it.
						if (m_page != null)
							m_string = m_page.SetString(id, "");
						break;
				}
			}

			protected override void OnEndElement(string name)
			{
				// Clearing the current string stops text outside a t element from being appended
				// to it.
				if (name == "t")
					m_string = null;
				else if (name == "page")
					m_page = null;
			}

			protected override void OnValue(NodeValue value)
			{
				// Values are appended, so every piece of text reported inside one t element joins
				// into its raw text.
				if (m_string != null)
					m_string.rawText += value.GetAsString();
			}
		}
	}
}
