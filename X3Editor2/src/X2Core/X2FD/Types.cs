using System;

namespace GALRALIX.X2Core.X2FD
{
	/// <summary>
	/// Storage format of a game file. The names are the spellings used by the callers; each stands for one of
	/// the four x2fd values (auto, plain, pck, deflate).
	/// </summary>
	public enum FileType
	{
		auto = 0,
		plain = 1,
		/// <summary>
		/// Several names share the value 1, and pck and deflate have aliases too. Compare by value:
		/// Enum.ToString may give any of the shared names, and two of them cannot both be case
		/// labels in one switch.
		/// </summary>
		None = plain,
		X2FD_None = plain,
		X2FD_NoHeader = plain,
		X2 = plain,
		Uncompressed = plain,
		Raw = plain,
		pck = 2,
		PFS = pck,
		deflate = 3,
		Deflate = deflate
	}

	public enum OpenMode
	{
		read = 0,
		Read = read,
		ReadOnly = read,
		write = 1
	}

	public enum CreateDisposition
	{
		/// <summary>The file must exist; its content is kept.</summary>
		openExisting = 0,
		OpenExisting = openExisting,
		/// <summary>The file is created when missing; an existing content is kept.</summary>
		createNew = 1,
		/// <summary>The file is created or truncated.</summary>
		CreateAlways = 2,
		Override = CreateAlways
	}

	/// <summary>
	/// Information about a file, see File.GetInfo.
	/// </summary>
	public struct FileInfo
	{
		/// <summary>Size of the (uncompressed) content.</summary>
		public long size;
		/// <summary>Size the file occupies in its storage.</summary>
		public long physicalSize;
		internal DateTime mtime;

		public DateTime GetModificationTimeUtc()
		{
			return mtime;
		}

		public DateTime GetModificationTime()
		{
			// mtime is taken as UTC. A value of kind Local comes back unchanged, and one of kind
			// Unspecified is converted as if it were UTC.
			return mtime.ToLocalTime();
		}
	}

	public class Exception : System.Exception
	{
		public Exception(string message)
			: base(message)
		{
		}
	}

	/// <summary>
	/// Names of the form "catalog::inner\path" or plain OS paths.
	/// </summary>
	public static class Path
	{
		public const string SEPARATOR = "::";

		/// <summary>
		/// Splits a name into the catalog and the inner path. A name without "::" gives an empty catalog and the whole name.
		/// </summary>
		public static void Parse(string fullName, out string catalog, out string fileName)
		{
			// Only the first "::" splits, so any later "::" stays in the inner path.
			int pos = fullName.IndexOf(SEPARATOR);
			if (pos < 0)
			{
				catalog = "";
				fileName = fullName;
			}
			else
			{
				catalog = fullName.Substring(0, pos);
				// Only the inner path gets backslashes. For example, "a.cat::t/0001.xml" gives
				// catalog "a.cat" and "t\0001.xml".
				fileName = fullName.Substring(pos + SEPARATOR.Length).Replace('/', '\\');
			}
		}

		/// <summary>
		/// Gives the OS path for a name: the separators of this OS, and on case-sensitive file systems the existing
		/// file or folder whose name differs only in case.
		/// </summary>
		internal static string ToOsPath(string path)
		{
			path = path.Replace('\\', System.IO.Path.DirectorySeparatorChar);
			// An existing path is kept as written, and the parent folders are not scanned.
			if (System.IO.File.Exists(path) || System.IO.Directory.Exists(path))
				return path;

			string dir = System.IO.Path.GetDirectoryName(path);
			string name = System.IO.Path.GetFileName(path);
			// This ends the recursion at a root or a bare name.
			if (string.IsNullOrEmpty(dir) || string.IsNullOrEmpty(name))
				return path;

			// The parent is resolved first, so every level can match in a different case. The
			// first case-insensitive entry wins.
			dir = ToOsPath(dir);
			if (System.IO.Directory.Exists(dir))
			{
				foreach (string entry in System.IO.Directory.EnumerateFileSystemEntries(dir))
				{
					if (string.Equals(System.IO.Path.GetFileName(entry), name, StringComparison.OrdinalIgnoreCase))
						return entry;
				}
			}
			// With no match, the path keeps the name as given under the resolved parent, so a new
			// file goes there.
			return System.IO.Path.Combine(dir, name);
		}
	}
}
