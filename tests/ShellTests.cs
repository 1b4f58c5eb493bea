/*
 * Tests the shell: plugin registration through descriptors, loading a compiled .plugin file, and
 * MainWindow choosing a plugin by extension and file name hint. It also covers handing a refused
 * file to the next plugin, and the dirty-tab prompts with the auto-saved session. Two descriptors
 * register ShellTestDocument, a minimal document plugin that throws on marker file contents. The
 * static constructor points the XDG folders at a temp folder, opens the settings, sets a command
 * line with no files and registers both descriptors once. Message boxes are answered by Answer's
 * timer, which runs inside their modal loop.
 */
using System;
using System.CodeDom.Compiler;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using GALRALIX.X3E;
using Xunit;

// Mono's WinForms is not safe to drive from several test threads at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class ShellTestDescriptor : IX3EditorPluginDescriptor
{
	public void Register(IX3PluginRegistration registration)
	{
		registration.pluginID = "ShellTestText";
		registration.features = PluginFeatures.Load | PluginFeatures.Save;
		registration.supportedFiles.Add(new SupportedFileType("Test files", ".tst"));
		// A digit-only name such as 440001.tst matches this hint.
		registration.supportedFiles.fileNameHints.Add(@"\d+");
	}

	public IX3EditorPlugin CreatePlugin() { return new ShellTestDocument(); }
}

public class ShellTestJobsDescriptor : IX3EditorPluginDescriptor
{
	public void Register(IX3PluginRegistration registration)
	{
		registration.pluginID = "ShellTestJobs";
		// The registry reports these features as open and menuInvoke, as the first ShellTests test
		// asserts.
		registration.features = PluginFeatures.Create | PluginFeatures.Load;
		registration.supportedFiles.Add(new SupportedFileType("Job files", ".txt", ".tst"));
		registration.supportedFiles.fileNameHints.Add("Jobs");
		registration.RegisterSettingsPage("plugins/ShellTestJobs", "Shell test jobs");
		registration.RegisterAboutDialog(typeof(ShellTestDocument));
	}

	public IX3EditorPlugin CreatePlugin() { return new ShellTestDocument(); }
}

public class ShellTestNoIdDescriptor : IX3EditorPluginDescriptor
{
	/// <summary>
	/// Registers no ID, so RegisteredPlugin.Create rejects it.
	/// </summary>
	public void Register(IX3PluginRegistration registration) { registration.pluginName = "No ID"; }
	public IX3EditorPlugin CreatePlugin() { return null; }
}

public class ShellTestDocument : UserControl, IX3EditorDocumentPlugin
{
	public IX3Editor editor;
	public string opened;

	public void OnInstanceCreated(IX3Editor editor, CreateReason reason) { this.editor = editor; }
	public void OnVisibilityChanged(bool visible) { }
	public void OnClosing() { }
	/// <summary>
	/// "x" called with one argument returns "x1".
	/// </summary>
	public object OnCommand(string senderID, string command, object[] args) { return command + args.Length; }

	public void OpenFile(string fileName)
	{
		string text = File.ReadAllText(fileName);
		// A file meant for another plugin is refused as not supported, so the shell tries the next
		// plugin; the "version" marker raises a version error, which stops the search.
		if (text == "not for " + editor.plugin.pluginID)
			throw new DocumentNotSupportedException("not mine");
		if (text == "version")
			throw new DocumentVersionNotSupportedException("version 99 is not supported");
		opened = fileName;
		editor.tabName = Path.GetFileName(fileName);
	}

	/// <summary>
	/// Writes nothing; it only clears the dirty flag.
	/// </summary>
	public void SaveFile(string fileName, int filterIndex) { editor.dirty = false; }
}

[Collection("Program")]
public class ShellTests
{
	static readonly string s_dir = Path.Combine(Path.GetTempPath(), "x3e-shell-" + Guid.NewGuid().ToString("N"));

