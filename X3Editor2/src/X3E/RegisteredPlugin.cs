/*
 * Holds one plugin as known to the editor. Create instantiates the plugin's descriptor type and
 * lets it register its ID, name and other details into this object. It then checks that an ID was
 * given and is not already taken, and falls back to the ID as the name. CreatePlugin later asks
 * the same descriptor for every new plugin control. Settings are created on first read under the
 * user's Plugins key, so pluginID must be set by then. The list class finds registrations by ID
 * without regard to case.
 */
using System;
using System.Collections.Generic;

namespace GALRALIX.X3E
{
	/// <summary>
	/// A plugin known to the editor: what its descriptor registered, and the factory of its instances.
	/// </summary>
	internal class RegisteredPlugin : ComponentInfo, IX3PluginRegistration
	{
		private IX3EditorPluginDescriptor m_descriptor;
		private SupportedFiles m_supportedFiles = new SupportedFiles();
		private AssociatedFiles m_associatedFiles = new AssociatedFiles();
		private Settings m_settings;

		public RegisteredPlugin(bool external)
		{
			m_isExternal = external;
		}

		public SupportedFiles supportedFiles
		{
			get { return m_supportedFiles; }
		}

		public AssociatedFiles associatedFiles
		{
			get { return m_associatedFiles; }
		}

		public Type aboutDialog { get; private set; }

		/// <summary>
		/// The plugin's own settings, rooted at Plugins\&lt;id&gt; of the user settings.
		/// </summary>
		public Settings settings
		{
			get
			{
				// Built once and cached. The key is named after pluginID, which Create refuses to
				// leave empty.
				if (m_settings == null)
				{
					m_settings = new Settings();
					m_settings.Init(Program.settings.currentUserRoot.CreateSubKey("Plugins").CreateSubKey(pluginID));
				}
				return m_settings;
			}
		}

		public void Create(Type type)
		{
			try
			{
				// A failed creation, a failed cast or a failing Register is rethrown as
				// ApplicationException naming the type. Its message uses the inner exception when
				// there is one, because Activator wraps constructor exceptions in
				// TargetInvocationException.
				m_descriptor = (IX3EditorPluginDescriptor)Activator.CreateInstance(type);
				// The version comes from the descriptor's assembly and is set before Register
				// runs.
				pluginVersion = type.Assembly.GetName().Version;
				m_descriptor.Register(this);
			}
			catch (Exception ex)
			{
				throw new ApplicationException(String.Format("Error registering plugin {0}:\n{1}", type.FullName, (ex.InnerException ?? ex).Message), ex);
			}
			if (String.IsNullOrEmpty(pluginID))
				throw new ApplicationException(String.Format("Plugin {0} did not register its ID.", type.FullName));
			// A duplicate is detected without regard to case, so "abc" collides with "ABC".
			if (Program.registeredPlugins[pluginID] != null)
				throw new ApplicationException(String.Format("Plugin {0}: ID '{1}' is already registered.", type.FullName, pluginID));
			// A plugin that registers no name is shown by its ID.
			if (String.IsNullOrEmpty(pluginName))
				pluginName = pluginID;
		}

		public IX3EditorPlugin CreatePlugin()
		{
			return m_descriptor.CreatePlugin();
		}

		public override Type GetUnderlyingType()
		{
			return m_descriptor.GetType();
		}

		public void RegisterAboutDialog(Type type)
		{
			aboutDialog = type;
		}

		public void RegisterSettingsPage(string path, string pageName)
		{
			Program.RegisterSettingsPage(path, pageName);
		}

		public void RegisterSettingsPage(string path, Type type)
		{
			Program.RegisterSettingsPage(path, type, this);
		}
	}

	internal class RegisteredPluginList : List<RegisteredPlugin>
	{
		public RegisteredPlugin this[string pluginID]
		{
			// Returns the first plugin whose ID matches without regard to case, or null when none
			// does.
			get { return Find(delegate(RegisteredPlugin p) { return String.Compare(p.pluginID, pluginID, true) == 0; }); }
		}
	}
}
