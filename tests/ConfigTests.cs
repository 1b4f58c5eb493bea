using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using GALRALIX.IO;
using GALRALIX.X3E;
using GALRALIX.X3E.Config;
using GALRALIX.X3E.Config.Pages;
using GALRALIX.X3E.Forms;
using GALRALIX.X3E.StaticPlugins;
using Xunit;
using static PluginTestSupport;

public class TestAssociationsDescriptor : IX3EditorPluginDescriptor
{
	public void Register(IX3PluginRegistration registration)
	{
		registration.pluginID = "ConfigTestPlugin";
		registration.associatedFiles.Add(new FileAssociation(".x3etest", "X3E test file"));
	}

	public IX3EditorPlugin CreatePlugin()
	{
		// Only the registration matters to these tests.
		return null;
	}
}

// these tests change the program's static state: run them apart from the test classes running in parallel
[CollectionDefinition("Program", DisableParallelization = true)]
public class ProgramCollection
{
}

[Collection("Program")]
public class ConfigTests
{
	static readonly string s_dir = Path.Combine(Path.GetTempPath(), "x3e-config-" + Guid.NewGuid().ToString("N"));
	static MainWindow s_window;

	// the program as Program.Main joins it: settings from a temp folder, the static plugins, a main window
	static MainWindow Start()
	{
		// All tests share one started program, so it is built only on the first call.
		if (s_window != null)
			return s_window;
		// Settings and data go to the temp folder, so the user's own settings are never read or
		// changed.
		Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(s_dir, "config"));
		Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(s_dir, "data"));
		Program.settings = new InternalSettings();
		Program.settings.Open();
		Program.commandLine = new ReceivedCommandLineArguments();
		Program.fileSystem = GALRALIX.X2Core.HFS.HfsBuilder.CreateEmptyVfs();
		Program.components.Add(new X3EComponent());
		foreach (Type type in new[] { typeof(ConfigurationDescriptor), typeof(TextViewerDescriptor), typeof(AboutPageDescriptor), typeof(TestAssociationsDescriptor) })
		{
			// A descriptor another test already registered is skipped, so no plugin is listed
			// twice.
			if (Program.registeredPlugins.Find(p => p.GetUnderlyingType() == type) != null)
				continue;
			RegisteredPlugin plugin = new RegisteredPlugin(false);
			plugin.Create(type);
			Program.registeredPlugins.Add(plugin);
			Program.components.Add(plugin);
		}
		s_window = new MainWindow();
		s_window.Show();
		return s_window;
	}

	[Fact]
	public void AssociationsEqualByPluginAndExtensionIgnoringCase()
	{
		// Plugin ID and extension compare without case, and equal values must hash alike or the
		// stored set would not find them.
		var stored = new PluginFileClassInfo("CatManager", ".CAT");
		Assert.Equal(stored, new PluginFileClassInfo("catmanager", ".cat"));
		Assert.Equal(stored.GetHashCode(), new PluginFileClassInfo("catmanager", ".cat").GetHashCode());
		Assert.NotEqual(stored, new PluginFileClassInfo("TextViewer", ".cat"));
	}

	[Fact]
	public void FileAssociationsPageAssociatesAndStores()
	{
		Start();
		var page = new FileAssociations();
		var list = Find<CheckedListBox>(page);
		page.OnDisplayed();
		int index = list.Items.Cast<PluginFileAssociationInfo>().ToList().FindIndex(i => i.extension == ".x3etest");
		list.SetItemChecked(index, true);
		// Closing the page is what applies and stores the checked associations.
		page.OnClosing();
		var info = (PluginFileAssociationInfo)list.Items[index];
		try
		{
			Assert.True(RegFileAssociations.IsAssociated(info));
			Assert.Contains(new PluginFileClassInfo("configtestplugin", ".X3ETEST"), Program.settings.LoadAssociatedExtensions());
		}
		finally
		{
			// Unchecking in finally removes the association even after a failed assertion, so it
			// does not outlive the test.
			list.SetItemChecked(index, false);
			page.OnClosing();
		}
		Assert.False(RegFileAssociations.IsAssociated(info));
		Assert.Empty(Program.settings.LoadAssociatedExtensions());
	}

	[Fact]
	public void TextViewerSplitsCompositeCommandsAndSaves()
	{
		PrivatePluginInstance viewer = Start().CreateInstance("TextViewer", CreateReason.remoteCreate);
		// The composite command takes one argument per part, in order: caption, text, read-only
		// flag.
		viewer.DoCommand("name;text;readonly", @"t\0001-L044.xml", "line 1", true);
		var box = Find<TextBox>((Control)viewer.control);
		Assert.Equal("line 1", box.Text);
		Assert.True(box.ReadOnly);
		Assert.Equal(@"t\0001-L044.xml", viewer.caption);
		Assert.False(viewer.dirty);

		string file = Path.Combine(s_dir, "saved.txt");
		((IX3EditorDocumentPlugin)viewer.control).SaveFile(file, 0);
		Assert.Equal("line 1", File.ReadAllText(file));
		// A composite that holds an unknown command returns null.
		Assert.Null(viewer.DoCommand("name;bogus", "x", "y"));
	}

	[Fact]
	public void ChangedProfileReloadsGameDataForOpenPlugins()
	{
		MainWindow window = Start();
		string game = Path.Combine(s_dir, "game");
		Directory.CreateDirectory(Path.Combine(game, "types"));
		File.WriteAllText(Path.Combine(game, "types", "TShips.txt"), "// ships\n");

		PrivatePluginInstance viewer = window.CreateInstance("TextViewer", CreateReason.menuInvoke);
		int heard = 0;
		// The profile change must raise GameDataChanged exactly once.
		viewer.GameDataChanged += () => ++heard;
		PrivatePluginInstance config = window.CreateInstance("Settings", CreateReason.menuInvoke);
		GameProfile profile = Program.settings.gameProfiles.loadedProfile;
		profile.path = game;
		profile.langCode = 49;
		((IPluginInstance)config).Close();

		// Closing the settings plugin applies the edited profile: one reload, the new language and
		// the files under the new path.
		Assert.Equal(1, heard);
		Assert.Equal(49, Program.stringResources.langID);
		Assert.NotNull(Program.fileSystem.FindFirst(@"types\TShips.txt"));
	}

	[Fact]
	public void CustomToolsPageRoundTripsThroughSettings()
	{
		Start();
		Program.settings.customTools.Add(new Tool { name = "Notes", command = "/bin/echo", parameters = "-n hi", workingDirectory = s_dir, iconSource = ToolIconSource.external, externalIconPath = "/bin/echo", iconIndex = 2, showInToolbar = true });
		var page = new CustomToolsSetings();
		page.OnDisplayed();
		page.OnClosing();
		// The settings are closed and reopened so the tool is read back from storage, not from
		// memory.
		Program.settings.Close();
		Program.settings = new InternalSettings();
		Program.settings.Open();

		Tool tool = Program.settings.customTools.Single();
		Assert.Equal(new object[] { "Notes", "/bin/echo", "-n hi", s_dir, ToolIconSource.external, "/bin/echo", 2, true },
			new object[] { tool.name, tool.command, tool.parameters, tool.workingDirectory, tool.iconSource, tool.externalIconPath, tool.iconIndex, tool.showInToolbar });
	}

	[Fact]
	public void OverwriteDialogAnswersWithTheButtonPressed()
	{
		var dialog = new OverwriteFileDialog();
		// ShowDialog blocks, so a timer on the same UI thread presses the button from inside the
		// dialog's loop; it stops itself so it fires only once.
		var timer = new Timer { Interval = 100 };
		timer.Tick += delegate
		{
			timer.Stop();
			Find<FlowLayoutPanel>(dialog).Controls.Cast<Button>().Single(b => b.Text == "Yes to all").PerformClick();
		};
		timer.Start();
		Assert.Equal(OverwriteFileDialog.Result.yesAll, dialog.ShowDialog(null, "ship.bob"));
	}

	[Fact]
	public void AboutListsEveryComponent()
	{
		PrivatePluginInstance about = Start().CreateInstance("about", CreateReason.menuInvoke);
		var list = Find<ListView>((Control)about.control);
		// The list follows the order of Program.components.
		Assert.Equal(Program.components.Select(c => c.pluginName), list.Items.Cast<ListViewItem>().Select(i => i.Text));
		list.Items.Cast<ListViewItem>().Single(i => i.Text == "Text Viewer").Selected = true;
		Assert.Equal("Can display file content as text.", Find<RichTextBox>((Control)about.control).Text);
	}
}
