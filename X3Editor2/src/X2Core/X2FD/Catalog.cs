using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using GALRALIX.Text;

namespace GALRALIX.X2Core.X2FD
{
	/// <summary>
	/// A game catalog: the .cat file lists the entries ("path size" lines after the .dat name, text XOR-ed with a key
	/// starting at 0xDB and rising by one per byte), the .dat file holds their data one after the other, XOR-ed with 0x33.
	/// </summary>
	public class Catalog : IDisposable
	{
		public class Entry
		{
			public string fileName;
			public long size;
			internal long offset;
		}

		const byte CAT_KEY = 0xDB;
		const byte DAT_KEY = 0x33;
		/// <summary>
		/// ISO-8859-1 maps each byte to one char and back, so any byte in a name survives the round
		/// trip.
		/// </summary>
		static readonly Encoding s_encoding = Encoding.GetEncoding("iso-8859-1");

		string m_catPath;
		string m_datName;
		string m_datPath;
		List<Entry> m_entries = new List<Entry>();

		/// <summary>
		/// Opens a catalog; with a disposition other than openExisting a missing catalog is created empty.
		/// </summary>
		public static Catalog Open(string name, CreateDisposition disposition)
		{
			Catalog cat = new Catalog();
			cat.m_catPath = Path.ToOsPath(name);
			if (!System.IO.File.Exists(cat.m_catPath))
			{
				if (disposition == CreateDisposition.openExisting)
					throw new Exception(string.Format("Catalog '{0}' does not exist.", name));
				// A new catalog gets a .dat of the same name in the same directory. The empty .dat
				// is created before the .cat that names it.
				cat.m_datName = System.IO.Path.ChangeExtension(System.IO.Path.GetFileName(cat.m_catPath), ".dat");
				cat.m_datPath = Path.ToOsPath(System.IO.Path.Combine(System.IO.Path.GetDirectoryName(cat.m_catPath), cat.m_datName));
				System.IO.File.WriteAllBytes(cat.m_datPath, new byte[0]);
				cat.Save();
				return cat;
			}

			// Rise 1 means byte i is XOR-ed with (0xDB + i) mod 256: byte 0 with 0xDB, byte 37
			// with 0x00.
			string[] lines = s_encoding.GetString(Xor(System.IO.File.ReadAllBytes(cat.m_catPath), CAT_KEY, 1)).Split('\n');
			// The first line is the .dat name. The trailing \r is trimmed so CRLF files work too.
			cat.m_datName = lines[0].TrimEnd('\r');
			cat.m_datPath = Path.ToOsPath(System.IO.Path.Combine(System.IO.Path.GetDirectoryName(cat.m_catPath), cat.m_datName));
			long offset = 0;
			for (int i = 1; i < lines.Length; i++)
			{
				string line = lines[i].TrimEnd('\r');
				// The size is after the last space, so names may contain spaces.
				int pos = line.LastIndexOf(' ');
				// Lines without a space, or starting with one, are skipped; this covers the empty
				// piece after a final newline.
				if (pos <= 0)
					continue;
				Entry e = new Entry();
				e.fileName = line.Substring(0, pos);
				// A size that is not a number throws, and the catalog does not open.
				e.size = long.Parse(line.Substring(pos + 1), CultureInfo.InvariantCulture);
				// Offsets are not stored; they are sums of the earlier sizes. Sizes 10 and 5 give
				// offsets 0, 10 and next 15.
				e.offset = offset;
				offset += e.size;
				cat.m_entries.Add(e);
			}
			return cat;
		}

		public void Close()
		{
		}

		void IDisposable.Dispose()
		{
			Close();
		}

		/// <summary>
		/// Lists the entries whose inner path matches the wildcard, in .dat order.
		/// </summary>
		public IEnumerable<Entry> Find(string wildcard)
		{
			// '\' is the escape char of Wildcard; in the inner paths it is the separator
			wildcard = wildcard.Replace("\\", "\\\\");
			// Works on a snapshot, so changes to the entries between yields do not break the lazy
			// enumeration.
			foreach (Entry e in m_entries.ToArray())
			{
				if (Wildcard.IsMatch(e.fileName, wildcard))
					yield return e;
			}
		}

		internal Entry GetEntry(string fileName)
		{
			// Names are compared ignoring case; the first match wins.
			return m_entries.Find(e => string.Equals(e.fileName, fileName, StringComparison.OrdinalIgnoreCase));
		}

		internal Entry GetExistingEntry(string fileName)
		{
			Entry e = GetEntry(fileName);
			if (e == null)
				throw new Exception(string.Format("File '{0}' does not exist in catalog '{1}'.", fileName, m_catPath));
			return e;
		}

