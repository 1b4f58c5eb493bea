/*
 * Starts the editor and holds its shared state in static fields. Main parses the command line and
 * may hand it to an instance that is already running. It then opens settings, builds the virtual
 * file system and string tables behind a splash screen, loads built-in and external plugins, and
 * checks stored plugin records and shell file associations against what was loaded. Once the main
 * window closes, it stops the updater, saves component versions and closes settings, and it
 * relaunches itself with a wait switch when the updater needs a restart. The public LoadGameData
 * overload rebuilds the game data later and raises GameDataLoaded.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime;
using System.Runtime.InteropServices;
using System.Security;
using System.Windows.Forms;
using System.Threading;
using GALRALIX.X2Core;
using GALRALIX.X2Core.HFS;
using GALRALIX.X3E.Config;
using GALRALIX.X3E.Config.Pages;
using GALRALIX.X3E.Forms;
using GALRALIX.X3E.InternetUpdate;
using GALRALIX.X3E.StaticPlugins;
using GALRALIX.X3E.TObjects;
using GALRALIX.X3E.Runtime;
using GALRALIX.IO;
using GALRALIX.Win32;
using GALRALIX.Collections;

namespace GALRALIX.X3E {
	#pragma warning disable 618
	
	static class Program {
		/// <summary>
		/// Descriptor types created as non-external plugins before any plugin files are read; each
		/// goes through CreatePlugin, so one that fails only adds a message to pluginCreateErrors.
		/// </summary>
		static readonly Type[] STATIC_PLUGINS = new Type[] {
			typeof(ConfigurationDescriptor),
			typeof(TextViewerDescriptor),
			typeof(AboutPageDescriptor),
			typeof(UpdateWindowPluginDescriptor)
		};

		/// <summary>
		/// Replaced on every LoadGameData call, with an empty VFS instead if building from the data
		/// path throws.
		/// </summary>
		public static MergedHfs fileSystem;
		/// <summary>
		/// Read after Application.Run returns to skip waiting on the updater, the settings error
		/// dialog and the restart; it is set outside this file.
		/// </summary>
		public static bool osShuttingDown;
		public static RegisteredPluginList registeredPlugins = new RegisteredPluginList();
		public static SettingsPageList settingsPages = new SettingsPageList();
		public static InternalSettings settings = new InternalSettings();
		public static GALRALIX.X2Core.StringResources.Resources stringResources = new GALRALIX.X2Core.StringResources.Resources();
		public static TFileRepository typeFiles = new TFileRepository();
		public static UpdateManager updateManager = new UpdateManager();

		/// <summary>
		/// Plugin load failures are collected here instead of thrown, so startup continues without
		/// the failing plugin.
		/// </summary>
		public static List<string> pluginCreateErrors = new List<string>();

		public class ComponentList : List<ComponentInfo> {

			/// <summary>
			/// Returns the first entry whose pluginID equals the argument using string ==, or null
			/// when none does.
			/// </summary>
			public ComponentInfo Find(string pluginID) {
				return base.Find(delegate(ComponentInfo ci) { return ci.pluginID == pluginID; });
			}

		}

		/// <summary>
		/// Filled by LoadPlugins: the X3EComponent entry first, then every registered plugin,
		/// static ones before external ones.
		/// </summary>
		public static ComponentList components = new ComponentList();

		public static Log log = new Log();

		/// <summary>
		/// Raised only by the public LoadGameData overload, not by the loading done during startup.
		/// </summary>
		public static event Action GameDataLoaded;

		class MyContext : ApplicationContext {
			[DllImport("user32.dll", SetLastError = true)]
			[SuppressUnmanagedCodeSecurity]
			private static extern bool ShowWindow(IntPtr hWnd, ShowCommand nCmdShow);
			[DllImport("user32.dll", SetLastError = true)]
			[SuppressUnmanagedCodeSecurity]
			private static extern bool SetForegroundWindow(IntPtr hWnd);

			enum ShowCommand : int {
				SW_SHOWNORMAL = 1
			}

			public MyContext() {
				Form mainform = new MainWindow();
				mainform.Closed += FormClosed;

				mainform.Show();
				bool wtf = SetForegroundWindow(mainform.Handle);
				MessageBox.Show(Convert.ToString(wtf));
			}

			private void FormClosed(object sender, EventArgs e) {
				ExitThread();
			}
		}

		public static ReceivedCommandLineArguments commandLine;
		public static object clipboardObject;

		[STAThread]
		static void Main() {
			// Registered before anything else so that a failure in any later startup step is shown
			// in a dialog.
			AppDomain.CurrentDomain.UnhandledException += ExceptionHandler;

			// False after showing help or a parse error, which ends the process before settings
			// are opened.
			if (!ParseCommandLine()) {
				return;
			}
			// Tried only when arguments were given; on success this process ends because the
			// running instance took the command line.
			if (TryDispatchViaAlreadyRunningInstance()) {
				return;
			}

			// --wait:N sleeps N seconds; the restart at the end of Main passes --wait:2, giving
			// this process two seconds to exit before the new one goes on.
			ReceivedCommandLineSwitch waitSwitch = commandLine.switches["wait"];
			if (waitSwitch != null)
				System.Threading.Thread.Sleep(waitSwitch.GetAsInt() * 1000);

			updateManager.DeletePendingFiles();

			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);

			// A settings failure ends startup, because everything after this point reads settings.
			try {
				settings.Open();
			}
			catch (Exception ex) {
				MessageBox.Show("Error loading settings:\n\n" + ex.Message);
				return;
			}

			// Uninstall needs only settings, so it runs before the splash screen, game data and
			// plugins.
			if (commandLine.switches["uninstall"] != null) {
				Uninstall();
				return;
			}

			updateManager.ReadSettings();
			ToolStripManager.RenderMode = settings.managerRenderMode;

			SplashScreen splash = new SplashScreen();
			splash.Start();

			// An unknown profile name is ignored and the loaded profile is left unchanged.
			ReceivedCommandLineSwitch profileSwitch = commandLine.switches["profile"];
			if (profileSwitch != null) {
				GameProfile profile = settings.gameProfiles.Find(profileSwitch.value);
				if (profile != null) {
					settings.gameProfiles.loadedProfile = profile;
				}
			}

			// The profile must be chosen first, since LoadGameStrings reads its language code.
			LoadGameData(splash);

			splash.progressText = "Loading plugins...";
			// Static pages go in before LoadPlugins, so the duplicate-path checks in
			// RegisterSettingsPage already see their paths.
			RegisterStaticSettingPages();
			LoadPlugins();
			// Needs the full plugin set: stored IDs are compared against components and stored
			// associations against registeredPlugins.
			UninstallRecentlyRemovedPlugins();

			splash.progressText = "Completed.";
			System.Threading.Thread.Sleep(200);
			splash.Stop();

			// mainWindow is non-null only while the message loop runs.
			mainWindow = new MainWindow();
			updateManager.CheckForNewVersionsIfNeeded();
			Application.Run(mainWindow);
			mainWindow = null;

			// During an OS shutdown the update is aborted without waiting for it to finish.
			if (osShuttingDown) {
				updateManager.AbortUpdate();
			}
			else {
				updateManager.AbortUpdateAndWait();
			}

			// Writes each non-internal component's version before settings are closed.
			SaveComponentInfo();

			try {
				settings.Close();
			}
			catch (Exception ex) {
				if (!osShuttingDown) {
					MessageBox.Show(null, "Error closing settings:\n\n" + ex.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}

			// Under Mono the runtime's own executable is started, with the quoted assembly path as
			// its first argument.
			if (updateManager.restartRequired && !osShuttingDown) {
				ProcessStartInfo info = new ProcessStartInfo(Application.ExecutablePath, "--wait:2");
				if (Type.GetType("Mono.Runtime") != null) info = new ProcessStartInfo(Process.GetCurrentProcess().MainModule.FileName, "\"" + Application.ExecutablePath + "\" --wait:2");
				Process.Start(info);
			}
		}

		/// <summary>
		/// Shows the message and stack trace; showing them does not stop the runtime from
		/// terminating afterwards.
		/// </summary>
		private static void ExceptionHandler(object sender, UnhandledExceptionEventArgs e) {
			Exception ex = (Exception)e.ExceptionObject;
			MessageBox.Show(String.Format("Uncaught exception:\n\n{0}\n\nCall stack:\n\n{1}", ex.Message, ex.StackTrace), Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
		}

		/// <summary>
		/// The resulting order is interface, sessions, profiles, plugins, associations, tools; the
		/// plugins entry has a page name but no control type.
		/// </summary>
		private static void RegisterStaticSettingPages() {
			settingsPages.AddRange(new RegisteredSettingsPage[] {
				new RegisteredSettingsPage("interface", typeof(InterfaceSettings), null),
				new RegisteredSettingsPage("sessions", typeof(SessionConfig), null),
				new RegisteredSettingsPage("profiles", typeof(GameProfilesSettings), null)
			});
			RegisterSettingsPage("plugins", "Plugins");
			settingsPages.AddRange(new RegisteredSettingsPage[] {
				new RegisteredSettingsPage("associations", typeof(FileAssociations), null),
				new RegisteredSettingsPage("tools", typeof(CustomToolsSetings), null)
			});
		}

		/// <summary>
		/// Creates the keys as needed and overwrites each version value; records for plugins that
		/// are gone are removed by UninstallRecentlyRemovedPlugins on a later start.
		/// </summary>
		private static void SaveComponentInfo() {
			SettingsKey key = settings.currentAppInstanceRoot.CreateSubKey("Components");
			foreach (ComponentInfo info in components.Where(i => !i.isInternal)) {
				SettingsKey subKey = key.CreateSubKey(info.pluginID);

				subKey.SetValue("version", info.pluginVersion);

				subKey.Close();
			}
			key.Close();
		}

		/// <summary>
		/// Returns the union of subkey names under the user's Plugins key and the instance's
		/// Components key, merged without regard to case. A missing key adds nothing. The value is
		/// overwritten, so for "Foo" under Plugins and "foo" under Components the single result is
		/// "foo".
		/// </summary>
		private static List<string> GetStoredPluginIDs() {
			SettingsKey key;
			Dictionary<string, string> plugIds = new Dictionary<string, string>(20, new DefaultEqualityComparer<string>(new CaseInsensitiveComparer()));
			using (key = settings.currentUserRoot.OpenSubKey("Plugins")) {
				if (key != null) {
					foreach (string subKey in key.GetSubKeyNames()) {
						plugIds[subKey] = subKey;
					}
				}
			}
			using (key = settings.currentAppInstanceRoot.OpenSubKey("Components")) {
				if (key != null) {
					foreach (string subKey in key.GetSubKeyNames()) {
						plugIds[subKey] = subKey;
					}
				}
			}
			return new List<string>(plugIds.Values);
		}

		/// <summary>
		/// Works in two phases. Stored IDs with no loaded component lose their Components record,
		/// and they lose their Plugins settings only if the user answers Yes. Stored file
		/// associations are then checked against the extensions the loaded plugins declare.
		/// </summary>
		private static void UninstallRecentlyRemovedPlugins() {
			List<string> removedPluginIds = new List<string>();
			List<string> storedPluginIds = GetStoredPluginIDs();
			foreach (string pluginId in storedPluginIds) {
				if (components.Find(pluginId) == null) {
					removedPluginIds.Add(pluginId);
				}
			}
			// Both keys are opened once for all removed IDs; either one is null if it was never
			// created.
			using (SettingsKey pluginsKey = settings.currentUserRoot.OpenSubKey("Plugins")) {
				using (SettingsKey componentsKey = settings.currentAppInstanceRoot.OpenSubKey("Components")) {
					foreach (string pluginId in removedPluginIds) {
						if (MessageBox.Show(String.Format("{0} has detected that previously installed plugin \"{1}\" is no longer installed.\n\nDo you wish to delete its settings?", Application.ProductName, pluginId), Application.ProductName, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes) {
							if (pluginsKey != null)
								pluginsKey.DeleteSubKey(pluginId);
						}
						// The Components record is deleted whatever the answer, so each removed
						// plugin is asked about only once.
						if (componentsKey != null)
							componentsKey.DeleteSubKey(pluginId);
					}
				}
			}
			// Every extension each loaded plugin declares, paired with that plugin's ID.
			List<PluginFileClassInfo> pluginClasses = new List<PluginFileClassInfo>();
			foreach (RegisteredPlugin plugin in registeredPlugins) {
				foreach (FileAssociation association in plugin.associatedFiles) {
					pluginClasses.Add(new PluginFileClassInfo(plugin.pluginID, association.extension));
				}
			}
			List<PluginFileClassInfo> storedAssociations = settings.LoadAssociatedExtensions();
			// The loop walks the original list while removals go to this copy.
			List<PluginFileClassInfo> storedAssociations2 = new List<PluginFileClassInfo>(storedAssociations);
			bool changedSystemAssociations = false;
			bool changedSettings = false;
			foreach (PluginFileClassInfo storedAssociation in storedAssociations) {
				// A stored association no plugin declares is removed from the shell; if that
				// throws, the entry stays stored and is tried again on the next start.
				if (!pluginClasses.Contains(storedAssociation)) {
					try {
						RegFileAssociations.Deassociate(storedAssociation);
						storedAssociations2.Remove(storedAssociation);
						changedSystemAssociations = changedSettings = true;
					}
					catch {
					}
				}
			}
			// A declared extension stays in the stored list while the shell maps it, is added when
			// the shell maps it but the list lacks it, and is dropped when the shell no longer
			// maps it.
			foreach (PluginFileClassInfo pluginClass in pluginClasses) {
				if (RegFileAssociations.IsAssociated(pluginClass)) {
					if (!storedAssociations2.Contains(pluginClass)) {
						storedAssociations2.Add(pluginClass);
						changedSettings = true;
					}
				}
				else if (storedAssociations2.Remove(pluginClass))
					changedSettings = true;
			}
			if (changedSettings) {
				settings.SaveAssociatedExtensions(storedAssociations2);
			}
			// The shell is notified only when an association was actually removed, not for changes
			// that touch settings alone.
			if (changedSystemAssociations) {
				RegFileAssociations.ShellAssociationChangeNotify();
			}
		}

		/// <summary>
		/// Passes the whole command line to another instance's window as a global atom and returns
		/// true only if that window replies nonzero. The atom is freed after the SendMessage call
		/// returns, so the receiver has to read it while handling the message.
		/// </summary>
		private static bool TryDispatchViaAlreadyRunningInstance() {
			if (commandLine.arguments.Count == 0) {
				return false;
			}

			Window instanceWindow = SingleInstance.FindAnotherInstanceWindow();
			if (instanceWindow == null) {
				return false;
			}

			string cmdLine = Environment.CommandLine;
			Atom atom = Atom.Add(cmdLine, true);
			IntPtr handled = instanceWindow.SendMessage(
				Window.RegisterMessage("x3 editor 2 dispatch msg"),
				IntPtr.Zero, (IntPtr)atom.Handle
			);
			atom.Free();

			// A zero reply means the other instance did not take the command line, so this process
			// starts normally.
			if (handled == IntPtr.Zero) {
				return false;
			}

			if (instanceWindow.WindowState == FormWindowState.Minimized) {
				instanceWindow.WindowState = FormWindowState.Normal;
			}
			return true;
		}

		/// <summary>
		/// Shows its own splash screen, rebuilds the VFS and the strings, then raises
		/// GameDataLoaded.
		/// </summary>
		public static void LoadGameData() {
			SplashScreen splash = new SplashScreen();
			splash.Start();
			LoadGameData(splash);
			splash.Stop();
			OnGameDataLoaded();
		}

		private static void OnGameDataLoaded() {
			if (GameDataLoaded != null) {
				GameDataLoaded();
			}
		}

		private static void LoadGameData(SplashScreen splash) {
			// Emptied before each rebuild so that no entries from the previous data set remain.
			typeFiles.Clear();

			splash.progressText = "Creating Virtual File System...";
			try {
				fileSystem = HfsBuilder.CreateVfs(settings.dataPath, settings.dataFormat, settings.activeMod);
			}
			catch (Exception ex) {
				MessageBox.Show(null, String.Format("There was an error while creating Virtual File System for path '{0}':\n\n{1}", settings.dataPath, ex.Message), Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
				// An empty VFS keeps fileSystem from being left null or pointing at the previous
				// data set.
				fileSystem = HfsBuilder.CreateEmptyVfs();
			}

			splash.progressText = "Loading game strings...";
			LoadGameStrings();
		}

		private struct LangFile {
			public int index;
			public string fileName;
			public LangFile(int index, string name) {
				this.index = index;
				this.fileName = name;
			}
		}

		/// <summary>
		/// Finds the current language's text files in the VFS, orders them by the numeric index in
		/// their names and loads them in that order.
		/// </summary>
		private static void LoadGameStrings() {
			int langCode = settings.gameProfiles.loadedProfile.langCode;
			stringResources.langID = langCode;

			string pattern;
			// With langCode 44, format 4 and up searches "t\*-L044" (index first, three-digit
			// language after L); older formats search "t\44*" (language first).
			if ((int)settings.dataFormat.major >= 4) {
				pattern = String.Format(@"t\*-L{0:000}", langCode);
			}
			else {
				pattern = String.Format(@"t\{0:0}*", langCode);
			}

			List<LangFile> csvSet = new List<LangFile>();

			IEnumerable<HfsNode> files = fileSystem.Find(pattern, HfsFindOption.wildcard);
			foreach (HfsFile file in files) {
				if ((int)settings.dataFormat.major >= 4) {
					// For a name like "0001-L044", parts[0] is "0001" and gives index 1; names
					// whose leading part gives 0 or less are skipped.
					string[] parts = file.name.Split('-');
					int number = Conversion.atoi(parts[0]);
					
					if (number > 0) {
						csvSet.Add(new LangFile(number, file.physicalName));
					}
				}
				else {
					// Drops the first two characters: with langCode 44, "440003" gives index 3.
					int index = Conversion.atoi(file.name.Substring(2));
					if (index > 0) {
						csvSet.Add(new LangFile(index, file.physicalName));
					}
				}
			}

			// Ascending index; the subtraction cannot overflow because both indexes are positive.
			csvSet.Sort(delegate(LangFile a, LangFile b) { return a.index - b.index; });

			List<string> pathsToLoad = new List<string>(csvSet.Count);
			foreach (LangFile item in csvSet) {
				pathsToLoad.Add(item.fileName);
			}

			stringResources.Load(pathsToLoad);
		}

		/// <summary>
		/// Static descriptors are created first, then X3EComponent is added, then every *.plugin
		/// file beside the executable is loaded. Stored versions can only raise a component's
		/// version.
		/// </summary>
		private static void LoadPlugins() {
			foreach (Type type in STATIC_PLUGINS) {
				CreatePlugin(type, false);
			}

			components.Add(new X3EComponent());

			string path = Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), "Plugins");
			// A missing Plugins folder just means no external plugins.
			foreach (string file in Directory.Exists(path) ? Directory.GetFiles(path, "*.plugin") : new string[0]) {
				CreatePluginFromFile(file);
			}
			foreach (RegisteredPlugin plugin in registeredPlugins) {
				components.Add(plugin);
			}

			SettingsKey key = settings.currentAppInstanceRoot.CreateSubKey("Components");
			foreach (ComponentInfo item in components) {
				SettingsKey subKey = key.OpenSubKey(item.pluginID);
				if (subKey != null) {
					// The stored version replaces the component's only when it is higher: stored
					// 1.2 over loaded 1.1 gives 1.2, while stored 1.0 leaves 1.1.
					Version version = Version2.SafeParse(subKey.GetStringValue("version", "0"));
					if (version > item.pluginVersion) {
						item.pluginVersion = version;
					}
					subKey.Close();
				}
			}
		}

		/// <summary>
		/// Creates every exported type that implements IX3EditorPluginDescriptor, so one file can
		/// hold several plugins.
		/// </summary>
		private static void CreatePluginFromFile(string file) {
			try {
				Assembly assembly = Assembly.LoadFile(file);
				Type[] types = assembly.GetExportedTypes();
				foreach (Type type in types) {
					if (typeof(IX3EditorPluginDescriptor).IsAssignableFrom(type)) {
						CreatePlugin(type, true);
					}
				}
			}
			catch (Exception ex) {
				// Only an exact BadImageFormatException, such as a file that is not a .NET
				// assembly, is skipped silently; any other failure is recorded.
				if (ex.GetType() != typeof(BadImageFormatException)) {
					pluginCreateErrors.Add(String.Format("Error loading plugin file '{0}':\n{1}", file, ex.Message));
				}
			}
		}

		/// <summary>
		/// Adds the plugin to registeredPlugins only if Create succeeds; otherwise it records the
		/// message and returns null.
		/// </summary>
		private static RegisteredPlugin CreatePlugin(Type type, bool external) {
			RegisteredPlugin plugin = new RegisteredPlugin(external);
			try {
				plugin.Create(type);
				registeredPlugins.Add(plugin);
				return plugin;
			}
			catch (Exception ex) {
				pluginCreateErrors.Add(ex.Message);
				return null;
			}
		}

		/// <summary>
		/// A null type is accepted. A non-null type must implement IX3SettingsPage and derive from
		/// Control, and the path must not already be registered, compared case-sensitively; each
		/// violation throws ArgumentException.
		/// </summary>
		public static void RegisterSettingsPage(string path, Type type, RegisteredPlugin plg) {
			if (type != null && !typeof(IX3SettingsPage).IsAssignableFrom(type)) {
				throw new ArgumentException(String.Format("The specified type must support {0} interface.", typeof(IX3SettingsPage).FullName), "type");
			}
			if (type != null && !type.IsSubclassOf(typeof(Control))) {
				throw new ArgumentException(String.Format("The specified type must be derived from {0}.", typeof(Control).FullName), "type");
			}
			foreach (RegisteredSettingsPage staticPage in settingsPages) {
				if (staticPage.path == path) {
					throw new ArgumentException(String.Format("This path is already registered: '{0}'.", path), "path");
				}
			}
			settingsPages.Add(new RegisteredSettingsPage(path, type, plg));
		}

		/// <summary>
		/// Registers a page with a name and no control type, rejecting a duplicate path the same
		/// way as the overload above.
		/// </summary>
		public static void RegisterSettingsPage(string path, string pageName) {
			if (settingsPages.Exists(delegate(RegisteredSettingsPage i) { return i.path == path; })) {
				throw new ArgumentException(String.Format("This path is already registered: '{0}'.", path), "path");
			}
			settingsPages.Add(new RegisteredSettingsPage(path, pageName));
		}

		#region Command line parsing
		/// <summary>
		/// Returns false once help or a parse error has been shown with the switch descriptions;
		/// after a parse error, commandLine is still set to an empty result.
		/// </summary>
		static bool ParseCommandLine() {
			bool abort = false;
			string error = null;
			CommandLineDefinition parser = CreateCmdLineParser();
			try {
				commandLine = parser.Parse();
			}
			catch (Exception ex) {
				error = String.Format("{0}\n\n{1}", ex.Message, parser.GetSwitchDescription());
				commandLine = new ReceivedCommandLineArguments();
			}
			if (error != null || commandLine.switches["help"] != null) {
				if (error == null) {
					error = parser.GetSwitchDescription();
				}
				MessageBox.Show(null, error, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				abort = true;
			}
			return (!abort);
		}
		/// <summary>
		/// Defines --wait (seconds), --profile or -p, --plugin, --uninstall, and --help or -?.
		/// </summary>
		public static CommandLineDefinition CreateCmdLineParser() {
			CommandLineDefinition parser = new CommandLineDefinition();
			CommandLineSwitchDefinition sw;
			sw = parser.switches.Add(new CommandLineSwitchDefinition("wait", CommandLineSwitchType.number, "How long to wait at program startup before its execution will continue."));
			sw.dataName = "seconds";
			sw = parser.switches.Add(new CommandLineSwitchDefinition("profile", 'p', CommandLineSwitchType.text, "Game profile to load at startup."));
			sw = parser.switches.Add(new CommandLineSwitchDefinition("plugin", CommandLineSwitchType.text, "Which plugin to use to open the specified file."));
			sw = parser.switches.Add(new CommandLineSwitchDefinition("uninstall", CommandLineSwitchType.binary, "Removes entries from registry."));
			parser.switches.Add(new CommandLineSwitchDefinition("help", '?', CommandLineSwitchType.binary, "Shows this help screen."));
			return parser;
		}
		#endregion

		public static Form mainWindow;
		/// <summary>
		/// Copies Application.OpenForms first, because closing forms changes that collection, then
		/// closes each form on its own thread through Invoke, ignoring any exception.
		/// </summary>
		public static void Restart() {
			List<Form> forms = new List<Form>();
			foreach (Form form in Application.OpenForms) {
				forms.Add(form);
			}
			foreach (Form form in forms) {
				try {
					form.Invoke(new MethodInvoker(delegate { form.Close(); }));
				}
				catch (Exception) {
				}
			}
		}

		/// <summary>
		/// Removes every association recorded in settings from the shell, ignoring per-entry
		/// failures, and notifies the shell if any were recorded; the stored list is not changed.
		/// </summary>
		private static void Uninstall() {
			List<PluginFileClassInfo> uninstall = settings.LoadAssociatedExtensions();
			foreach (PluginFileClassInfo association in uninstall) {
				try {
					RegFileAssociations.Deassociate(association);
				}
				catch {
				}
			}
			if (uninstall.Count > 0) {
				RegFileAssociations.ShellAssociationChangeNotify();
			}
		}
	}
	#pragma warning restore 618
}
