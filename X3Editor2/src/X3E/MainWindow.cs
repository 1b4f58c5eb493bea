/*
 * Hosts plugin instances as tabs: CreateInstance puts each instance's control on a TabPage whose
 * Tag points back to the instance. The active instance's menu, toolbar and status strip are merged
 * into the window's own, and m_merged records what to revert on the next switch. Files are opened
 * by ranking candidate plugins with FindPlugins and moving to the next when one rejects the file.
 * The saved session and the command line open on first show; the session, recent list and window
 * data are saved on closing. A registered window message lets another instance pass its command
 * line here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using GALRALIX.Drawing;
using GALRALIX.IO;
using GALRALIX.Win32;
using GALRALIX.X3E.Forms;
using GALRALIX.X3E.UI;

namespace GALRALIX.X3E
{
	/// <summary>
	/// The host window: one tab per plugin instance, the active tab's menu, toolbar and status bar merged in.
	/// </summary>
	internal class MainWindow : Form, IPluginContainer
	{
		/// <summary>
		/// Start location passed to the open dialog by the game files menu item.
		/// </summary>
		private const string VFS_ROOT = "x3e://vfs::";

		private MenuStrip m_menu = new MenuStrip();
		private ToolStrip m_toolbar = new ToolStrip();
		private StatusStrip m_statusbar = new StatusStrip();
		private MyTabControlWithTabSwitching m_tabs = new MyTabControlWithTabSwitching();
		private ToolStripMenuItem m_recentMenu, m_toolsMenu, m_save, m_saveAs, m_close;
		private List<PrivatePluginInstance> m_instances = new List<PrivatePluginInstance>();
		private List<RecentFile> m_recent = Program.settings.LoadRecent();
		/// <summary>
		/// Count of the fixed toolbar buttons (Open and Save); UpdateTools removes every button
		/// after them.
		/// </summary>
		private int m_toolbarItems;
		/// <summary>
		/// Plugin strips currently merged into the menu, toolbar and status bar, in that index
		/// order; null where nothing is merged.
		/// </summary>
		private ToolStrip[] m_merged = new ToolStrip[3];
		/// <summary>
		/// The instance last told it is visible. OnActiveTabChanged compares it with activeInstance
		/// so that only real changes are reported.
		/// </summary>
		private PrivatePluginInstance m_active;

		public MainWindow()
		{
			Size = new Size(900, 650);
			m_tabs.Dock = DockStyle.Fill;
			m_tabs.Padding = new Point(22, 4);
			m_tabs.DrawItem += OnDrawTab;
			m_tabs.SelectedIndexChanged += delegate { OnActiveTabChanged(); };
			m_tabs.TabPageClosed += OnTabPageClosed;
			Controls.AddRange(new Control[] { m_tabs, m_toolbar, m_menu, m_statusbar });
			MainMenuStrip = m_menu;

			ToolStripMenuItem menu = AddItem(m_menu.Items, "&File", null, Keys.None, null);
			ToolStripMenuItem newMenu = AddItem(menu.DropDownItems, "&New", null, Keys.None, null);
			foreach (RegisteredPlugin plugin in Program.registeredPlugins)
				if ((plugin.features & PluginFeatures.save) != 0)
					AddItem(newMenu.DropDownItems, plugin.pluginName, null, Keys.None, delegate { CreateInstance(plugin.pluginID, CreateReason.NewFileTemplate); });
			// The New menu is hidden when no registered plugin can save.
			newMenu.Visible = newMenu.DropDownItems.Count > 0;
			AddItem(menu.DropDownItems, "&Open...", Resources.Open, Keys.Control | Keys.O, delegate { ShowOpenDialog(null); });
			AddItem(menu.DropDownItems, "Open from &game files...", null, Keys.None, delegate { ShowOpenDialog(VFS_ROOT); });
			m_save = AddItem(menu.DropDownItems, "&Save", Resources.Save, Keys.Control | Keys.S, delegate { Save(m_active); });
			m_saveAs = AddItem(menu.DropDownItems, "Save &as...", null, Keys.None, delegate { SaveAs(m_active); });
			m_close = AddItem(menu.DropDownItems, "&Close", null, Keys.Control | Keys.F4, delegate { Close(m_active); });
			menu.DropDownItems.Add(new ToolStripSeparator());
			m_recentMenu = AddItem(menu.DropDownItems, "&Recent files", null, Keys.None, null);
			menu.DropDownItems.Add(new ToolStripSeparator());
			AddItem(menu.DropDownItems, "E&xit", null, Keys.None, delegate { Close(); });
			// Edit and View start empty, and UpdateMenu hides empty top-level menus, so they
			// appear only when the active plugin merges items into them.
			AddItem(m_menu.Items, "&Edit", null, Keys.None, null);
			AddItem(m_menu.Items, "&View", null, Keys.None, null);
			menu = AddItem(m_menu.Items, "&Plugins", null, Keys.None, null);
			foreach (RegisteredPlugin plugin in Program.registeredPlugins)
				if ((plugin.features & PluginFeatures.menuInvoke) != 0)
					AddPluginItem(menu.DropDownItems, plugin.pluginName, plugin.pluginID).Image = plugin.pluginIcon != null ? plugin.pluginIcon.ToBitmap() : null;
			m_toolsMenu = AddItem(m_menu.Items, "&Tools", null, Keys.None, null);
			menu = AddItem(m_menu.Items, "&Help", null, Keys.None, null);
			AddPluginItem(menu.DropDownItems, "&About", "about");
			AddPluginItem(menu.DropDownItems, "Program &update", "UpdateWindow");

			m_toolbar.Items.Add(null, Resources.Open.ToImage(new Size(16, 16)), delegate { ShowOpenDialog(null); }).ToolTipText = "Open";
			m_toolbar.Items.Add(null, Resources.Save.ToImage(new Size(16, 16)), delegate { Save(m_active); }).ToolTipText = "Save";
			// Taken before UpdateTools, so the custom tool buttons count as removable.
			m_toolbarItems = m_toolbar.Items.Count;
			UpdateTools();
			UpdateRecentMenu(null);
			UpdateMenu(null);
			UpdateCaption(null);
			Program.GameDataLoaded += delegate { UpdateCaption(m_active); };
			Program.settings.LoadWindowData("MainWindow", this, Settings.WindowDataType.all);
		}

		private ToolStripMenuItem AddItem(ToolStripItemCollection items, string text, MultiIcon icon, Keys keys, EventHandler click)
		{
			ToolStripMenuItem item = new ToolStripMenuItem(text, icon != null ? icon.ToImage(new Size(16, 16)) : null, click);
			item.ShortcutKeys = keys; //Mono's constructor drops the keys
			items.Add(item);
			return item;
		}

		private ToolStripMenuItem AddPluginItem(ToolStripItemCollection items, string text, string pluginID)
		{
			ToolStripMenuItem item = AddItem(items, text, null, Keys.None, delegate { CreateInstance(pluginID, CreateReason.menuInvoke); });
			// Items for plugins that are not registered stay visible but disabled.
			item.Enabled = Program.registeredPlugins[pluginID] != null;
			return item;
		}

		private void UpdateTools()
		{
			// The merged plugin toolbar is reverted first because its items sit inside m_toolbar,
			// and the removal loop below would otherwise delete them. It is merged again at the
			// end.
			if (m_merged[1] != null)
				ToolStripManager.RevertMerge(m_toolbar, m_merged[1]);
			while (m_toolbar.Items.Count > m_toolbarItems)
				m_toolbar.Items.RemoveAt(m_toolbarItems);
			m_toolsMenu.DropDownItems.Clear();
			foreach (Tool t in Program.settings.customTools)
			{
				ToolStripMenuItem item = AddItem(m_toolsMenu.DropDownItems, t.name, t.LoadIcon(), Keys.None, delegate { RunTool(t); });
				if (t.showInToolbar)
					m_toolbar.Items.Add(null, item.Image, delegate { RunTool(t); }).ToolTipText = t.name;
			}
			if (m_toolsMenu.DropDownItems.Count > 0)
				m_toolsMenu.DropDownItems.Add(new ToolStripSeparator());
			// The configuration entry always ends the menu, after a separator when custom tools
			// exist.
			AddPluginItem(m_toolsMenu.DropDownItems, "&Configuration...", "Settings");
			if (m_merged[1] != null)
				ToolStripManager.Merge(m_merged[1], m_toolbar);
		}

		private void RunTool(Tool tool)
		{
			try
			{
				ProcessStartInfo info = new ProcessStartInfo(tool.command, tool.parameters);
				info.WorkingDirectory = tool.workingDirectory;
				// A failed start, such as a command that cannot be found, is reported in a message
				// box rather than thrown.
				Process.Start(info);
			}
			catch (Exception ex)
			{
				MessageBox.Show(this, String.Format("Error running {0}:\n\n{1}", tool.name, ex.Message), Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);
			if (Program.pluginCreateErrors.Count > 0)
			{
				MessageBox.Show(this, String.Join("\n\n", Program.pluginCreateErrors.ToArray()), "Plugin errors", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				// Cleared so the errors are shown only once.
				Program.pluginCreateErrors.Clear();
			}
			Session session = Program.settings.sessions.activeSession;
			if (session != null)
			{
				foreach (RecentFile file in session)
				{
					// Entries without a file name are plugin windows without a document, and they
					// are recreated empty.
					if (String.IsNullOrEmpty(file.fileName))
						CreateInstance(file.pluginID, CreateReason.menuInvoke);
					else
						OpenFile(file.fileName, file.pluginID);
				}
				// The stored index is used only if that many tabs were reopened.
				if (session.activeTab >= 0 && session.activeTab < m_tabs.TabCount)
					m_tabs.SelectedIndex = session.activeTab;
			}
			// Command-line files open after the session, so the last one opened becomes the active
			// tab.
			OpenFiles(Program.commandLine);
		}

		private void OpenFiles(ReceivedCommandLineArguments commandLine)
		{
			ReceivedCommandLineSwitch pluginSwitch = commandLine.switches["plugin"];
			// The plugin switch, if given, applies to every file.
			foreach (string file in commandLine.arguments)
				OpenFile(file, pluginSwitch != null ? pluginSwitch.value : null);
		}

		// the message another instance sends with its command line in a global atom (Program.TryDispatchViaAlreadyRunningInstance)
		private static readonly int s_dispatchMessage = RegisterDispatchMessage();

		private static int RegisterDispatchMessage()
		{
			try
			{
				return Window.RegisterMessage("x3 editor 2 dispatch msg");
			}
			catch (Exception)
			{
				return 0;	// no user32 under Mono: no other instance can send it either
			}
		}

		protected override void WndProc(ref Message m)
		{
			if (s_dispatchMessage != 0 && m.Msg == s_dispatchMessage)
			{
				// LParam carries the atom that holds the other instance's command line. That
				// command line is parsed and its files are opened here, and a Result of 1 tells
				// the sender the message was handled.
				OpenFiles(Program.CreateCmdLineParser().Parse(new Atom((short)m.LParam, true).GetName()));
				m.Result = (IntPtr)1;
				return;
			}
			base.WndProc(ref m);
		}

		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			// During a Windows shutdown no save questions are asked.
			Program.osShuttingDown = e.CloseReason == CloseReason.WindowsShutDown;
			foreach (PrivatePluginInstance instance in m_instances)
			{
				// The first question answered with Cancel, or a failed save, keeps the window open
				// and leaves the remaining documents unasked.
				if (!Program.osShuttingDown && !QuerySave(instance))
				{
					e.Cancel = true;
					return;
				}
			}
			base.OnFormClosing(e);
			// base.OnFormClosing raises FormClosing, whose handlers may still cancel.
			if (e.Cancel)
				return;

			Session session = Program.settings.sessions.autoSavedSession;
			session.Clear();
			// The session records each tab's file name and plugin ID in tab order; a null file
			// name is restored in OnShown as an empty plugin window.
			foreach (TabPage page in ((TabControl)m_tabs).TabPages)
				session.Add(new RecentFile(((PrivatePluginInstance)page.Tag).fileName, ((PrivatePluginInstance)page.Tag).pluginID));
			session.activeTab = m_tabs.SelectedIndex;
			Program.settings.SaveSessions();
			Program.settings.SaveRecent(m_recent);
			Program.settings.SaveWindowData("MainWindow", this, Settings.WindowDataType.all);
			// Instances are closed without asking because the questions were already answered.
			// CloseInstance removes each one from the list, so index 0 moves to the next.
			while (m_instances.Count > 0)
				CloseInstance(m_instances[0], false);
		}

		private PrivatePluginInstance activeInstance
		{
			get
			{
				// Only tabs whose instance is in m_instances count. CreateInstance adds the tab
				// before registering the instance, and CloseInstance unregisters it before
				// removing the tab, so selection events raised in between see no active instance.
				PrivatePluginInstance instance = m_tabs.SelectedTab != null ? (PrivatePluginInstance)m_tabs.SelectedTab.Tag : null;
				return m_instances.Contains(instance) ? instance : null;
			}
		}

		private void OnActiveTabChanged()
		{
			PrivatePluginInstance active = activeInstance;
			if (active == m_active)
				return;
			if (m_active != null)
				m_active.control.OnVisibilityChanged(false);
			m_active = active;
			if (active != null)
				active.control.OnVisibilityChanged(true);
			UpdateMenu(active);
			UpdateCaption(active);
		}

		private void OnDrawTab(object sender, DrawItemEventArgs e)
		{
			PrivatePluginInstance instance = (PrivatePluginInstance)m_tabs.TabPages[e.Index].Tag;
			Rectangle r = e.Bounds;
			if (instance.tabIcon != null)
				e.Graphics.DrawIcon(instance.tabIcon, new Rectangle(r.X + 4, r.Y + (r.Height - 16) / 2, 16, 16));
			TextRenderer.DrawText(e.Graphics, instance.tab.Text, Font, new Rectangle(r.X + 22, r.Y, r.Width - 40, r.Height), ForeColor, TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
		}

		private void OnTabPageClosed(object sender, TabPage page)
		{
			// The tab control has already removed the page. When closing is refused, the page is
			// put back, now at the end of the tab row, and selected.
			if (!CloseInstance((PrivatePluginInstance)page.Tag, true))
			{
				((TabControl)m_tabs).TabPages.Add(page);
				m_tabs.SelectedTab = page;
			}
		}

		/// <summary>
		/// Asks to save a changed document; false if the user cancelled (or saving failed).
		/// </summary>
		private bool QuerySave(PrivatePluginInstance instance)
		{
			if (!instance.dirty)
				return true;
			switch (MessageBox.Show(this, String.Format("Do you want to save changes to {0}?", instance.tabName ?? instance.pluginName), Application.ProductName, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question))
			{
				case DialogResult.Yes:
					// Save falls back to Save As for unnamed documents, so cancelling that dialog
					// also keeps the document open.
					return Save(instance);
				case DialogResult.No:
					return true;
				// Cancel and closing the box both end up here.
				default:
					return false;
			}
		}

		private bool CloseInstance(PrivatePluginInstance instance, bool ask)
		{
			if (ask && !QuerySave(instance))
				return false;
			// The active instance's strips are unmerged before its control is disposed.
			instance.control.OnClosing();
			if (instance == m_active)
			{
				UpdateMenu(null);
				m_active = null;
			}
			m_instances.Remove(instance);
			m_tabs.Focus();	// Mono's TabControl throws when the removed page holds the focus
			m_tabs.TabPages.Remove(instance.tab);
			((Control)instance.control).Dispose();
			instance.tab.Dispose();
			instance.OnClosed();
			if (instance.pluginID == ConfigurationWindow.PLUGIN_ID)
				UpdateTools();	// custom tools are edited there
			return true;
		}

		private bool Save(PrivatePluginInstance instance)
		{
			// Null when no tab is open, because the Save command passes m_active.
			if (instance == null)
				return false;
			if (instance.fileName == null)
				return SaveAs(instance);
			// -1 passes no type choice, the same as picking the All supported entry.
			return SaveFile(instance, instance.fileName, -1);
		}

		private bool SaveAs(PrivatePluginInstance instance)
		{
			X2FileDialog dialog = new X2FileDialog();
			dialog.mode = X2FileDialog.Mode.save;
			dialog.fileName = instance.fileName;
			dialog.filter = GetFilter(new RegisteredPlugin[] { instance.registeredPlugin });
			return dialog.ShowDialog(this) == DialogResult.OK && SaveFile(instance, dialog.fileName, dialog.filterIndex - 2);	// the plugin's own 0-based type; "All supported" gives -1, keep the file's compression
		}

		private bool SaveFile(PrivatePluginInstance instance, string fileName, int filterIndex)
		{
			try
			{
				((IX3EditorDocumentPlugin)instance.control).SaveFile(fileName, filterIndex);
				// Runs only after SaveFile has returned, so a failed save leaves the instance's
				// file name as it was.
				instance.SetOpenedFile(fileName, true);
				return true;
			}
			catch (Exception ex)
			{
				MessageBox.Show(this, String.Format("Error saving file {0}:\n\n{1}", fileName, ex.Message), Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return false;
			}
		}

		/// <summary>
		/// File dialog filter: the file types of the given plugins, all of them first.
		/// </summary>
		private string GetFilter(IEnumerable<RegisteredPlugin> plugins)
		{
			List<string> all = new List<string>();
			string filter = "";
			foreach (RegisteredPlugin plugin in plugins)
			{
				foreach (SupportedFileType type in plugin.supportedFiles)
				{
					// Extensions carry their dot, as FindPlugins compares them with
					// Path.GetExtension. A type named T with .a and .b yields the entry 'T
					// (*.a;*.b)|*.a;*.b', and '*.a;*.b' is added to the first entry.
					string patterns = "*" + String.Join(";*", type.supportedExtensions);
					filter += String.Format("|{0} ({1})|{1}", type.name, patterns);
					all.Add(patterns);
				}
			}
			// The entries run All supported files, then one per type in plugin order, then All
			// files.
			return String.Format("All supported files|{0}{1}|All files (*.*)|*.*", String.Join(";", all.ToArray()), filter);
		}

		private void ShowOpenDialog(string fileName)
		{
			X2FileDialog dialog = new X2FileDialog();
			dialog.mode = X2FileDialog.Mode.open;
			dialog.fileName = fileName;
			// Only plugins that can open files contribute filter entries. The chosen file is then
			// matched to plugins by FindPlugins, not by the chosen filter.
			dialog.filter = GetFilter(Program.registeredPlugins.FindAll(p => (p.features & PluginFeatures.open) != 0));
			if (dialog.ShowDialog(this) == DialogResult.OK)
				OpenFile(dialog.fileName, null);
		}

		/// <summary>
		/// The plugins to open a file with: those that support its extension, best first the one whose file name hint matches most of the name.
		/// </summary>
		internal static List<RegisteredPlugin> FindPlugins(string fileName)
		{
			// The name starts after the last backslash, slash or colon; with none of these,
			// LastIndexOfAny gives -1 and the whole string is kept.
			string name = fileName.Substring(fileName.LastIndexOfAny(new char[] { '\\', '/', ':' }) + 1);
			string extension = Path.GetExtension(name);
			name = Path.GetFileNameWithoutExtension(name);
			// The score is the longest match any hint regex finds in the name without its
			// extension, or 0 when there are no hints or no matches. A hint matching 4 characters
			// therefore ranks its plugin above one without hints, and because OrderByDescending is
			// stable, ties keep registration order.
			return Program.registeredPlugins.Where(plugin => (plugin.features & PluginFeatures.open) != 0 && plugin.supportedFiles.Exists(t => Array.Exists(t.supportedExtensions, x => String.Compare(x, extension, true) == 0)))
				.OrderByDescending(plugin => plugin.supportedFiles.fileNameHints.Count == 0 ? 0 : plugin.supportedFiles.fileNameHints.Max(hint => Regex.Match(name, hint).Length)).ToList();
		}

		#region IPluginContainer Members

		public PrivatePluginInstance CreateInstance(string pluginID, CreateReason reason)
		{
			RegisteredPlugin plugin = Program.registeredPlugins[pluginID];
			if (plugin == null)
				return null;
			// Any existing instance of the plugin; it is reused only when the plugin is
			// single-instance.
			PrivatePluginInstance instance = m_instances.Find(i => i.registeredPlugin == plugin);
			if (instance != null && (plugin.features & PluginFeatures.singleInstance) != 0)
			{
				Activate(instance);
				return instance;
			}
			instance = new PrivatePluginInstance(this, plugin);
			instance.tab = new TabPage();
			instance.tab.Tag = instance;
			// The plugin object is itself the control shown on the tab.
			Control control = (Control)instance.control;
			control.Dock = DockStyle.Fill;
			instance.tab.Controls.Add(control);
			UpdateTabName(instance);
			m_tabs.TabPages.Add(instance.tab);
			// The instance joins m_instances only after OnInstanceCreated, so any calls it makes
			// there to UpdateMenu or UpdateCaption return early. Activate then merges its strips.
			instance.control.OnInstanceCreated(instance, reason);
			m_instances.Add(instance);
			Activate(instance);
			return instance;
		}

		public void Close(PrivatePluginInstance pluginInstance)
		{
			if (pluginInstance != null)
				CloseInstance(pluginInstance, true);
		}

		public void UpdateCaption(PrivatePluginInstance pluginInstance)
		{
			if (pluginInstance != m_active)
				return;
			GameProfile profile = Program.settings.gameProfiles.loadedProfile;
			// With caption 'a.txt', profile 'P' and the profile option on, the title is 'a.txt -
			// ', then the product name, then ' [P]'. An empty caption drops the first part.
			Text = (pluginInstance != null && !String.IsNullOrEmpty(pluginInstance.caption) ? pluginInstance.caption + " - " : "") + Application.ProductName
				+ (Program.settings.displayGameProfilesInWindowTitle && profile != null ? " [" + profile.name + "]" : "");
		}

		public void UpdateTabName(PrivatePluginInstance pluginInstance)
		{
			// A trailing * marks unsaved changes. Invalidate is needed because the tabs are drawn
			// by OnDrawTab.
			pluginInstance.tab.Text = (pluginInstance.tabName ?? pluginInstance.pluginName) + (pluginInstance.dirty ? "*" : "");
			m_tabs.Invalidate();
		}

		public void UpdateMenu(PrivatePluginInstance pluginInstance)
		{
			// Calls for an instance that is not active are ignored; null clears all merged strips.
			if (pluginInstance != null && pluginInstance != activeInstance)
				return;
			ToolStrip[] targets = { m_menu, m_toolbar, m_statusbar };
			ToolStrip[] sources = pluginInstance != null ? new ToolStrip[] { pluginInstance.menu, pluginInstance.toolbar, pluginInstance.statusbar } : new ToolStrip[3];
			for (int i = 0; i < targets.Length; i++)
			{
				if (m_merged[i] != null)
					ToolStripManager.RevertMerge(targets[i], m_merged[i]);
				m_merged[i] = sources[i];
				if (sources[i] != null)
				{
					// The plugin's own strip is hidden because its items appear in the window's
					// strip after merging.
					sources[i].Visible = false;
					ToolStripManager.Merge(sources[i], targets[i]);
				}
			}
			// Save and Save as work only for document plugins.
			m_save.Enabled = m_saveAs.Enabled = pluginInstance != null && pluginInstance.control is IX3EditorDocumentPlugin;
			m_close.Enabled = pluginInstance != null;
			foreach (ToolStripItem item in m_menu.Items)
				item.Visible = !(item is ToolStripMenuItem) || ((ToolStripMenuItem)item).DropDownItems.Count > 0;
			m_statusbar.Visible = m_statusbar.Items.Count > 0;
		}

		public PrivatePluginInstance OpenFile(string fileName, string pluginID)
		{
			// A given plugin ID that is not registered yields a list holding null, which the check
			// below reports the same way as no match.
			List<RegisteredPlugin> plugins = pluginID != null ? new List<RegisteredPlugin> { Program.registeredPlugins[pluginID] } : FindPlugins(fileName);
			if (plugins.Count == 0 || plugins[0] == null)
			{
				MessageBox.Show(this, String.Format("There is no plugin to open {0}.", fileName), Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return null;
			}
			Exception error = null;
			foreach (RegisteredPlugin plugin in plugins)
			{
				PrivatePluginInstance instance = CreateInstance(plugin.pluginID, CreateReason.openFile);
				try
				{
					((IX3EditorDocumentPlugin)instance.control).OpenFile(fileName);
					instance.SetOpenedFile(fileName, true);
					return instance;
				}
				catch (Exception ex)
				{
					CloseInstance(instance, false);
					// Only the first error is kept for the final message. A
					// DocumentVersionNotSupportedException ends the search, as any other error
					// does.
					error = error ?? ex;
					// a plugin that says the file is not its own hands it on to the next one
					if (!(ex is DocumentNotSupportedException) || ex is DocumentVersionNotSupportedException)
						break;
				}
			}
			MessageBox.Show(this, String.Format("Error opening file {0}:\n\n{1}", fileName, error.Message), Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
			return null;
		}

		public void Activate(PrivatePluginInstance pluginInstance)
		{
			m_tabs.SelectedTab = pluginInstance.tab;
			// Called explicitly because selecting the tab that is already selected raises no
			// SelectedIndexChanged, and the first tab was selected before its instance was
			// registered.
			OnActiveTabChanged();
		}

		public void UpdateRecentMenu(PrivatePluginInstance pluginInstance)
		{
			if (pluginInstance != null)
			{
				// A file already listed, compared case-insensitively, moves to the top: with a, b,
				// c listed, reopening b gives b, a, c.
				m_recent.RemoveAll(r => String.Compare(r.fileName, pluginInstance.fileName, true) == 0);
				m_recent.Insert(0, new RecentFile(pluginInstance.fileName, pluginInstance.pluginID));
			}
			int count = Program.settings.recentEntriesCount;
			// The list is cut to the configured length, which also applies when that setting
			// shrinks.
			if (m_recent.Count > count)
				m_recent.RemoveRange(count, m_recent.Count - count);
			m_recentMenu.DropDownItems.Clear();
			for (int i = 0; i < m_recent.Count; i++)
			{
				RecentFile file = m_recent[i];
				// Entries are numbered from 1, and the & makes the first digit the access key.
				AddItem(m_recentMenu.DropDownItems, String.Format("&{0} {1}", i + 1, file.fileName), null, Keys.None, delegate { OpenFile(file.fileName, file.pluginID); });
			}
			m_recentMenu.Enabled = m_recent.Count > 0;
		}

		#endregion
	}
}