		/// <summary>
		/// Reads the (decrypted) data of an entry; maxBytes &lt; 0 reads all of it.
		/// </summary>
		internal byte[] Read(Entry e, int maxBytes)
		{
			// The buffer is capped at maxBytes when that is smaller than the entry.
			byte[] data = new byte[maxBytes >= 0 && maxBytes < e.size ? maxBytes : e.size];
			// ReadWrite sharing allows reading while another stream has the .dat open.
			using (FileStream dat = new FileStream(m_datPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
			{
				dat.Position = e.offset;
				File.ReadFully(dat, data);
			}
			// The .dat key does not rise, so every byte uses 0x33 wherever it lies.
			Xor(data, DAT_KEY, 0);
			return data;
		}

		/// <summary>
		/// Adds or replaces an entry and rewrites the catalog.
		/// </summary>
		internal void Write(string fileName, byte[] data)
		{
			Entry e = GetEntry(fileName);
			if (e != null)
			{
				// An existing entry may change size, so the entries after it must move; this needs
				// a rebuild.
				Rebuild(e, data);
				return;
			}

			e = new Entry();
			e.fileName = fileName;
			e.size = data.Length;
			foreach (Entry o in m_entries)
				e.offset += o.size;
			using (FileStream dat = new FileStream(m_datPath, FileMode.OpenOrCreate, FileAccess.Write, FileShare.Read))
			{
				dat.Position = e.offset;
				// Clone, so the caller's array is not XOR-ed in place.
				dat.Write(Xor((byte[])data.Clone(), DAT_KEY, 0), 0, data.Length);
				// Cuts off anything that lay beyond the new entry.
				dat.SetLength(dat.Position);
			}
			m_entries.Add(e);
			Save();
		}

		internal void Delete(string fileName)
		{
			Rebuild(GetExistingEntry(fileName), null);
		}

		internal void Rename(string oldName, string newName)
		{
			Entry e = GetExistingEntry(oldName);
			Entry other = GetEntry(newName);
			// Renaming to a name that differs only in case finds the same entry and is allowed.
			if (other != null && other != e)
				throw new Exception(string.Format("File '{0}' already exists in catalog '{1}'.", newName, m_catPath));
			e.fileName = newName;
			Save();
		}

		/// <summary>
		/// Writes a new .dat where the target entry gets the new data (null: the entry is removed).
		/// </summary>
		void Rebuild(Entry target, byte[] data)
		{
			// The new .dat is written to a temporary file and replaces the old one; the .cat is
			// saved only after that.
			string tmp = m_datPath + ".tmp";
			using (FileStream src = new FileStream(m_datPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
			using (FileStream dst = new FileStream(tmp, FileMode.Create, FileAccess.Write))
			{
				byte[] buffer = new byte[65536];
				// Snapshot, because the target may be removed during the loop.
				foreach (Entry e in m_entries.ToArray())
				{
					// Each kept entry gets its offset in the new file.
					long offset = dst.Position;
					if (e == target)
					{
						if (data == null)
						{
							m_entries.Remove(e);
							continue;
						}
						dst.Write(Xor((byte[])data.Clone(), DAT_KEY, 0), 0, data.Length);
						e.size = data.Length;
					}
					else
					{
						src.Position = e.offset;
						for (long left = e.size; left > 0; )
						{
							// Bytes are copied as stored, without decoding: the .dat key is the
							// same at every position, so moving data keeps it valid.
							int n = src.Read(buffer, 0, (int)Math.Min(buffer.Length, left));
							if (n <= 0)
								throw new Exception(string.Format("Catalog '{0}' is damaged.", m_catPath));
							dst.Write(buffer, 0, n);
							left -= n;
						}
					}
					e.offset = offset;
				}
			}
			// Delete first, because File.Move(string, string) throws when the target exists.
			System.IO.File.Delete(m_datPath);
			System.IO.File.Move(tmp, m_datPath);
			Save();
		}

		void Save()
		{
			StringBuilder text = new StringBuilder(m_datName).Append('\n');
			foreach (Entry e in m_entries)
				text.Append(e.fileName).Append(' ').Append(e.size.ToString(CultureInfo.InvariantCulture)).Append('\n');

			// The whole .cat is rewritten each time.
			System.IO.File.WriteAllBytes(m_catPath, Xor(s_encoding.GetBytes(text.ToString()), CAT_KEY, 1));
		}

		/// <summary>
		/// XORs the data in place with a key that rises by the given step per byte.
		/// </summary>
		static byte[] Xor(byte[] data, byte key, int rise)
		{
			for (int i = 0; i < data.Length; i++)
				data[i] ^= (byte)(key + rise * i);
			return data;
		}
	}
}