	static ShellTests()
	{
		// Must be set before Open so the settings are read and written under the temp folder, not
		// the user's.
		Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(s_dir, "config"));
		Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(s_dir, "data"));
		Program.settings.Open();
		// "x" is only the program name, so no files are opened at startup.
		Program.commandLine = Program.CreateCmdLineParser().Parse("x");
		foreach (Type type in new[] { typeof(ShellTestDescriptor), typeof(ShellTestJobsDescriptor) })
		{
			RegisteredPlugin plugin = new RegisteredPlugin(true);
			plugin.Create(type);
			Program.registeredPlugins.Add(plugin);
		}
	}

	static string WriteFile(string name)
	{
		string file = Path.Combine(s_dir, name);
		// A file's content is its own name, so none of the markers that OpenFile checks for can
		// match.
		File.WriteAllText(file, name);
		return file;
	}

	static ShellTestDocument Document(PrivatePluginInstance instance)
	{
		return (ShellTestDocument)instance.control;
	}

	// Answers the next message boxes with the given results; returns how many were asked so far.
	static Func<int> Answer(params DialogResult[] results)
	{
		int asked = 0;
		Timer timer = new Timer { Interval = 100 };
		timer.Tick += delegate {
			foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToArray())
			{
				// Math.Min keeps repeating the last result if more boxes come up than results were
				// given.
				form.DialogResult = results[Math.Min(asked++, results.Length - 1)];
			}
			if (asked >= results.Length)
				timer.Stop();
		};
		timer.Start();
		return () => asked;
	}

	[Fact]
	public void PluginRegistersThroughItsDescriptorOrIsRejected()
	{
		// Lookup ignores case; an unknown ID gives null rather than an exception.
		RegisteredPlugin jobs = Program.registeredPlugins["shelltestjobs"];
		// With no pluginName registered, the name is the ID.
		Assert.Equal("ShellTestJobs", jobs.pluginName);
		Assert.Equal(PluginFeatures.open | PluginFeatures.menuInvoke, jobs.features);
		Assert.Equal(typeof(ShellTestDocument), jobs.aboutDialog);
		Assert.Equal(typeof(ShellTests).Assembly.GetName().Version, jobs.pluginVersion);
		Assert.Contains(Program.settingsPages, p => p.path == "plugins/ShellTestJobs");
		Assert.IsType<ShellTestDocument>(jobs.CreatePlugin());
		Assert.Null(Program.registeredPlugins["missing"]);

		Assert.Contains("did not register its ID", Assert.Throws<ApplicationException>(() => new RegisteredPlugin(true).Create(typeof(ShellTestNoIdDescriptor))).Message);
		// The static constructor already registered ShellTestJobs, so a second registration fails.
		Assert.Contains("already registered", Assert.Throws<ApplicationException>(() => new RegisteredPlugin(true).Create(typeof(ShellTestJobsDescriptor))).Message);
	}

	[Fact]
	public void PluginAssemblyIsLoadedAndItsFailuresReported()
	{
		string source = @"
			public class GoodDescriptor : GALRALIX.X3E.IX3EditorPluginDescriptor {
				public void Register(GALRALIX.X3E.IX3PluginRegistration r) { r.pluginID = ""ShellCompiled""; }
				public GALRALIX.X3E.IX3EditorPlugin CreatePlugin() { return null; }
			}
			public class BadDescriptor : GALRALIX.X3E.IX3EditorPluginDescriptor {
				public void Register(GALRALIX.X3E.IX3PluginRegistration r) { throw new System.Exception(""Boom""); }
				public GALRALIX.X3E.IX3EditorPlugin CreatePlugin() { return null; }
			}";
		string file = Path.Combine(s_dir, "Plugins", "Compiled.plugin");
		Directory.CreateDirectory(Path.GetDirectoryName(file));
		// Compiled against the main program so the descriptors can implement its interfaces.
		CompilerParameters options = new CompilerParameters(new[] { typeof(Program).Assembly.Location, "System.dll" }, file);
		CompilerResults results = CodeDomProvider.CreateProvider("CSharp").CompileAssemblyFromSource(options, source);
		Assert.False(results.Errors.HasErrors, string.Join("\n", results.Errors.Cast<CompilerError>()));

		// The loader is private and static, so it is called by reflection.
		typeof(Program).GetMethod("CreatePluginFromFile", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { file });

		Assert.NotNull(Program.registeredPlugins["ShellCompiled"]);
		// The failing descriptor doesn't stop the good one; its type name and message are
		// collected in pluginCreateErrors.
		Assert.Contains(Program.pluginCreateErrors, e => e.Contains("BadDescriptor") && e.Contains("Boom"));
		// Cleared so a later MainWindow does not show this error.
		Program.pluginCreateErrors.Clear();
	}

	[Fact]
	public void MainWindowOpensFilesWithThePluginOfTheirExtensionAndHint()
	{
		// relative names: the command line takes a leading '/' for a switch
		Uri cwd = new Uri(Environment.CurrentDirectory + "/");
		// MakeRelativeUri escapes characters such as spaces; unescaping gives a plain relative
		// path.
		string jobs = Uri.UnescapeDataString(cwd.MakeRelativeUri(new Uri(WriteFile("Jobs.tst"))).ToString());
		string other = Uri.UnescapeDataString(cwd.MakeRelativeUri(new Uri(WriteFile("other.tst"))).ToString());
		// No active session, so only the two command-line files open.
		Program.settings.sessions.activeSession = null;
		Program.commandLine = Program.CreateCmdLineParser().Parse(String.Format("x \"{0}\" \"{1}\"", jobs, other));
		// The window shows the collected plugin errors in one message box and clears them, as the
		// next asserts show.
		Program.pluginCreateErrors.Add("Error loading plugin file 'Broken.plugin'");
		Func<int> asked = Answer(DialogResult.OK);
		using (MainWindow window = new MainWindow())
		{
			window.Show();
			Application.DoEvents();
			Assert.Equal(1, asked());
			Assert.Empty(Program.pluginCreateErrors);
			TabControl tabs = window.Controls.OfType<TabControl>().Single();
			PrivatePluginInstance[] instances = tabs.TabPages.Cast<TabPage>().Select(p => (PrivatePluginInstance)p.Tag).ToArray();

			// Jobs.tst goes to ShellTestJobs through its "Jobs" hint; other.tst, with no hint
			// match, goes to ShellTestText. The last opened tab is selected.
			Assert.Equal(new[] { "ShellTestJobs", "ShellTestText" }, instances.Select(i => i.pluginID));
			Assert.Equal(new[] { jobs, other }, instances.Select(i => Document(i).opened));
			Assert.Equal("other.tst", tabs.SelectedTab.Text);
			// Naming a plugin opens the file in it even when another plugin's hint matches.
			Assert.Equal("ShellTestText", window.OpenFile(jobs, "ShellTestText").pluginID);
			Assert.Equal("x1", instances[0].plugin.DoCommand("x", jobs));
			Assert.Empty(MainWindow.FindPlugins("notes.xyz"));
			Assert.Equal("ShellTestJobs", MainWindow.FindPlugins("Jobs16.tst")[0].pluginID);	// the hint matching more of the name wins
			Assert.Equal("ShellTestText", MainWindow.FindPlugins("440001.tst")[0].pluginID);
		}
		Program.commandLine = Program.CreateCmdLineParser().Parse("x");
	}

	[Fact]
	public void FileRefusedAsNotSupportedOpensInTheNextPlugin()
	{
		// Both names match the "Jobs" hint, so ShellTestJobs is tried first for each.
		string refused = Path.Combine(s_dir, "Jobs1.tst"), version = Path.Combine(s_dir, "Jobs2.tst");
		File.WriteAllText(refused, "not for ShellTestJobs");
		File.WriteAllText(version, "version");
		Program.settings.sessions.activeSession = null;
		using (MainWindow window = new MainWindow())
		{
			window.Show();
			Application.DoEvents();
			Func<int> asked = Answer(DialogResult.OK);
			// The refused file silently moves on to the text plugin: no box is shown.
			Assert.Equal("ShellTestText", window.OpenFile(refused, null).pluginID);
			Assert.Equal(0, asked());
			Assert.Null(window.OpenFile(version, null));	// a version error is shown, not handed on
			Assert.Equal(1, asked());
			// Only the refused file got a tab.
			Assert.Single(window.Controls.OfType<TabControl>().Single().TabPages);
		}
	}

	[Fact]
	public void DirtyTabAsksBeforeClosingAndTheSessionComesBack()
	{
		string file = WriteFile("dirty.tst");
		// The window's session is the auto-saved one, emptied so it starts without tabs.
		Program.settings.sessions.activeSession = Program.settings.sessions.autoSavedSession;
		Program.settings.sessions.autoSavedSession.Clear();
		MainWindow window = new MainWindow();
		window.Show();
		Application.DoEvents();
		TabControl tabs = window.Controls.OfType<TabControl>().Single();
		PrivatePluginInstance instance = window.OpenFile(file, null);
		Document(instance).editor.dirty = true;
		window.Refresh();
		// A dirty document's tab shows a trailing '*'.
		Assert.Equal("dirty.tst*", instance.tab.Text);

		// the tab's close button, clicked: asked, cancelled, the tab stays
		System.Drawing.Rectangle rect = tabs.GetTabRect(tabs.TabPages.IndexOf(instance.tab));
		// A point 10 pixels inside the tab's right edge, vertically centred.
		MouseEventArgs click = new MouseEventArgs(MouseButtons.Left, 1, rect.Right - 10, rect.Height / 2, 0);
		Assert.Same(instance.tab, ((GALRALIX.X3E.UI.EventTabControl)tabs).HitTest(click.Location));
		Func<int> asked = Answer(DialogResult.Cancel, DialogResult.No);
		foreach (string name in new[] { "OnMouseMove", "OnMouseDown", "OnMouseUp" })
			typeof(Control).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(tabs, new object[] { click });
		Assert.Equal(1, asked());
		Assert.Contains(instance.tab, tabs.TabPages.Cast<TabPage>());

		// exit: asked again, not saved; the tab is kept in the session and opened by the next window
		window.Close();
		// Closing asks again, and the No answer closes without saving.
		Assert.Equal(2, asked());
		Assert.True(window.IsDisposed);
		// The unsaved file stays in the auto-saved session, and the next window reopens it.
		Assert.Equal(file, Program.settings.sessions.autoSavedSession.Single().fileName);
		using (MainWindow next = new MainWindow())
		{
			next.Show();
			Application.DoEvents();
			TabPage page = next.Controls.OfType<TabControl>().Single().TabPages.Cast<TabPage>().Single();
			Assert.Equal(file, Document((PrivatePluginInstance)page.Tag).opened);
		}
	}
}
