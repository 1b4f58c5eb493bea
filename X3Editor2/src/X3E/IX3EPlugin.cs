using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using GALRALIX.Data;
using GALRALIX.X2Core.Text;
using GALRALIX.X2Core.HFS;
using GALRALIX.X2Core.StringResources;
using GALRALIX.X3E.Config;

namespace GALRALIX.X3E
{
	/// <summary>
	/// Describes a component (the editor itself or a plugin).
	/// </summary>
	public interface IX3ComponentInfo
	{
		/// <summary>
		/// This is the identifier that PluginExists, CreatePlugin and OpenFile take as pluginID.
		/// </summary>
		string pluginID { get; }

		// should be 128 chars max
		string pluginName { get; }

		Version pluginVersion { get; }

		string pluginAuthor { get; }

		string pluginDescription { get; }

		/// <summary>
		/// Shown for the component wherever the editor lists it.
		/// </summary>
		Icon pluginIcon { get; }

		/// <summary>
		/// Feature flags that the host can test before using the component.
		/// </summary>
		PluginFeatures features { get; }

		//External plugins are those available from the loaded config files (typically from Plugins directory), telling
		//us where to get the DLL.
		//Builtin ones (like character editor) can not be accesses as external plugins.
		bool isInternal { get; }

		/// <summary>
		/// Addresses used to query for newer versions of the plugin.
		/// </summary>
		IEnumerable<Uri> updateUrls { get; }
	}

}
