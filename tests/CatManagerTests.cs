/*
 * Tests the catalog manager plugin against small catalogs written into temporary folders, covering
 * opening, extracting, adding, overwriting, deleting, renaming, pasting between catalogs, and
 * creating and deleting catalogs. Each test writes a catalog, starts work through FileOperations,
 * FileProperties or the plugin's CatMan control, then pumps messages through WhileOpen until the
 * work and its dialogs are done, answering dialogs by callback. Results are mostly read back from
 * the catalog on disk through Entries, Text or a fresh HfsBuilder tree, so they show what was
 * actually written and not only the in-memory tree.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using GALRALIX.Win32;
using GALRALIX.X2Core.HFS;
using GALRALIX.X2Core.X2FD;
using GALRALIX.X3E;
using GALRALIX.X3E.CatManager;
using Xunit;
using static PluginTestSupport;
using X2File = GALRALIX.X2Core.X2FD.File;
using Path = System.IO.Path;
using FileInfo = System.IO.FileInfo;
using Timer = System.Windows.Forms.Timer;

public class CatManagerTests
{
	/// <summary>
	/// A static constructor runs before the class is first used, so plugin resolution and the
	/// default game profiles are in place before any test runs.
	/// </summary>
	static CatManagerTests()
	{
		ResolvePlugins();
		UseDefaultGameProfiles();
	}

	// the host as the plugin sees it: in-memory settings, no other components
	static IX3Editor NewEditor()
	{
		FakeHost editor = new FakeHost(typeof(IX3Editor));
		editor.values["settings"] = NewSettings();
		editor.values["components"] = new IX3ComponentInfo[0];
		// Each call builds a new host around a new NewSettings() store, so presets saved by one
		// caller are not read by another.
		return (IX3Editor)editor.GetTransparentProxy();
	}

	static string Text(string name)
	{
		using (X2File f = X2File.Open(name))
		{
			byte[] data;
			// Used with cat::entry paths; the asserts compare against the text that was written,
			// so a packed entry reads back unpacked.
			f.ReadToEnd(out data);
			return Encoding.ASCII.GetString(data);
		}
	}

	// 01.cat: types\TShips.pck (pck), types\readme.txt (plain), objects\ship.pbb (pck, a BOB1 body)
	static string WriteCatalog(string dir)
	{
		// The plain entry comes with the new catalog; the other two are then written through
		// OpenConvert as pck, so they are stored compressed. Length equals the byte count because
		// the contents are ASCII.
		string cat = X2FDTests.WriteCatalog(dir, "01", @"types\readme.txt", "plain");
		foreach (var e in new[] { new[] { @"types\TShips.pck", "22;ships" }, new[] { @"objects\ship.pbb", "BOB1 body" } })
			using (X2File f = X2File.OpenConvert(cat + "::" + e[0], CreateDisposition.CreateAlways, FileType.pck))
				f.Write(Encoding.ASCII.GetBytes(e[1]), 0, e[1].Length);
		return cat;
	}

	// runs the dialogs' part of the user: answer is called with each form that opens
	// (a timer, so that it also runs inside modal dialogs)
	static void WhileOpen(Action<Form> answer, Func<bool> busy)
	{
		// A form stays in OpenForms while the timer fires every 20 ms; seen.Add is true only the
		// first time, so answer runs once per form.
		HashSet<Form> seen = new HashSet<Form>();
		Timer timer = new Timer { Interval = 20 };
		timer.Tick += delegate
		{
			// ToArray takes a snapshot first, because answer may close a form and change OpenForms
			// during the loop.
			foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.Visible && seen.Add(f)).ToArray())
				answer(form);
		};
		timer.Start();
		// DoEvents lets the timer and the operation's UI callbacks run on this thread. The loop
		// ends when busy turns false or after 20 seconds, so a dialog nobody answers leads to
		// failed asserts rather than a hang.
		for (DateTime end = DateTime.Now.AddSeconds(20); busy() && DateTime.Now < end; Thread.Sleep(5))
			Application.DoEvents();
		// Disposing stops the timer, so answer is not called after WhileOpen returns.
		timer.Dispose();
	}



	static string[] Entries(string cat)
	{
		// Reads names from the catalog file itself, independent of any Hfs tree built earlier.
		using (Catalog c = Catalog.Open(cat, CreateDisposition.openExisting))
			return c.Find("*").Select(e => e.fileName).ToArray();
	}


	// helpers with the plugin's types (test discovery reads only public types)
	static class Cm
	{
		internal static CatMan OpenInPlugin(string cat)
		{
			// Follows the host's order: the descriptor creates the plugin, OnInstanceCreated hands
			// it the editor, then OpenFile loads the catalog. The CatMan control is looked up
			// inside the plugin's control tree.
			IX3EditorPlugin plugin = ((IX3EditorPluginDescriptor)new CatManagerDescriptor()).CreatePlugin();
			plugin.OnInstanceCreated(NewEditor(), CreateReason.openFile);
			((IX3EditorDocumentPlugin)plugin).OpenFile(cat);
			return Find<CatMan>((Control)plugin);
		}

		internal static FileOperations.AddFilesPreset AddPreset(FileOperations.OverwritePolicy policy)
		{
			// Starts from the add preset in a fresh in-memory store and changes only the overwrite
			// policy.
			var preset = new GALRALIX.X3E.CatManager.Settings.Settings(NewEditor()).LoadAddFilesPreset();
			preset.overwritePolicy = policy;
			return preset;
		}

		internal static void Wait(FileOperations ops, Action<Form> answer = null)
		{
			// Waits while the operation is Busy or any ProgressDialog is still open, so both have
			// finished before the caller asserts.
			WhileOpen(answer ?? (f => { }), () => ops.Busy || Application.OpenForms.OfType<ProgressDialog>().Any());
		}
	}

	[Fact]
	public void CatalogOpensInThePluginAndShowsItsRoot()
	{
		string cat = WriteCatalog(X2FDTests.TempDir());
		CatMan catMan = Cm.OpenInPlugin(cat);
		FileView view = Find<FileView>(catMan);

		Assert.Equal(cat, catMan.fileSystem.name);
		// The root shows just its two directories, listed in this order.
		Assert.Equal(new[] { "objects", "types" }, view.Items.Select(i => ((FileView.FileItem)i.Tag).node.name));
		catMan.SelectFiles();
		// Called without arguments, the selection covers both root items.
		Assert.Equal(2, view.GetSelectedNodes().Count);
	}

	[Fact]
	public void ExtractDecompressesAndRenamesByTheRules()
	{
		string dir = X2FDTests.TempDir();
		Hfs fs = HfsBuilder.CreateFromCatalog(WriteCatalog(dir));
		var preset = new GALRALIX.X3E.CatManager.Settings.Settings(NewEditor()).LoadExtractFilesPreset();
		string outDir = Path.Combine(dir, "out");
		var ops = new FileOperations();
		// Extracts every top-level node of the tree; the asserts show directories recreated below
		// outDir.
		ops.BeginExtractFiles(outDir, fs, fs.ToArray(), preset);
		Cm.Wait(ops);

		// pck -> txt by the extension rules, the BOB1 body -> bob by its content
		Assert.Equal("22;ships", System.IO.File.ReadAllText(Path.Combine(outDir, "types", "TShips.txt")));
		Assert.Equal("plain", System.IO.File.ReadAllText(Path.Combine(outDir, "types", "readme.txt")));
		Assert.Equal("BOB1 body", System.IO.File.ReadAllText(Path.Combine(outDir, "objects", "ship.bob")));

		// a shorter rule list saved over a longer one is all that loads back
		SettingsKey root = NewSettings().currentUserRoot;
		// The default list is saved first, so the one-rule list is written over a longer one;
		// loading must return only the one rule.
		MimeRenameRulesLoader.Save(root, MimeRenameRulesLoader.CreateDefault());
		var rules = new FileOperations.MimeRenameRules();
		rules.Add(new FileOperations.MimeRenameRecord("dds", new byte[] { 0x44, 0x44, 0x53 }));
		MimeRenameRulesLoader.Save(root, rules);
		Assert.Equal(new[] { "dds" }, MimeRenameRulesLoader.Load(root).Select(r => r.extension));
	}

	[Fact]
	public void ExtractKeepsEntriesInsideTheTargetFolder()
	{
		string dir = X2FDTests.TempDir();
		// The entry name starts with ..\ so, joined to out, it would point into dir itself.
		Hfs fs = HfsBuilder.CreateFromCatalog(X2FDTests.WriteCatalog(dir, "01", @"..\escape.txt", "x"));
		var preset = new GALRALIX.X3E.CatManager.Settings.Settings(NewEditor()).LoadExtractFilesPreset();
		var ops = new FileOperations();
		ops.BeginExtractFiles(Path.Combine(dir, "out"), fs, fs.ToArray(), preset);
		string error = null;
		// The error box is a form owned by the ProgressDialog. Its caption is recorded, and Abort
		// ends the operation.
		Cm.Wait(ops, f => { if (f.Owner is ProgressDialog) { error = f.Text; f.DialogResult = DialogResult.Abort; } });

		Assert.Equal("Error", error);
		// Nothing was written into dir, one level above out.
		Assert.False(System.IO.File.Exists(Path.Combine(dir, "escape.txt")));
	}

	[Fact]
	public void AddCompressesAndRenamesByTheRulesAndFreshOpenShowsIt()
	{
		string dir = X2FDTests.TempDir();
		string cat = WriteCatalog(dir);
		Directory.CreateDirectory(Path.Combine(dir, "in"));
		string[] files = new[] { "ship.bod", "notes.txt", "ship.bob" }.Select(n => Path.Combine(dir, "in", n)).ToArray();
		foreach (string file in files)
			System.IO.File.WriteAllText(file, "data of " + Path.GetFileName(file));

		Hfs fs = HfsBuilder.CreateFromCatalog(cat);
		var ops = new FileOperations();
		HfsDirectory newDir = ops.CreateDirectory((HfsDirectory)fs.FindPath("types"), "new");
		// A second directory with the same name in the same parent is refused.
		Assert.Throws<HfsObjectAlreadyExistsException>(() => ops.CreateDirectory((HfsDirectory)fs.FindPath("types"), "new"));
		// The policy is ask, but the new directory is empty, so no name clashes and no dialog
		// opens.
		ops.CopyFilesToCatalog(files.Select(f => new UniversalFileDescriptor(f)), newDir, Cm.AddPreset(FileOperations.OverwritePolicy.ask));
		Cm.Wait(ops);

		// the whitelist (*.txt, *.bod, ...) is compressed and renamed (bod -> pbd, * -> pck); .bob is stored plain
		Hfs fresh = HfsBuilder.CreateFromCatalog(cat);
		// A fresh tree read from disk: notes.txt became notes.pck and ship.bod became ship.pbd,
		// while ship.bob kept its name.
		Assert.Equal(new[] { "notes.pck", "ship.bob", "ship.pbd" }, ((HfsDirectory)fresh.FindPath(@"types\new")).Select(n => n.name));
		Assert.NotEqual(FileType.plain, X2File.GetCompression(cat + @"::types\new\ship.pbd"));
		Assert.Equal(FileType.plain, X2File.GetCompression(cat + @"::types\new\ship.bob"));
		Assert.Equal("data of notes.txt", Text(cat + @"::types\new\notes.pck"));
		// The entry written earlier is untouched by the additions.
		Assert.Equal("22;ships", Text(cat + @"::types\TShips.pck"));
	}

	[Fact]
	public void ExistingFilesAreSkippedOverwrittenOrAskedAbout()
	{
		string dir = X2FDTests.TempDir();
		// Both entries hold "old"; the local files with the same names hold "new".
		string cat = X2FDTests.WriteCatalog(dir, "01", "a.bob", "old", "b.bob", "old");
		string a = Path.Combine(dir, "a.bob"), b = Path.Combine(dir, "b.bob");
		System.IO.File.WriteAllText(a, "new");
		System.IO.File.WriteAllText(b, "new");
		var ops = new FileOperations();

		Hfs fs = HfsBuilder.CreateFromCatalog(cat);
		ops.CopyFilesToCatalog(new[] { new UniversalFileDescriptor(a) }, fs, Cm.AddPreset(FileOperations.OverwritePolicy.skip));
		Cm.Wait(ops);
		Assert.Equal("old", Text(cat + "::a.bob"));

		ops.CopyFilesToCatalog(new[] { new UniversalFileDescriptor(a) }, fs, Cm.AddPreset(FileOperations.OverwritePolicy.overwrite));
		Cm.Wait(ops);
		Assert.Equal("new", Text(cat + "::a.bob"));

		// ask: "skip" for the first, "yes" for the second
		System.IO.File.WriteAllText(a, "newer");
		System.IO.File.WriteAllText(b, "newer");
		// The dialogs come in file order, a then b. a is skipped and keeps "new"; b is overwritten
		// with "newer".
		var answers = new Queue<string>(new[] { "Skip", "Yes" });
		ops.BeginCopyFilesToCatalog(new[] { a, b }.Select(f => new UniversalFileDescriptor(f)), HfsBuilder.CreateFromCatalog(cat), Cm.AddPreset(FileOperations.OverwritePolicy.ask));
		Cm.Wait(ops, f =>
		{
			if (f is OverwriteFileDialog)
			{
				string answer = answers.Dequeue();
				// The buttons are found through the parent of the first button and matched by
				// caption.
				Find<Button>(f).Parent.Controls.OfType<Button>().Single(x => x.Text == answer).PerformClick();
			}
		});
		// Both answers were taken, so a dialog opened for each file.
		Assert.Empty(answers);
		Assert.Equal(new[] { "new", "newer" }, new[] { "a.bob", "b.bob" }.Select(n => Text(cat + "::" + n)));
	}

	[Fact]
	public void DeleteRewritesTheCatalogAndRemovesEmptiedDirectories()
	{
		string dir = X2FDTests.TempDir();
		// The data file starts with 4 + 2 + 1 = 7 content bytes.
		string cat = X2FDTests.WriteCatalog(dir, "01", @"a\one.txt", "1111", @"b\two.txt", "22", @"c.txt", "3");
		Hfs fs = HfsBuilder.CreateFromCatalog(cat);
		var ops = new FileOperations();
		// Deletes directory a with its file, and c.txt from the root.
		ops.BeginDelete(fs, new List<FileView.FileItem> { new FileView.FileItem(fs.FindPath("a")), new FileView.FileItem(fs.FindPath("c.txt")) });
		Cm.Wait(ops);

		// Only b is left among the root nodes.
		Assert.Equal(new[] { "b" }, fs.Select(n => n.name));
		Assert.Equal(new[] { @"b\two.txt" }, Entries(cat));
		Assert.Equal("22", Text(cat + @"::b\two.txt"));
		// The data file drops from 7 to 2 bytes, only "22" left, so the data is rewritten and not
		// just unlisted.
		Assert.Equal(2, new FileInfo(Path.ChangeExtension(cat, ".dat")).Length);
	}

	[Fact]
	public void PropertiesRenameADirectoryWithItsFiles()
	{
		string cat = X2FDTests.WriteCatalog(X2FDTests.TempDir(), "01", @"a\one.txt", "1");
		Hfs fs = HfsBuilder.CreateFromCatalog(cat);
		var retriever = new FileIconRetriever();
		retriever.Load();
		// ShowDialog blocks, so this timer fills in the dialog from inside its modal loop. It
		// stops itself so it acts only once.
		Timer timer = new Timer { Interval = 50 };
		timer.Tick += delegate
		{
			FileProperties form = Application.OpenForms.OfType<FileProperties>().FirstOrDefault();
			if (form == null)
				return;
			timer.Stop();
			// The first TextBox found in the form is taken as the name field.
			Find<TextBox>(form).Text = "renamed";
			((Button)form.AcceptButton).PerformClick();
		};
		timer.Start();
		Assert.Equal(DialogResult.OK, new FileProperties().ShowDialog(null, retriever, fs.FindPath("a")));

		// Renaming the directory moves every entry beneath it to the new path in the catalog.
		Assert.Equal(new[] { @"renamed\one.txt" }, Entries(cat));
		Assert.NotNull(HfsBuilder.CreateFromCatalog(cat).FindPath(@"renamed\one.txt"));
	}

	[Fact]
	public void CopyAndPasteBetweenTwoCatalogsMovesTheStoredBytes()
	{
		string dir = X2FDTests.TempDir();
		CatMan source = Cm.OpenInPlugin(WriteCatalog(dir));
		// Catalog 02 is created with no entries.
		string target = X2FDTests.WriteCatalog(dir, "02");
		CatMan destination = Cm.OpenInPlugin(target);

		// Only the files of types are shown and selected, so exactly those two entries are copied.
		Find<FileView>(source).ShowDirectory((HfsDirectory)source.fileSystem.FindPath("types"));
		source.SelectFiles();
		source.CopyToClipboard();
		destination.PasteFromClipboard();
		// There is no FileOperations handle here, so only open progress dialogs are waited for.
		WhileOpen(f => { }, () => Application.OpenForms.OfType<ProgressDialog>().Any());

		// a raw transfer: the packed file keeps its name and bytes
		Assert.Equal(new[] { "readme.txt", "TShips.pck" }, Entries(target).OrderBy(n => n));
		// The entry keeps its pck name and compression, so the stored bytes are moved without
		// unpacking or renaming.
		Assert.Equal(FileType.pck, X2File.GetCompression(target + "::TShips.pck"));
		Assert.Equal("22;ships", Text(target + "::TShips.pck"));

		// pasted again over the same names ("Yes to all"): each file keeps its one row in the list
		destination.PasteFromClipboard();
		// The second paste clashes on both names. "Yes to all" answers the first dialog for every
		// file, and the wait also covers an open overwrite dialog.
		WhileOpen(f => { if (f is OverwriteFileDialog) Find<Button>(f).Parent.Controls.OfType<Button>().Single(x => x.Text == "Yes to all").PerformClick(); },
			() => Application.OpenForms.OfType<ProgressDialog>().Any() || Application.OpenForms.OfType<OverwriteFileDialog>().Any());
		// Each name appears once in the view after being overwritten.
		Assert.Equal(new[] { "readme.txt", "TShips.pck" }, Find<FileView>(destination).Items.Select(i => ((FileView.FileItem)i.Tag).node.name));
	}

	[Fact]
	public void CatalogsAreCreatedAndDeletedWithTheirEvents()
	{
		string dir = X2FDTests.TempDir();
		// The manager is used through IX3CatManager only, without OpenFile.
		IX3CatManager manager = (IX3CatManager)((IX3EditorPluginDescriptor)new CatManagerDescriptor()).CreatePlugin();
		List<string> events = new List<string>();
		Action<string> created = n => events.Add("+" + Path.GetFileName(n)), deleted = n => events.Add("-" + Path.GetFileName(n));
		manager.catalogCreated += created;
		manager.catalogDeleted += deleted;
		try
		{
			// Creating mod.cat also creates mod.dat beside it.
			string cat = manager.CreateCatalog(Path.Combine(dir, "mod.cat"));
			Assert.Empty(Entries(cat));
			Assert.True(System.IO.File.Exists(Path.Combine(dir, "mod.dat")));
			// Creating over an existing catalog throws.
			Assert.Throws<IOException>(() => manager.CreateCatalog(cat));
			manager.DeleteCatalog(cat);
			// Deletion removes both files, leaving the folder empty.
			Assert.Empty(Directory.GetFiles(dir));
		}
		finally
		{
			manager.catalogCreated -= created;
			// Unsubscribes even when an assert fails, so the handlers do not outlive the test.
			manager.catalogDeleted -= deleted;
		}
		// Exactly one created and one deleted event, in that order.
		Assert.Equal(new[] { "+mod.cat", "-mod.cat" }, events);
	}
}
