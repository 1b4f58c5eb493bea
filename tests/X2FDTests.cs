/*
 * Checks the X2FD file layer: catalog pairs, the pck and deflate compressed forms, and loose files
 * found by case-insensitive paths. Helpers build catalogs and compressed files by hand with XOR
 * keys and GZipStream, then read raw bytes back. Each test thus compares what X2File and Catalog
 * read or write with bytes made independently. A path holding "::" names an entry inside a .cat
 * file.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using GALRALIX.X2Core.X2FD;
using Xunit;
using X2File = GALRALIX.X2Core.X2FD.File;

public class X2FDTests
{
	// test data written by hand, by the format rules
	internal static string TempDir()
	{
		string dir = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "x3e-data-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		return dir;
	}

	static byte[] Xor(byte[] data, Func<int, int> key)
	{
		// XOR with a per-position key; the cast keeps the low byte, so key 0xDB + 37 = 0x100 acts
		// as 0x00. Applying it twice restores the data.
		return data.Select((b, i) => (byte)(b ^ key(i))).ToArray();
	}

	internal static string WriteCatalog(string dir, string name, params string[] pathsAndTexts)
	{
		// The cat text starts with the dat file's name, then one "path size" line per entry; the
		// dat holds the entries' bytes back to back in that order.
		var cat = new StringBuilder(name + ".dat\n");
		var dat = new MemoryStream();
		for (int i = 0; i < pathsAndTexts.Length; i += 2)
		{
			byte[] data = Encoding.ASCII.GetBytes(pathsAndTexts[i + 1]);
			cat.Append(pathsAndTexts[i]).Append(' ').Append(data.Length).Append('\n');
			dat.Write(data, 0, data.Length);
		}
		string catPath = System.IO.Path.Combine(dir, name + ".cat");
		System.IO.File.WriteAllBytes(catPath, Xor(Encoding.ASCII.GetBytes(cat.ToString()), i => 0xDB + i));
		System.IO.File.WriteAllBytes(System.IO.Path.Combine(dir, name + ".dat"), Xor(dat.ToArray(), i => 0x33));
		return catPath;
	}

	static string[] ReadCatalogLines(string catPath)
	{
		byte[] data = Xor(System.IO.File.ReadAllBytes(catPath), i => 0xDB + i);
		// The trailing newline is trimmed so Split yields no empty last line.
		return Encoding.ASCII.GetString(data).TrimEnd('\n').Split('\n');
	}

	static string ReadDat(string catPath)
	{
		return Encoding.ASCII.GetString(Xor(System.IO.File.ReadAllBytes(System.IO.Path.ChangeExtension(catPath, ".dat")), i => 0x33));
	}

	static byte[] Gzip(string text)
	{
		var ms = new MemoryStream();
		// leaveOpen keeps ms readable after gz is disposed, which writes the gzip trailer.
		using (var gz = new GZipStream(ms, CompressionMode.Compress, true))
		{
			byte[] data = Encoding.ASCII.GetBytes(text);
			gz.Write(data, 0, data.Length);
		}
		return ms.ToArray();
	}

	static string Gunzip(byte[] data, int start)
	{
		using (var gz = new GZipStream(new MemoryStream(data, start, data.Length - start), CompressionMode.Decompress))
			return new StreamReader(gz).ReadToEnd();
	}

	static string ReadAll(string name)
	{
		using (X2File f = X2File.Open(name))
		{
			byte[] data;
			f.ReadToEnd(out data);
			return Encoding.ASCII.GetString(data);
		}
	}

	static void WriteAll(string name, string text, FileType type)
	{
		using (X2File f = X2File.OpenConvert(name, CreateDisposition.CreateAlways, type))
		{
			byte[] data = Encoding.ASCII.GetBytes(text);
			f.Write(data, 0, data.Length);
		}
	}

	[Fact]
	public void CatalogEntriesAreReadFromTheDatInCatOrderCaseInsensitively()
	{
		// The dat holds "ships" at offset 0 and "<language/>" at offset 5; the lookups below
		// change case and slash direction.
		string cat = WriteCatalog(TempDir(), "01", @"types\TShips.txt", "ships", @"t\0001-L044.xml", "<language/>");

		Assert.Equal("<language/>", ReadAll(cat + @"::T\0001-l044.XML"));
		Assert.Equal("ships", ReadAll(cat + "::types/tships.txt"));
		using (Catalog c = Catalog.Open(cat, CreateDisposition.openExisting))
			Assert.Equal(new[] { @"types\TShips.txt" }, c.Find(@"types\*").Select(e => e.fileName));
	}

	[Fact]
	public void WritingIntoACatalogReplacesOrAppendsTheEntryAndRewritesTheCat()
	{
		string cat = WriteCatalog(TempDir(), "02", @"a\one.txt", "1111", @"a\two.txt", "2222");

		WriteAll(cat + @"::a\one.txt", "new one", FileType.plain);
		WriteAll(cat + @"::b\three.txt", "3", FileType.plain);

		Assert.Equal(new[] { "02.dat", @"a\one.txt 7", @"a\two.txt 4", @"b\three.txt 1" }, ReadCatalogLines(cat));
		// The entry keeps its place but grows to 7 bytes, and the new entry goes last: "new one" +
		// "2222" + "3".
		Assert.Equal("new one22223", ReadDat(cat));
	}

	[Fact]
	public void DeleteAndRenameOfCatalogEntriesRewriteTheCatalog()
	{
		string cat = WriteCatalog(TempDir(), "03", @"a\one.txt", "1111", @"a\two.txt", "22");

		X2File.Delete(cat + @"::a\one.txt");
		X2File.Rename(cat + @"::a\two.txt", cat + @"::b\second.txt");

		// Deleting takes one.txt's four bytes out of the dat; renaming changes only the path in
		// the cat.
		Assert.Equal(new[] { "03.dat", @"b\second.txt 2" }, ReadCatalogLines(cat));
		Assert.Equal("22", ReadDat(cat));
		Assert.False(X2File.Exists(cat + @"::a\one.txt"));
	}

	[Fact]
	public void ANewCatalogIsCreatedEmpty()
	{
		string cat = System.IO.Path.Combine(TempDir(), "mod.cat");
		// openExisting on a missing catalog throws, while createNew writes a cat holding only its
		// dat name.
		Assert.Throws<GALRALIX.X2Core.X2FD.Exception>(() => Catalog.Open(cat, CreateDisposition.openExisting));

		using (Catalog c = Catalog.Open(cat, CreateDisposition.createNew))
			Assert.Empty(c.Find("*"));
		Assert.Equal(new[] { "mod.dat" }, ReadCatalogLines(cat));
	}

	[Fact]
	public void PckIsAMagicByteAndGzipXoredWithMagicXorC8()
	{
		string dir = TempDir();
		string name = System.IO.Path.Combine(dir, "TShips.pck");
		byte magic = 0x5A;
		// One key byte covers the whole gzip body: 0x5A ^ 0xC8 = 0x92.
		System.IO.File.WriteAllBytes(name, new[] { magic }.Concat(Xor(Gzip("ships"), i => magic ^ 0xC8)).ToArray());

		Assert.Equal(FileType.pck, X2File.GetCompression(name));
		Assert.Equal("ships", ReadAll(name));
		GALRALIX.X2Core.X2FD.FileInfo info;
		X2File.GetInfo(name, out info);
		// size is the unpacked length of "ships"; physicalSize is the byte count on disk.
		Assert.Equal(5, info.size);
		Assert.Equal(new System.IO.FileInfo(name).Length, info.physicalSize);

		WriteAll(name, "written", FileType.pck);
		byte[] raw = System.IO.File.ReadAllBytes(name);
		// The written file's first byte is read back and used for the key; byte 0 is left as is
		// and skipped by Gunzip.
		Assert.Equal("written", Gunzip(Xor(raw, i => i == 0 ? 0 : raw[0] ^ 0xC8), 1));
	}

	[Fact]
	public void DeflateIsPlainGzip()
	{
		string name = System.IO.Path.Combine(TempDir(), "0001-L044.pck");
		// A .pck name with bare gzip content is detected as deflate, not pck.
		System.IO.File.WriteAllBytes(name, Gzip("text"));
		Assert.Equal(FileType.deflate, X2File.GetCompression(name));
		Assert.Equal("text", ReadAll(name));

		WriteAll(name, "written", FileType.Deflate);
		Assert.Equal("written", Gunzip(System.IO.File.ReadAllBytes(name), 0));
	}

	[Fact]
	public void OtherDataIsPlainAndDetectionRewindsTheStream()
	{
		var stream = new MemoryStream(new byte[] { 0x1F, 0x8B, 0x1F, 0x41 });
		// Starts part way in; the assertion below checks detection leaves the position at 2.
		stream.Position = 2;
		Assert.Equal(FileType.plain, X2File.GetCompression(stream));
		Assert.Equal(2, stream.Position);
		// A missing file is reported as plain rather than throwing.
		Assert.Equal(FileType.plain, X2File.GetCompression(System.IO.Path.Combine(TempDir(), "missing.txt")));
	}

	[Fact]
	public void LooseFilesAreFoundCaseInsensitivelyAndMissingOnesThrow()
	{
		string dir = TempDir();
		Directory.CreateDirectory(System.IO.Path.Combine(dir, "Types"));
		System.IO.File.WriteAllText(System.IO.Path.Combine(dir, "Types", "TShips.txt"), "loose");

		// On disk the path is Types\TShips.txt; the lowercase path still finds it.
		Assert.Equal("loose", ReadAll(dir + @"\types\tships.TXT"));
		Assert.Throws<GALRALIX.X2Core.X2FD.Exception>(() => X2File.Open(dir + @"\types\TLaser.txt"));
	}
}
