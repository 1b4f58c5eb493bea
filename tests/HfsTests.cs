/*
 * Tests for the read-only merged file system that HfsBuilder builds from temporary game folders,
 * and for an editable tree over a single catalog. The folders are filled with catalogs from the
 * X2FDTests helpers and with loose files from WriteLoose. Each file's content names its source, so
 * reading a path shows which layer won. The last two tests set Program's loaded profile or active
 * mod, then read Program.fileSystem or Program.stringResources. Both restore the saved profile and
 * file system in finally blocks, so later tests in the "Program" collection start from the same
 * global state.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using GALRALIX.X2Core.HFS;
using GALRALIX.X2Core.X2FD;
using GALRALIX.X3E;
using Xunit;
using X2File = GALRALIX.X2Core.X2FD.File;
using Path = System.IO.Path;

/// <summary>
/// ShellTests uses the same collection name, so xUnit never runs these two classes at the same
/// time; both change Program's static settings and file system.
/// </summary>
[Collection("Program")]
public class HfsTests
{
	static readonly GameVersion X3TC = new GameVersion(GameVersion.MajorVersion.X3TC, GameVersion.MinorVersion.normal);

	/// <summary>
	/// The using block closes the X2File after the whole stream has been read as text.
	/// </summary>
	static string Text(Hfs hfs, string path)
	{
		using (X2File f = hfs.OpenFile(path))
			return new StreamReader(f).ReadToEnd();
	}

	static void WriteLoose(string dir, string path, string text)
	{
		// Game paths use backslashes; swapping them for the platform separator makes real
		// subfolders on Unix, not one file with backslashes in its name.
		string name = System.IO.Path.Combine(dir, path.Replace('\\', System.IO.Path.DirectorySeparatorChar));
		// Creates any missing parent folders; a folder that already exists is not an error.
		Directory.CreateDirectory(System.IO.Path.GetDirectoryName(name));
		System.IO.File.WriteAllText(name, text);
	}

	[Fact]
	public void VfsOverlaysNumberedCatalogsInOrderThenLooseFilesThenTheMod()
	{
		string game = X2FDTests.TempDir();
		// Catalog 10 is written before 02, so the expected result shows that catalogs are layered
		// by number, not by write order: B exists in both and reads "10".
		X2FDTests.WriteCatalog(game, "10", @"types\B.txt", "10", @"types\C.txt", "10", @"types\D.txt", "10");
		X2FDTests.WriteCatalog(game, "02", @"types\A.txt", "02", @"types\B.txt", "02", @"types\C.txt", "02", @"types\D.txt", "02");
		// "Types" differs in case from the catalogs' "types", yet this loose file still wins for
		// C, so path matching ignores case.
		WriteLoose(game, @"Types\C.txt", "loose");
		WriteLoose(game, @"types\D.txt", "loose");
		string mod = X2FDTests.WriteCatalog(Directory.CreateDirectory(System.IO.Path.Combine(game, "mods")).FullName, "my", @"types\D.txt", "mod");

		MergedHfs vfs = HfsBuilder.CreateVfs(game, X3TC, mod);

		// A is only in 02; B is in 02 and 10; C is overridden by a loose file; D is overridden by
		// loose, then mod, and the mod wins.
		Assert.Equal(new[] { "02", "10", "loose", "mod" }, new[] { "A", "B", "C", "D" }.Select(n => Text(vfs, @"types\" + n + ".txt")));
		// Each name is listed once in the merged directory, not once per layer: A to D gives 4.
		Assert.Equal(4, ((HfsDirectory)vfs.FindFirst("TYPES")).count);
		Assert.Throws<HfsReadonlyException>(() => vfs.CreateDirectory("new"));
	}

	[Fact]
	public void APckOverlaysTheFileOfTheSameNameAndIsFoundWithoutExtension()
	{
		string game = X2FDTests.TempDir();
		// Catalog TShips.txt meets loose TShips.pck, and catalog TLaser.pck meets loose
		// TLaser.txt: the loose file of the same base name replaces the catalog one.
		X2FDTests.WriteCatalog(game, "01", @"types\TShips.txt", "plain", @"types\TLaser.pck", "pck");
		WriteLoose(game, @"types\TShips.pck", "loose pck");
		WriteLoose(game, @"types\TLaser.txt", "loose txt");

		MergedHfs vfs = HfsBuilder.CreateVfs(game, X3TC, null);

		// The directory holds one entry per base name, named after the loose file that won.
		Assert.Equal(new[] { "TLaser.txt", "TShips.pck" }, ((HfsDirectory)vfs.FindFirst("types")).Select(n => n.name));
		// Lower case and no extension still find the .pck file.
		Assert.Equal("loose pck", Text(vfs, @"types\tships"));
		// The extension-less name matches a file, so a search restricted to directories finds
		// nothing.
		Assert.Null(vfs.FindFirst(@"types\TShips", HfsNodeKind.directory));
	}

	[Fact]
	public void AlbionPreludeReadsTheAddonFolder()
	{
		string game = X2FDTests.TempDir();
		X2FDTests.WriteCatalog(game, "01", @"types\TShips.txt", "tc");
		// The same catalog number exists in the addon folder; with the X3AP minor version its
		// content wins over the base folder.
		X2FDTests.WriteCatalog(Directory.CreateDirectory(System.IO.Path.Combine(game, "addon")).FullName, "01", @"types\TShips.txt", "ap");

		var ap = new GameVersion(GameVersion.MajorVersion.X3TC, GameVersion.MinorVersion.X3AP);
		Assert.Equal("ap", Text(HfsBuilder.CreateVfs(game, ap, null), @"types\TShips.txt"));
	}

	[Fact]
	public void FindSplitsTheDirectoryPartBeforeTheWildcard()
	{
		string game = X2FDTests.TempDir();
		X2FDTests.WriteCatalog(game, "01", @"t\0001-L044.xml", "", @"t\0002-L049.xml", "", @"t\0003-L044.pck", "", @"t\sub\0004-L044.xml", "");

		MergedHfs vfs = HfsBuilder.CreateVfs(game, X3TC, null);

		// "t\" is taken as the folder and only "*-L044" is matched. The match ignores extensions
		// (the .pck matches) and does not descend into sub.
		Assert.Equal(new[] { "0001-L044.xml", "0003-L044.pck" }, vfs.Find(@"t\*-L044", HfsFindOption.wildcard).Select(n => n.name));
		// Searched recursively from the directory with directories excluded, sub's file is found
		// too. The names come back without their folder.
		Assert.Equal(new[] { "0001-L044.xml", "0003-L044.pck", "0004-L044.xml" },
			((HfsDirectory)vfs.FindFirst("t")).Find("*L044*", HfsFindOption.ExcludeDirs, true).Select(n => n.name));
	}

	[Fact]
	public void CatalogTreeEditsRewriteTheCatalog()
	{
		string cat = X2FDTests.WriteCatalog(X2FDTests.TempDir(), "01", @"types\TShips.txt", "ships", @"types\sub\TLaser.txt", "laser");
		Hfs hfs = HfsBuilder.CreateFromCatalog(cat);
		// A tree built from one catalog is named by the catalog's path.
		Assert.Equal(cat, hfs.name);

		// Creating a directory that already exists returns the existing node, as the Same check on
		// the next line shows.
		HfsDirectory types = hfs.CreateDirectory("TYPES");
		Assert.Same(hfs.FindFirst("types"), types);
		X2File file;
		// The created file is written through the X2File returned in file; the pck argument makes
		// it stored compressed.
		HfsFile created = types.CreateDirectory("new").CreateFile("TBullets.txt", FileType.Uncompressed, FileType.pck, out file);
		file.Write(new byte[] { 0x41 }, 0, 1);
		file.Close();
		types.FindFirst("sub").Rename("renamed");
		// A directory with entries cannot be deleted.
		Assert.Throws<HfsDirectoryNotEmptyException>(() => hfs.Delete(types));
		types.Delete(types.FindFirst("TShips.txt"));

		// physicalName joins the catalog path and the inner path with "::".
		Assert.Equal(cat + @"::types\new\TBullets.txt", created.physicalName);
		using (Catalog c = Catalog.Open(cat, CreateDisposition.openExisting))
			Assert.Equal(new[] { @"types\renamed\TLaser.txt", @"types\new\TBullets.txt" }, c.Find("*").Select(e => e.fileName));
		Assert.Equal(FileType.pck, X2File.GetCompression(created.physicalName));
		// A fresh tree over the same catalog still reads the renamed file's data.
		Assert.Equal("laser", Text(HfsBuilder.CreateFromCatalog(cat), @"types\renamed\TLaser.txt"));
	}

	[Fact]
	public void GameDataLoadsTheLanguageTextsOfTheProfile()
	{
		string game = X2FDTests.TempDir();
		// Catalog file 440001 holds language 44 with texts 1 and 2; 490001 holds language 49. The
		// loose 440002 below replaces only text 2.
		X2FDTests.WriteCatalog(game, "01",
			@"t\440001.xml", "<language id=\"44\"><page id=\"17\"><t id=\"1\">first</t><t id=\"2\">first</t></page></language>",
			@"t\490001.xml", "<language id=\"49\"><page id=\"17\"><t id=\"1\">german</t></page></language>");
		WriteLoose(game, @"t\440002.xml", "<language id=\"44\"><page id=\"17\"><t id=\"2\">second</t></page></language>");
		// Makes sure gameProfiles exists before its loadedProfile is read and saved.
		PluginTestSupport.UseDefaultGameProfiles();
		GameProfile saved = Program.settings.gameProfiles.loadedProfile;
		MergedHfs savedVfs = Program.fileSystem;
		try
		{
			Program.settings.gameProfiles.loadedProfile = new GameProfile("X2") { path = game, langCode = 44,
				version = new GameVersion(GameVersion.MajorVersion.X2, GameVersion.MinorVersion.normal) };
			Program.LoadGameData();

			// Text 1 comes from 440001, not from the language-49 file, because the profile's
			// langCode is 44.
			Assert.Equal("first", Program.stringResources.GetString(17, 1).text);
			Assert.Equal("second", Program.stringResources.GetString(17, 2).text);
		}
		finally
		{
			Program.settings.gameProfiles.loadedProfile = saved;
			Program.fileSystem = savedVfs;
		}
	}

	[Fact]
	public void ActivatingAModReloadsTheGameFileSystemWithIt()
	{
		string game = X2FDTests.TempDir();
		X2FDTests.WriteCatalog(game, "01", @"types\TShips.txt", "base");
		Directory.CreateDirectory(Path.Combine(game, "mods"));
		X2FDTests.WriteCatalog(Path.Combine(game, "mods"), "mymod", @"types\TShips.txt", "mod");
		PluginTestSupport.UseDefaultGameProfiles();
		GameProfile saved = Program.settings.gameProfiles.loadedProfile;
		MergedHfs savedVfs = Program.fileSystem;
		try
		{
			Program.settings.gameProfiles.loadedProfile = new GameProfile("X3") { path = game, langCode = 44,
				version = new GameVersion(GameVersion.MajorVersion.X3R, GameVersion.MinorVersion.normal) };
			// Only activeMod is assigned; reading Program.fileSystem right after shows that
			// setting it reloads the file system with the mod catalog layered on top.
			Program.settings.activeMod = Path.Combine(game, "mods", "mymod.cat");
			Assert.Equal("mod", Text(Program.fileSystem, @"types\TShips.txt"));
			// Clearing the mod reloads again without it.
			Program.settings.activeMod = null;
			Assert.Equal("base", Text(Program.fileSystem, @"types\TShips.txt"));
		}
		finally
		{
			Program.settings.gameProfiles.loadedProfile = saved;
			Program.fileSystem = savedVfs;
		}
	}
}
