/*
 * Gives each plugin instance, shown in one tab, its view of the editor. It creates the plugin's
 * control from its registration and forwards the editor-wide services held by Program. Each change
 * the plugin makes to its tab name, icon, caption, dirty flag, menus or opened file is passed on
 * to the container so the window can be updated. The constructor subscribes to Program's
 * GameDataLoaded event and relays it as GameDataChanged, and OnClosed removes that subscription
 * before raising Closed. The same object serves as the plugin's clipboard, which is a single
 * object kept in Program.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using GALRALIX.X2Core.HFS;
using GALRALIX.X3E.Forms;

namespace GALRALIX.X3E
{
	/// <summary>
	/// One instance of a plugin, shown in one tab of the main window: the plugin's view of the editor.
	/// </summary>
	internal class PrivatePluginInstance : IX3Editor, IPluginInstance, IX3Clipboard
	{
		private IPluginContainer m_container;
		private PluginInstance m_plugin;
		private string m_tabName;
		private Icon m_tabIcon;
		private string m_caption;
		private bool m_dirty;

		public RegisteredPlugin registeredPlugin { get; private set; }
		public IX3EditorPlugin control { get; private set; }
		public TabPage tab { get; set; }
		public MenuStrip menu { get; set; }
		public ToolStrip toolbar { get; set; }
		public StatusStrip statusbar { get; set; }
		public string fileName { get; private set; }

		public event Func Closed;
		public event Action GameDataChanged;

		public PrivatePluginInstance(IPluginContainer container, RegisteredPlugin plugin)
		{
			m_container = container;
			registeredPlugin = plugin;
			// The PluginInstance wrapper is what other plugins receive from CreatePlugin and
			// OpenFile. It is built around this object.
			m_plugin = new PluginInstance(this);
			control = plugin.CreatePlugin();
			// The static event keeps a reference to this instance until OnClosed removes the
			// handler.
			Program.GameDataLoaded += OnGameDataLoaded;
		}

		private void OnGameDataLoaded()
		{
			// With no subscribers the event is null, and raising it unchecked would throw.
			if (GameDataChanged != null)
				GameDataChanged();
		}

		/// <summary>
		/// Called by the container once the plugin is closed.
		/// </summary>
		public void OnClosed()
		{
			// Detaching here stops a closed instance from being called on later game-data reloads,
			// and from being kept alive by the event.
			Program.GameDataLoaded -= OnGameDataLoaded;
			if (Closed != null)
				Closed();
		}

		#region IX3Editor Members

		public Hfs fileSystem
		{
			get { return Program.fileSystem; }
		}

		public GALRALIX.X2Core.StringResources.Resources stringResources
		{
			get { return Program.stringResources; }
		}

		public GALRALIX.X3E.TObjects.TFileRepository typeFiles
		{
			get { return Program.typeFiles; }
		}

		public Settings settings
		{
			get { return registeredPlugin.settings; }
		}

		public IX3ComponentInfo editor
		{
			// The editor is read as entry 0 of Program.components, so that entry has to be
			// present.
			get { return Program.components[0]; }
		}

		public IEnumerable<IX3ComponentInfo> components
		{
			get { return Program.components; }
		}

		public IPluginInstance plugin
		{
			get { return m_plugin; }
		}

		public string tabName
		{
			get { return m_tabName; }
			// Each setter here stores the value first and only then calls the container, so a
			// container that reads the property back sees the new value.
			set { m_tabName = value; m_container.UpdateTabName(this); }
		}

		public Icon tabIcon
		{
			get { return m_tabIcon; }
			set { m_tabIcon = value; m_container.UpdateTabName(this); }
		}

		public string caption
		{
			get { return m_caption; }
			set { m_caption = value; m_container.UpdateCaption(this); }
		}

		/// <summary>
		/// The interface exposes menu, toolbar and status bar as set-only. These explicit setters
		/// fill the public properties of the same name and then have the container update the
		/// menus. Setting the public properties directly does not notify the container.
		/// </summary>
		MenuStrip IX3Editor.menu
		{
			set { menu = value; m_container.UpdateMenu(this); }
		}

		ToolStrip IX3Editor.toolbar
		{
			set { toolbar = value; m_container.UpdateMenu(this); }
		}

		StatusStrip IX3Editor.statusbar
		{
			set { statusbar = value; m_container.UpdateMenu(this); }
		}

		public bool visible
		{
			// True only while the tab sits in a parent and is that parent's selected page. The
			// cast throws if the parent is not a TabControl.
			get { return tab != null && tab.Parent != null && ((TabControl)tab.Parent).SelectedTab == tab; }
		}

		public bool dirty
		{
			get { return m_dirty; }
			// A change of the dirty flag triggers the same UpdateTabName call as a change of name
			// or icon.
			set { m_dirty = value; m_container.UpdateTabName(this); }
		}

		public bool systemShuttingDown
		{
			get { return Program.osShuttingDown; }
		}

		public IX3Clipboard clipboard
		{
			// The clipboard is this instance itself. Its explicit IX3Clipboard methods store into
			// and read from Program.clipboardObject.
			get { return this; }
		}

		public PluginInstance CreatePlugin(string pluginID)
		{
			// Asks the container for a new instance with remoteCreate as the reason. Null from the
			// container gives null; otherwise the caller gets the new instance's public wrapper,
			// not the private instance.
			PrivatePluginInstance instance = m_container.CreateInstance(pluginID, CreateReason.remoteCreate);
			return instance != null ? instance.m_plugin : null;
		}

		public bool PluginExists(string pluginID)
		{
			// RegisteredPluginList compares IDs without regard to case, so "abc" and "ABC" find
			// the same plugin.
			return Program.registeredPlugins[pluginID] != null;
		}

		public IPluginInstance OpenFile(string fileName)
		{
			return OpenFile(fileName, null);
		}

		public IPluginInstance OpenFile(string fileName, string pluginID)
		{
			// Same null-or-wrapper mapping as CreatePlugin. The single-argument overload passes a
			// null plugin ID through to the container.
			PrivatePluginInstance instance = m_container.OpenFile(fileName, pluginID);
			return instance != null ? instance.m_plugin : null;
		}

		public void UpdateMenu()
		{
			m_container.UpdateMenu(this);
		}

		public void Activate()
		{
			m_container.Activate(this);
		}

		public void SetOpenedFile(string fileName, bool addToRecent)
		{
			// The name is stored before the container is told, so the container can read it from
			// this instance.
			this.fileName = fileName;
			if (addToRecent)
				m_container.UpdateRecentMenu(this);
		}

		#endregion

		#region IPluginInstance Members

		public object DoCommand(string command, params object[] args)
		{
			// Sends the command straight to the plugin's control with null as the first argument,
			// and returns whatever the control answers.
			return control.OnCommand(null, command, args);
		}

		void IPluginInstance.Close()
		{
			m_container.Close(this);
		}

		public string pluginID
		{
			// These properties read through to the registration, so every instance of one plugin
			// reports the same values.
			get { return registeredPlugin.pluginID; }
		}

		public string pluginName
		{
			get { return registeredPlugin.pluginName; }
		}

		public Version pluginVersion
		{
			get { return registeredPlugin.pluginVersion; }
		}

		public string pluginAuthor
		{
			get { return registeredPlugin.pluginAuthor; }
		}

		public string pluginDescription
		{
			get { return registeredPlugin.pluginDescription; }
		}

		public Icon pluginIcon
		{
			get { return registeredPlugin.pluginIcon; }
		}

		public PluginFeatures features
		{
			get { return registeredPlugin.features; }
		}

		public bool isInternal
		{
			get { return registeredPlugin.isInternal; }
		}

		public IEnumerable<Uri> updateUrls
		{
			get { return registeredPlugin.updateUrls; }
		}

		#endregion

		#region IX3Clipboard Members

		void IX3Clipboard.SetObject(object o)
		{
			// All plugin instances share one object, so setting it replaces whatever any other
			// instance stored.
			Program.clipboardObject = o;
		}

		object IX3Clipboard.GetObject()
		{
			return Program.clipboardObject;
		}

		#endregion
	}
}
