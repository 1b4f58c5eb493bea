using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace GALRALIX.X2Core.StringResources
{
	/// <summary>
	/// One game text file opened for editing.
	/// </summary>
	public class File : PageContainer, IDisposable
	{
		public static File Open(Stream stream)
		{
			File file = new File();
			file.LoadXml(stream);
			return file;
		}

		public void Close()
		{
			// Clears the pages only; this does not write anything.
			m_pages.Clear();
		}

		void IDisposable.Dispose()
		{
			Close();
		}
	}

	/// <summary>
	/// The game strings: the text files of the language merged, a later file overriding an earlier one.
	/// </summary>
	public class Resources : PageContainer
	{
		public override bool isReadOnly
		{
			get { return true; }
		}

		/// <summary>
		/// Loads the text files (physical names) in the given order; files that cannot be read are skipped.
		/// </summary>
		public void Load(IEnumerable<string> physicalNames)
		{
			// Replaces everything. Files later in the list override strings of the same page and
			// id from earlier files.
			m_pages.Clear();
			foreach (string name in physicalNames)
			{
				try
				{
					// A missing or damaged file, or one that is not XML, is skipped. Strings read
					// from it before the error stay loaded.
					using (X2FD.File file = X2FD.File.Open(name))
						LoadXml(file);
				}
				catch (XmlException)
				{
				}
				catch (X2FD.Exception)
				{
				}
			}
		}

		/// <summary>
		/// Gets a string; never null: a string not found keeps the id and is not valid.
		/// </summary>
		public String GetString(int page, int id)
		{
			Page p = Find(page);
			String s = p == null ? null : p.Find(id);
			// A miss returns a String with no page and a null rawText: isValid is false and text
			// is null.
			return s ?? new String(null, id, null);
		}

		/// <summary>
		/// X3TC and X3AP number their pages with the prefix 30 or 35 (300017 is page 17).
		/// </summary>
		protected override int NormalizePageId(int id)
		{
			// 350042 / 10000 = 35, giving page 42; 3000 / 10000 = 0, so 3000 stays as it is. Only
			// ids 300000-309999 and 350000-359999 are changed.
			int prefix = id / 10000;
			return prefix == 30 || prefix == 35 ? id % 10000 : id;
		}
	}
}
