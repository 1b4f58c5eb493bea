using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using GALRALIX.X2Core.Text;
using GALRALIX.X3E;
using GALRALIX.X3E.TDebugger;
using Xunit;
using static PluginTestSupport;
using X2FD = GALRALIX.X2Core.X2FD;
using TObject = GALRALIX.X3E.TDebugger.Object;
using MainWindow = GALRALIX.X3E.TDebugger.MainWindow;

[Collection("Program")]
public class TDebuggerTests
{
	static TDebuggerTests()
	{
		ResolvePlugins();
		UseDefaultGameProfiles();
	}

	const string TEMPLATE = "// lasers\nparseFlags = tfile;\nobjectName = TLaser;\nstructure {\n\tvalue int version;\n\tvalue int count \"objects\";\n" +
		"\t\"laser\" {\n\t\tvalue string name;\n\t\tvalue float speed;\n\t\t\"pair\" { value int a; value int b; } repeat 2;\n\t} repeat count;\n}\n";
	const string DATA = "// TLaser\n1;2;\nL1;0.5;1;2;3;4;\nL2;1.5;5;6;7;8;\n";
	const string BROKEN = "// TLaser\n1;2;\nL1;0.5;1;2;3;4;\nL2;fast;5;6;7;8;\n";

	static string s_dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "x3e-tdebug-" + Guid.NewGuid().ToString("N"))).FullName;
	static Settings s_settings;

	static string Write(string name, string text, X2FD.FileType type = X2FD.FileType.plain)
	{
		string file = Path.Combine(s_dir, name);
		using (X2FD.File f = X2FD.File.OpenConvert(file, X2FD.CreateDisposition.Override, type))
		{
			byte[] data = Encoding.ASCII.GetBytes(text);
			f.Write(data, 0, data.Length);
		}
		return file;
	}

	// the template folder chosen on the plugin's settings page, then a document opened in the plugin
	// (no plugin types in signatures: xunit reads them before the static constructor resolves the plugin)
	static Control Open(string file)
	{
		if (s_settings == null)
		{
			s_settings = NewSettings();
			string templates = Directory.CreateDirectory(Path.Combine(s_dir, "templates")).FullName;
			File.WriteAllText(Path.Combine(templates, "a-ships.tpl"), "objectName = TShips;\nstructure {\n\tvalue int version;\n}\n");
			File.WriteAllText(Path.Combine(templates, "lasers.tpl"), TEMPLATE);
			FakeHost manager = new FakeHost(typeof(IX3SettingsManager));
			manager.values["settings"] = s_settings;
			IX3SettingsPage page = new SettingsPage();
			page.OnCreated((IX3SettingsManager)manager.GetTransparentProxy());
			page.OnDisplayed();
			Find<TextBox>((Control)page).Text = templates;
			page.OnClosing();
		}
		FakeHost editor = new FakeHost(typeof(IX3Editor));
		editor.values["settings"] = s_settings;
		MainWindow window = new MainWindow();
		IX3EditorDocumentPlugin plugin = window;
		plugin.OnInstanceCreated((IX3Editor)editor.GetTransparentProxy(), CreateReason.openFile);
		plugin.OpenFile(file);
		Assert.Equal(Path.GetFileName(file), editor.values["tabName"]);
		return window;
	}

	static IEnumerable<string> Texts(TreeNodeCollection nodes)
	{
		return nodes.Cast<TreeNode>().SelectMany(n => new[] { n.Text }.Concat(Texts(n.Nodes)));
	}

	[Fact]
	public void TemplateReadsTypedValuesRepeatedByCountAndByAValueReadBefore()
	{
		Template tpl = TemplateParser.Load(Write("t.tpl", TEMPLATE));
		Assert.Equal(Tokenizer.ParseFlags.defaultTFile, tpl.parseFlags);
		Assert.Equal("TLaser", tpl.objectName);

		FileLoader.Result r = FileLoader.Load(Write("TLaser.txt", DATA), tpl);
		Assert.Null(r.exception);
		Assert.Equal(4, r.obj.Count);
		TObject laser = (TObject)r.obj[3];
		Assert.Equal("laser", laser.description);
		Assert.Equal<object>("L2", laser.values["name"].value);
		Assert.Equal<object>(1.5, laser.values["speed"].value);
		Assert.Equal<object>(7, ((TObject)laser[3]).values["a"].value);
		Assert.Equal(4, laser.Count);
	}

	[Fact]
	public void TemplateOrFileErrorsNameTheirLine()
	{
		Template tpl = TemplateParser.Load(Write("t.tpl", TEMPLATE));
		FileLoader.Result r = FileLoader.Load(Write("TLaser.txt", BROKEN), tpl);
		Assert.Contains("Line 4", r.exception.Message);
		Assert.Contains("'fast'", r.exception.Message);
		Assert.Equal(3, r.obj.Count);

		Assert.StartsWith("Line 3", Assert.Throws<TextLoader.TextLoaderException>(() => TemplateParser.Load(Write("bad.tpl", "structure {\n\tvalue int x\n}\n"))).Message);
		r = FileLoader.Load(Write("TLaser.txt", DATA), TemplateParser.Load(Write("t.tpl", "parseFlags = tfile;\nstructure {\n\t{ value int a; } repeat n;\n}\n")));
		Assert.Contains("does not define property 'n'", r.exception.Message);
	}

	[Fact]
	public void DocumentShowsTheTreeOfAFileWithTheTemplateNamedForIt()
	{
		Control window = Open(Write("TLaser.pck", DATA, X2FD.FileType.pck));
		string[] texts = Texts(Find<TreeView>(window).Nodes).ToArray();
		Assert.Equal(new[] { "TLaser.pck [0]", "version = 1 (Int32)", "count 'objects' = 2 (Int32)", "laser [2]", "name = L1 (String)", "speed = 0.5 (Double)", "pair [2]", "a = 1 (Int32)" }, texts.Take(8));
		Assert.Equal(21, texts.Length);
		Assert.False(Find<TextBox>(window).Visible);
	}

	[Fact]
	public void DocumentShowsTheLoadErrorAndTheLastValueRead()
	{
		Control window = Open(Write("TLaser.txt", BROKEN));
		Assert.Contains("Line 4", Find<TextBox>(window).Text);
		Assert.Equal("b = 4 (Int32)", Find<TreeView>(window).SelectedNode.Text);
		Assert.Throws<ApplicationException>(() => ((IX3EditorDocumentPlugin)window).SaveFile(Path.Combine(s_dir, "x.txt"), -1));
	}

	[Fact]
	public void SavedFileLoadsAgainTheSame()
	{
		string file = Write("TLaser.pck", DATA, X2FD.FileType.pck);
		Control window = Open(file);
		IX3EditorDocumentPlugin plugin = (IX3EditorDocumentPlugin)window;
		string[] texts = Texts(Find<TreeView>(window).Nodes).Skip(1).ToArray();
		plugin.SaveFile(file, -1);
		Assert.Equal(X2FD.FileType.pck, X2FD.File.GetCompression(file));
		string copy = Path.Combine(s_dir, "TLaser-copy.txt");
		plugin.SaveFile(copy, 2);
		Assert.Equal(X2FD.FileType.plain, X2FD.File.GetCompression(copy));
		Assert.StartsWith("// Created with TDebugger", File.ReadAllText(copy));
		foreach (string saved in new[] { file, copy })
			Assert.Equal(texts, Texts(Find<TreeView>(Open(saved)).Nodes).Skip(1));
	}

	[Fact]
	public void DescriptorRegistersNameIconSettingsPageAndDocument()
	{
		RegisteredPlugin plugin = new RegisteredPlugin(true);
		plugin.Create(typeof(TDebuggerDescriptor));
		Assert.Equal("TDebugger", plugin.pluginName);
		Assert.NotNull(plugin.pluginIcon);
		Assert.Equal(PluginFeatures.openSave | PluginFeatures.menuInvoke, plugin.features);
		Assert.Contains(Program.settingsPages, p => p.path == "plugins/TDebugger");
		Assert.IsType<MainWindow>(plugin.CreatePlugin());
	}
}
