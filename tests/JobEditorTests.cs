/*
 * Tests the Job Editor plugin as a WinForms control, hosted by a FakeHost proxy that stands in for
 * the editor. Open writes a tiny game folder and language file, creates the plugin and calls
 * OnInstanceCreated. It then docks the plugin in a shown form and only after that opens the Jobs
 * file. Line builds one Jobs line per format version with a distinct value in every column, so a
 * dropped or shifted column changes the saved text. The tests round-trip each version through
 * compressed and plain saves, drive the list, filter and context menu, and call the property
 * checks on private fields read by reflection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using GALRALIX.X2Core.HFS;
using GALRALIX.X2Core.X2FD;
using GALRALIX.X3E;
using GALRALIX.X3E.JobEditor;
using GALRALIX.X3E.ObjectProperties;
using GALRALIX.X3E.TObjects;
using Xunit;
using static PluginTestSupport;
using Path = System.IO.Path;
using File = System.IO.File;
using X2File = GALRALIX.X2Core.X2FD.File;
using Resources = GALRALIX.X2Core.StringResources.Resources;

public class JobEditorTests
{
	/// <summary>
	/// Runs once before any test touches JobEditorPlugin, so its assembly can be resolved from the
	/// .plugin file next to the tests.
	/// </summary>
	static JobEditorTests()
	{
		ResolvePlugins();
		UseDefaultGameProfiles();
	}

	// the host as the plugin sees it: in-memory settings, the given game files and texts
	static IX3Editor NewEditor(Hfs fs, Resources texts)
	{
		// Each FakeHost answers property getters from its values dictionary, so any host property
		// not set below reads as null.
		FakeHost editor = new FakeHost(typeof(IX3Editor)), plugin = new FakeHost(typeof(IPluginInstance));
		editor.values["settings"] = NewSettings();
		editor.values["fileSystem"] = fs;
		editor.values["stringResources"] = texts;
		editor.values["typeFiles"] = new TFileRepository();
		editor.values["dirty"] = false;
		plugin.values["pluginName"] = "Job Editor";
		// Nested proxy: editor.plugin returns an IPluginInstance whose pluginName reads "Job
		// Editor".
		editor.values["plugin"] = plugin.GetTransparentProxy();
		return (IX3Editor)editor.GetTransparentProxy();
	}

	/// <summary>
	/// One unique temp folder per test run, created when the type is initialised; every test writes
	/// its files here.
	/// </summary>
	static string s_dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "x3e-jobs-" + Guid.NewGuid().ToString("N"))).FullName;

	// a game folder with types\JobWings.txt (wing 92, the first job's: jobs 2 and 1) and a text file naming job description 501
	static Control Open(string file, bool withGameFiles = true)
	{
		string game = Path.Combine(s_dir, "game");
		Directory.CreateDirectory(Path.Combine(game, "types"));
		File.WriteAllText(Path.Combine(game, "types", "JobWings.txt"), "// wings\n92;2;1\n93;3\n");
		string text = Path.Combine(s_dir, "0001-L044.xml");
		File.WriteAllText(text, "<language id=\"44\"><page id=\"1000\"><t id=\"501\">Argon Patrol</t></page></language>");
		Resources texts = new Resources();
		texts.Load(new[] { text });
		// With withGameFiles false the file system is empty, so types\JobWings.txt cannot be
		// found.
		Hfs fs = withGameFiles ? HfsBuilder.CreateVfs(game, new GameVersion(GameVersion.MajorVersion.X3TC, GameVersion.MinorVersion.X3TC), null) : HfsBuilder.CreateEmptyVfs();

		// The order matters: the plugin is created through its descriptor, given the host, docked
		// in a shown form, and only then asked to open the file.
		IX3EditorPlugin plugin = ((IX3EditorPluginDescriptor)new JobEditorPlugin()).CreatePlugin();
		plugin.OnInstanceCreated(NewEditor(fs, texts), CreateReason.openFile);
		Form form = new Form { Size = new System.Drawing.Size(900, 700) };
		form.Controls.Add((Control)plugin);
		((Control)plugin).Dock = DockStyle.Fill;
		form.Show();
		((IX3EditorDocumentPlugin)plugin).OpenFile(file);
		return (Control)plugin;
	}

	// One Jobs line of a version, every column set: ints distinct, flags 0/1, strings named; classification "trader".
	static string Line(int v, int id)
	{
		List<string> c = new List<string> { id.ToString() };
		// An int column's value comes from its position: for id 1, after "1" and "JOB_1" Count is
		// 2, so I(2) adds 15 and then 22. Every int differs within a line and between ids.
		Action<int> I = n => { while (n-- > 0) c.Add((c.Count * 7 + id).ToString()); };
		// Flags alternate 0 and 1 with the position, shifted by the id.
		Action<int> F = n => { while (n-- > 0) c.Add(((c.Count + id) % 2).ToString()); };
		Action<string> S = s => c.Add(s + id);
		S("JOB_"); I(2); S("script"); S("config");
		// Job 1 gets description 501, which the language file names "Argon Patrol"; the other jobs
		// get 502, which has no text.
		c.Add(id == 1 ? "501" : "502"); I(2); F(4); I(5); S("SS_SH_");
		// The column counts grow with the version; for v=10 these three groups hold 9, 10 and 17
		// flags.
		F(v >= 14 ? 12 : 9);
		F(9 + (v >= 14 ? 2 : 0) + (v > 8 ? 1 : 0));
		F(16 + (v >= 9 ? 1 : 0)); I(3); F(6);
		if (v >= 14) F(1);
		if (v >= 16) I(1);
		F(1); I(2); F(5); I(6);
		F(9 + (v >= 14 ? 2 : 0) + (v > 8 ? 1 : 0)); I(2); F(6);
		if (v >= 16) I(1);
		F(v >= 14 ? 5 : 3); F(6); I(5); F(1);
		if (v >= 16) I(1);
		F(4);
		if (v >= 16) I(1);
		c.AddRange(new[] { "0", "1", "0", "0" });
		// Only version 9 lines lack the trailing ";0" column.
		return string.Join(";", c) + (v == 9 ? "\n" : ";0\n");
	}

	[Theory]
	[InlineData(8)]
	[InlineData(9)]
	[InlineData(10)]
	[InlineData(14)]
	[InlineData(16)]
	public void EachVersionKeepsEveryColumnThroughOpenSaveCompressedAndPlain(int version)
	{
		// The file starts with a version line such as "14;", followed by two jobs.
		string text = version + ";\n" + Line(version, 1) + Line(version, 2);
		string file = Path.Combine(s_dir, "Jobs" + version + ".txt"), pck = Path.ChangeExtension(file, ".pck");
		File.WriteAllText(file, text);

		IX3EditorDocumentPlugin plugin = (IX3EditorDocumentPlugin)Open(file);
		// Filter index 3 saves compressed; the next save with -1 keeps the .pck compressed. Filter
		// index 2 then writes plain text that must equal the original byte for byte.
		plugin.SaveFile(pck, 3);
		Assert.NotEqual(FileType.plain, X2File.GetCompression(pck));

		plugin = (IX3EditorDocumentPlugin)Open(pck);
		plugin.SaveFile(pck, -1);
		Assert.NotEqual(FileType.plain, X2File.GetCompression(pck));
		plugin = (IX3EditorDocumentPlugin)Open(pck);
		plugin.SaveFile(file, 2);
		Assert.Equal(text, File.ReadAllText(file));
	}

	[Fact]
	public void ListShowsNamesFiltersAndKeepsEditsNewCopiedAndDeletedJobs()
	{
		string file = Path.Combine(s_dir, "JobsEdit.txt");
		File.WriteAllText(file, "14;\n" + Line(14, 1) + Line(14, 2) + Line(14, 3));
		Control window = Open(file);
		// The job list is the ListView whose first column header is "ID"; the filter box is the
		// TextBox placed directly in a SplitterPanel.
		ListView list = Find<ListView>(window, l => l.Columns[0].Text == "ID");
		TextBox filter = Find<TextBox>(window, t => t.Parent is SplitterPanel);
		Assert.Equal(new[] { "Argon Patrol", "JOB_2", "JOB_3" }, list.Items.Cast<ListViewItem>().Select(i => i.SubItems[1].Text));

		// the first job's wing lists its jobs by name
		Assert.Equal(new[] { "2 - JOB_2", "1 - Argon Patrol" }, Find<ListView>(window, l => l.Parent.Text == "Wingmen").Items.Cast<ListViewItem>().Select(i => i.Text));

		// By name, "job" matches JOB_2 and JOB_3 regardless of case, but not Argon Patrol; after
		// switching to ID, "3" matches only job 3.
		filter.Text = "job";
		Assert.Equal(2, list.Items.Count);
		Find<RadioButton>(window, r => r.Text == "ID").Checked = true;
		filter.Text = "3";
		Assert.Equal("3", list.Items.Cast<ListViewItem>().Single().Text);
		filter.Text = "";

		// copy job 2 (below it), delete job 1 (answering Yes: job 2 gets selected), add a new job (below job 2)
		ToolStripItemCollection menu = list.ContextMenuStrip.Items;
		list.Items[1].Selected = true;
		menu[1].PerformClick();
		list.Items[0].Selected = true;
		// PerformClick blocks while the confirmation dialog is modal; this timer ticks inside the
		// dialog's message loop and answers Yes.
		System.Windows.Forms.Timer yes = new System.Windows.Forms.Timer { Interval = 50 };
		yes.Tick += delegate { foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.Modal && f.Text == "Job Editor").ToArray()) f.DialogResult = DialogResult.Yes; };
		yes.Start();
		menu[2].PerformClick();
		yes.Dispose();
		menu[0].PerformClick();

		((IX3EditorDocumentPlugin)window).SaveFile(file, -1);
		string[] lines = File.ReadAllLines(file);
		// Job 1 is gone. The new job 5 sits right below job 2, which was selected after the
		// delete, and so pushes the copy, job 4, down.
		Assert.Equal(new[] { "2", "5", "4", "3" }, lines.Skip(1).Select(l => l.Split(';')[0]));
		// The copy keeps every column of job 2 except its ID.
		Assert.Equal(Line(14, 2).TrimEnd().Split(';').Skip(1), lines[3].Split(';').Skip(1));
		Assert.StartsWith("5;NEW_JOB_5;", lines[2]);
	}

	[Fact]
	public void BadValuesAreRefusedAndMissingGameFilesAreNoError()
	{
		string file = Path.Combine(s_dir, "JobsCheck.txt");
		File.WriteAllText(file, "10;\n" + Line(10, 1));
		Control window = Open(file, false);
		Control view = Find<Control>(window, c => c is IPropertyResolver);
		IPropertyResolver resolver = (IPropertyResolver)view;
		// Reads a private ObjectProperty field of the view by its name.
		Func<string, ObjectProperty> field = name => (ObjectProperty)view.GetType().GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(view);

		// Accepted: "x, y" coordinates with a negative value, a docked chance of exactly 100, and
		// a script starting with '!'.
		resolver.CheckValue(field("m_propCoords"), "3, -4");
		resolver.CheckValue(field("m_propChanceDocked"), 100);
		resolver.CheckValue(new ObjectProperty("Script", ObjectPropertyType.text), "!job.patrol");
		// Refused: ';' between coordinates, a chance of 101, and ';' inside a text value, since
		// ';' separates the file's columns.
		Assert.Throws<ApplicationException>(() => resolver.CheckValue(field("m_propCoords"), "3; 4"));
		Assert.Throws<ApplicationException>(() => resolver.CheckValue(field("m_propChanceDocked"), 101));
		Assert.Throws<ApplicationException>(() => resolver.CheckValue(new ObjectProperty("Script", ObjectPropertyType.text), "a;b"));

		// no JobWings: the wing shows no jobs
		Assert.Empty(Find<ListView>(window, l => l.Parent.Text == "Wingmen").Items);

		File.WriteAllText(file, "12;\n" + Line(10, 1));
		// Header 12 is not a supported version; the error lists the supported ones.
		Assert.Contains("8, 9, 10, 14, 16", Assert.Throws<DocumentVersionNotSupportedException>(() => Open(file, false)).Message);
	}
}
