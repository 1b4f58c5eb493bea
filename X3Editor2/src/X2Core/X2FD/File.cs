using System;
using System.IO;
using System.IO.Compression;

namespace GALRALIX.X2Core.X2FD
{
	/// <summary>
	/// A game file, loose on disk or inside a catalog ("C:\x3\01.cat::types\TShips.pck"), plain, pck or deflate.
	/// Readers see the uncompressed content. Written data is kept in memory and stored, compressed as asked,
	/// when the file is closed.
	/// </summary>
	public class File : Stream
	{
		/// <summary>
		/// A pck file starts with one byte; XOR-ed with this constant, that byte gives the key for
		/// the rest of the file.
		/// </summary>
		const byte PCK_MAGIC_KEY = 0xC8;

		Stream m_stream;
		bool m_write;
		/// <summary>
		/// How the bytes in m_stream are encoded.
		/// </summary>
		FileType m_srcType;
		/// <summary>
		/// How the data is stored on Close.
		/// </summary>
		FileType m_dstType;

		/// <summary>
		/// Name the file was opened with.
		/// </summary>
		public string fileName { get; private set; }

		File(string name, Stream stream, bool write, FileType srcType, FileType dstType)
		{
			fileName = name;
			m_stream = stream;
			m_write = write;
			m_srcType = srcType;
			m_dstType = dstType;
		}

		#region Opening

		/// <summary>
		/// Opens a file for reading; its compression is detected.
		/// </summary>
		public static File Open(string name)
		{
			return Open(name, OpenMode.read, CreateDisposition.openExisting, FileType.auto);
		}

