using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using GALRALIX.X3E;

namespace GALRALIX.X2Core.HFS
{
	/// <summary>
	/// Builds file systems over the game data and over single catalogs.
	/// </summary>
	public static class HfsBuilder
	{
		/// <summary>
		/// Builds the game's virtual file system as the game sees it: the numbered catalogs (01.cat, 02.cat, ...) in
		/// ascending order, then the loose files under the data folder, then the active mod's catalog; a later file
		/// overlays an earlier one of the same name. For X3AP the data folder is "addon".
		/// </summary>
		public static MergedHfs CreateVfs(string dataPath, GameVersion dataFormat, string activeModCatPath)
		{
			MergedHfs vfs = CreateEmptyVfs();
			if (string.IsNullOrEmpty(dataPath))
				return vfs;
			if (dataFormat.major == GameVersion.MajorVersion.X3TC && dataFormat.minor == GameVersion.MinorVersion.X3AP)
				dataPath = X2FD.Path.ToOsPath(System.IO.Path.Combine(dataPath, "addon"));

			// Keyed by the parsed number, so catalogs are added in numeric order. For example,
			// "10.cat" comes after "9.cat", where a name sort would put it first. "01.cat" and
			// "1.cat" share key 1, and the one enumerated later replaces the other.
			SortedDictionary<int, string> catalogs = new SortedDictionary<int, string>();
			Regex numbered = new Regex(@"^(\d+)\.cat$", RegexOptions.IgnoreCase);
			foreach (string file in Directory.GetFiles(dataPath))
			{
				Match m = numbered.Match(System.IO.Path.GetFileName(file));
				if (m.Success)
					catalogs[int.Parse(m.Groups[1].Value)] = file;
			}
			foreach (string catalog in catalogs.Values)
				AddCatalog(vfs, catalog);

			// Added after all catalogs, so loose files overlay catalog entries. Only subfolders
			// are walked, each under its own folder name; files lying directly in dataPath are not
			// added.
			foreach (string dir in Directory.GetDirectories(dataPath))
				AddLooseFiles(vfs, dir, System.IO.Path.GetFileName(dir));

			// Added last, so the mod's files overlay both the numbered catalogs and the loose
			// files.
			if (!string.IsNullOrEmpty(activeModCatPath) && X2FD.File.Exists(activeModCatPath))
				AddCatalog(vfs, activeModCatPath);
			return vfs;
		}

		public static MergedHfs CreateEmptyVfs()
		{
			return new MergedHfs(HfsConstraints.readOnly);
		}

		/// <summary>
		/// Builds the tree of one catalog; its name is the catalog path.
		/// </summary>
		public static Hfs CreateFromCatalog(string catPath)
		{
			Hfs hfs = new Hfs(HfsConstraints.none);
			hfs.name = catPath;
			AddCatalog(hfs, catPath);
			return hfs;
		}

		static void AddCatalog(HfsDirectory root, string catPath)
		{
			using (X2FD.Catalog cat = X2FD.Catalog.Open(catPath, X2FD.CreateDisposition.openExisting))
			{
				foreach (X2FD.Catalog.Entry entry in cat.Find("*"))
					root.AddFile(entry.fileName, catPath + X2FD.Path.SEPARATOR + entry.fileName);
			}
		}

		static void AddLooseFiles(HfsDirectory root, string dir, string virtualPath)
		{
			foreach (string file in Directory.GetFiles(dir))
				root.AddFile(virtualPath + "\\" + System.IO.Path.GetFileName(file), file);
			foreach (string sub in Directory.GetDirectories(dir))
				AddLooseFiles(root, sub, virtualPath + "\\" + System.IO.Path.GetFileName(sub));
		}
	}
}