		/// <summary>
		/// Opens a file. The content is uncompressed as type says (auto: detected, plain: the raw bytes);
		/// a file opened for writing is stored back the same way on Close.
		/// </summary>
		public static File Open(string name, OpenMode mode, CreateDisposition disposition, FileType type)
		{
			string catalog, inner;
			Path.Parse(name, out catalog, out inner);
			// A loose file opened for reading is served straight from disk when plain, without
			// loading it into memory.
			if (mode == OpenMode.read && catalog.Length == 0)
			{
				// a loose file is read in place unless it has to be uncompressed
				string osPath = Path.ToOsPath(name);
				if (!System.IO.File.Exists(osPath))
					throw NotFound(name);
				FileStream fs = new FileStream(osPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
				if (type == FileType.auto)
					type = GetCompression(fs);
				if (type == FileType.plain)
					return new File(name, fs, false, FileType.plain, FileType.plain);
				// A compressed loose file is closed and read again through Load, then decoded in
				// memory.
				fs.Close();
			}

			byte[] raw = Load(name, disposition);
			if (type == FileType.auto)
				type = raw.Length > 0 ? Detect(raw, raw.Length) : FileType.plain;
			// The memory holds decoded data, and on Close it is encoded again as type. With type
			// plain, the raw bytes are kept and stored back unchanged.
			return new File(name, new MemoryStream(Decode(raw, type)), mode == OpenMode.write, FileType.plain, type);
		}

		/// <summary>
		/// Opens a file for writing plain data that is stored as type on Close.
		/// </summary>
		public static File OpenConvert(string name, CreateDisposition disposition, FileType type)
		{
			return OpenConvert(name, disposition, FileType.plain, type);
		}

		/// <summary>
		/// Opens a file for writing data of type srcType that is stored as dstType on Close.
		/// </summary>
		public static File OpenConvert(string name, CreateDisposition disposition, FileType srcType, FileType dstType)
		{
			byte[] raw = Load(name, disposition);
			if (srcType == FileType.plain)
				raw = Decode(raw, FileType.auto);
			MemoryStream data = new MemoryStream();
			data.Write(raw, 0, raw.Length);
			data.Position = 0;
			// An auto destination stores plain data.
			return new File(name, data, true, srcType, dstType == FileType.auto ? FileType.plain : dstType);
		}

		/// <summary>
		/// Reads the stored bytes of a file as the disposition says (empty for a new or truncated file).
		/// </summary>
		static byte[] Load(string name, CreateDisposition disposition)
		{
			if (!Exists(name))
			{
				if (disposition == CreateDisposition.openExisting)
					throw NotFound(name);
				return new byte[0];
			}
			// CreateAlways ignores existing content; other dispositions read all of it.
			return disposition == CreateDisposition.CreateAlways ? new byte[0] : ReadRaw(name, -1);
		}

		static Exception NotFound(string name)
		{
			return new Exception(string.Format("File '{0}' does not exist.", name));
		}

		#endregion
		#region Static file operations

		public static bool Exists(string name)
		{
			string catalog, inner;
			Path.Parse(name, out catalog, out inner);
			if (catalog.Length == 0)
				return System.IO.File.Exists(Path.ToOsPath(name));
			if (!System.IO.File.Exists(Path.ToOsPath(catalog)))
				return false;
			// Each static operation opens and parses the catalog anew.
			using (Catalog cat = Catalog.Open(catalog, CreateDisposition.openExisting))
				return cat.GetEntry(inner) != null;
		}

		/// <summary>
		/// Reads the stored bytes of an existing file; maxBytes &lt; 0 reads all.
		/// </summary>
		static byte[] ReadRaw(string name, int maxBytes)
		{
			string catalog, inner;
			Path.Parse(name, out catalog, out inner);
			if (catalog.Length > 0)
			{
				using (Catalog cat = Catalog.Open(catalog, CreateDisposition.openExisting))
					return cat.Read(cat.GetExistingEntry(inner), maxBytes);
			}

			string osPath = Path.ToOsPath(name);
			if (!System.IO.File.Exists(osPath))
				throw NotFound(name);
			using (FileStream fs = new FileStream(osPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
			{
				byte[] data = new byte[maxBytes >= 0 && maxBytes < fs.Length ? maxBytes : fs.Length];
				ReadFully(fs, data);
				return data;
			}
		}

		/// <summary>
		/// Fills the buffer from the stream's position as far as the stream goes; returns the bytes read.
		/// </summary>
		internal static int ReadFully(Stream stream, byte[] data)
		{
			int read = 0, n;
			// Loops because Read may return less than asked. It stops at the end of the stream, so
			// the result can be shorter than the buffer.
			while (read < data.Length && (n = stream.Read(data, read, data.Length - read)) > 0)
				read += n;
			return read;
		}

		static void Store(string name, byte[] data)
		{
			string catalog, inner;
			Path.Parse(name, out catalog, out inner);
			if (catalog.Length == 0)
			{
				System.IO.File.WriteAllBytes(Path.ToOsPath(name), data);
				return;
			}
			// Any disposition other than openExisting creates a missing catalog.
			using (Catalog cat = Catalog.Open(catalog, CreateDisposition.createNew))
				cat.Write(inner, data);
		}

		/// <summary>
		/// Gets the compression of a file; a file that does not exist is plain.
		/// </summary>
		public static FileType GetCompression(string name)
		{
			if (!Exists(name))
				return FileType.plain;
			// Three bytes are enough for both signatures.
			byte[] head = ReadRaw(name, 3);
			return Detect(head, head.Length);
		}

		/// <summary>
		/// Gets the compression of the data in a stream from its current position; the position is restored.
		/// </summary>
		public static FileType GetCompression(Stream stream)
		{
			long pos = stream.Position;
			byte[] head = new byte[3];
			int read = ReadFully(stream, head);
			// The position is restored even when fewer than 3 bytes were read.
			stream.Position = pos;
			return Detect(head, read);
		}

		public static void GetInfo(string name, out FileInfo info)
		{
			byte[] raw = ReadRaw(name, -1);
			info = new FileInfo();
			info.physicalSize = raw.Length;
			info.size = raw.Length;
			switch (Detect(raw, raw.Length))
			{
				case FileType.deflate:
					// The gzip trailer ends with the uncompressed size modulo 2^32.
					info.size = BitConverter.ToUInt32(raw, raw.Length - 4);
					break;
				case FileType.pck:
					// In pck the trailer is XOR-ed with the key too, so it is decoded before being
					// read.
					byte key = (byte)(raw[0] ^ PCK_MAGIC_KEY);
					byte[] trailer = new byte[4];
					for (int i = 0; i < 4; i++)
						trailer[i] = (byte)(raw[raw.Length - 4 + i] ^ key);
					info.size = BitConverter.ToUInt32(trailer, 0);
					break;
			}

			string catalog, inner;
			Path.Parse(name, out catalog, out inner);
			// For a catalog entry, the time is that of the .cat file.
			info.mtime = System.IO.File.GetLastWriteTimeUtc(Path.ToOsPath(catalog.Length > 0 ? catalog : name));
		}

		public static void Rename(string oldName, string newName)
		{
			string oldCatalog, oldInner, newCatalog, newInner;
			Path.Parse(oldName, out oldCatalog, out oldInner);
			Path.Parse(newName, out newCatalog, out newInner);
			// Within one catalog only the entry name changes; two loose files are moved. Other
			// cases copy the stored bytes, so the compression is kept.
			if (oldCatalog.Length > 0 && Path.ToOsPath(oldCatalog) == Path.ToOsPath(newCatalog))
			{
				using (Catalog cat = Catalog.Open(oldCatalog, CreateDisposition.openExisting))
					cat.Rename(oldInner, newInner);
			}
			else if (oldCatalog.Length == 0 && newCatalog.Length == 0)
			{
				System.IO.File.Move(Path.ToOsPath(oldName), Path.ToOsPath(newName));
			}
			else
			{
				// Storing happens first, so a failure leaves the original in place.
				Store(newName, ReadRaw(oldName, -1));
				Delete(oldName);
			}
		}

		public static void Delete(string name)
		{
			string catalog, inner;
			Path.Parse(name, out catalog, out inner);
			if (catalog.Length == 0)
			{
				System.IO.File.Delete(Path.ToOsPath(name));
				return;
			}
			using (Catalog cat = Catalog.Open(catalog, CreateDisposition.openExisting))
				cat.Delete(inner);
		}

		public static void Copy(Stream src, File dst)
		{
			src.CopyTo(dst);
		}

		#endregion
		#region Formats

		/// <summary>
		/// gzip magic 1F 8B = deflate; the same XOR-ed with (first byte ^ 0xC8) after the first byte = pck; else plain.
		/// </summary>
		static FileType Detect(byte[] head, int length)
		{
			if (length >= 2 && head[0] == 0x1F && head[1] == 0x8B)
				return FileType.deflate;
			if (length >= 3)
			{
				// Example: first byte 0x5A gives key 0x92, so it is pck when the next bytes are
				// 0x8D and 0x19.
				byte key = (byte)(head[0] ^ PCK_MAGIC_KEY);
				if ((head[1] ^ key) == 0x1F && (head[2] ^ key) == 0x8B)
					return FileType.pck;
			}
			return FileType.plain;
		}

		static byte[] Decode(byte[] raw, FileType type)
		{
			if (type == FileType.auto)
				type = Detect(raw, raw.Length);
			// Empty data stays empty whatever the type.
			if (type == FileType.plain || raw.Length == 0)
				return raw;

			int start = 0;
			if (type == FileType.pck)
			{
				byte key = (byte)(raw[0] ^ PCK_MAGIC_KEY);
				// Clone, so the caller's array is not changed.
				raw = (byte[])raw.Clone();
				for (int i = 1; i < raw.Length; i++)
					raw[i] ^= key;
				// The gzip data starts after the key byte.
				start = 1;
			}
			try
			{
				using (GZipStream gz = new GZipStream(new MemoryStream(raw, start, raw.Length - start), CompressionMode.Decompress))
				using (MemoryStream data = new MemoryStream())
				{
					gz.CopyTo(data);
					return data.ToArray();
				}
			}
			catch (System.Exception ex) when (ex is InvalidDataException || ex is IOException)
			{
				throw new Exception("The file is not a valid " + type + " file: " + ex.Message);
			}
		}

		static byte[] Encode(byte[] data, FileType type)
		{
			if (type != FileType.pck && type != FileType.deflate)
				return data;

			MemoryStream packed = new MemoryStream();
			// Any byte works, since the key is derived from it and the byte itself is stored.
			byte magic = (byte)Environment.TickCount;
			if (type == FileType.pck)
				packed.WriteByte(magic);
			// leaveOpen keeps packed usable; disposing gz first writes the gzip trailer before
			// ToArray.
			using (GZipStream gz = new GZipStream(packed, CompressionMode.Compress, true))
				gz.Write(data, 0, data.Length);

			byte[] result = packed.ToArray();
			if (type == FileType.pck)
			{
				byte key = (byte)(magic ^ PCK_MAGIC_KEY);
				// Byte 0 stays as it is so that a reader can derive the key from it.
				for (int i = 1; i < result.Length; i++)
					result[i] ^= key;
			}
			return result;
		}

		#endregion
		#region Instance

		/// <summary>
		/// Reads the rest of the file.
		/// </summary>
		public void ReadToEnd(out byte[] data)
		{
			data = new byte[Length - Position];
			ReadFully(this, data);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && m_stream != null)
			{
				try
				{
					if (m_write)
						Store(fileName, Encode(Decode(((MemoryStream)m_stream).ToArray(), m_srcType), m_dstType));
				}
				finally
				{
					// Disposed even if storing throws. The null makes the Can* properties false
					// and a second Dispose do nothing.
					m_stream.Dispose();
					m_stream = null;
				}
			}
			base.Dispose(disposing);
		}

		public override bool CanRead
		{
			// A closed file reports no capabilities.
			get { return m_stream != null; }
		}

		public override bool CanSeek
		{
			get { return m_stream != null; }
		}

		public override bool CanWrite
		{
			get { return m_stream != null && m_write; }
		}

		public override long Length
		{
			get { return m_stream.Length; }
		}

		public override long Position
		{
			get { return m_stream.Position; }
			set { m_stream.Position = value; }
		}

		/// <summary>
		/// Data reaches storage only when the file is disposed, so Flush has nothing to do.
		/// </summary>
		public override void Flush()
		{
		}

		public override int Read(byte[] buffer, int offset, int count)
		{
			return m_stream.Read(buffer, offset, count);
		}

		public override long Seek(long offset, SeekOrigin origin)
		{
			return m_stream.Seek(offset, origin);
		}

		public override void SetLength(long value)
		{
			// Files opened for reading reject every change.
			if (!m_write)
				throw new NotSupportedException();
			m_stream.SetLength(value);
		}

		public override void Write(byte[] buffer, int offset, int count)
		{
			if (!m_write)
				throw new NotSupportedException();
			m_stream.Write(buffer, offset, count);
		}

		#endregion
	}
}
