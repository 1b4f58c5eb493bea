using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using GALRALIX.X2Core.HFS;
using GALRALIX.X3E.Config;
using GALRALIX.X3E.Runtime;

namespace GALRALIX.X3E
{
	public interface IX3Editor
	{
		/// <summary>
		/// Plugin can subscribe to this, otherwise formeditors will not get notified.
		/// </summary>
		event Action GameDataChanged;

		/// <summary>
		/// This file system is shared by all plugins and does not belong to any one of them.
		/// </summary>
		Hfs fileSystem { get; }

		GALRALIX.X2Core.StringResources.Resources stringResources { get; }

		GALRALIX.X3E.TObjects.TFileRepository typeFiles { get; }

		/// <summary>
		/// General system settings.
		/// </summary>
		Settings settings { get; }

		IX3ComponentInfo editor { get; }

		//Includes editor itself
		IEnumerable<IX3ComponentInfo> components { get; }

		/// <summary>
		/// The plugin instance hosted by this editor.
		/// </summary>
		IPluginInstance plugin { get; }

		string tabName { get; set; }

		Icon tabIcon { get; set; }

		/// <summary>
		/// Sets the caption text displayed in the caption bar and in the taskbar of the host window.
		/// </summary>
		string caption { get; set; }

		/// <summary>
		/// Sets the menu of the document window. Set to null if no custom menu is needed.
		/// Note that if you want to merge with the host window's menu, you have to do it yourself.
		/// </summary>
		MenuStrip menu { set; }

		/// <summary>
		/// Sets ToolStrip of the host window.
		/// </summary>
		ToolStrip toolbar { set; }

		/// <summary>
		/// Sets status bar of the host window.
		/// </summary>
		StatusStrip statusbar { set; }

		bool visible { get; }

		/// <summary>
		/// This flag is settable so the plugin itself reports unsaved changes.
		/// </summary>
		bool dirty { get; set; }

		bool systemShuttingDown { get; }

		IX3Clipboard clipboard { get; }

		/// <summary>
		/// Returns the concrete PluginInstance, whereas OpenFile returns only the IPluginInstance
		/// interface.
		/// </summary>
		PluginInstance CreatePlugin(string pluginID);

		/// <summary>
		/// Check with this before CreatePlugin when the ID may not be registered.
		/// </summary>
		bool PluginExists(string pluginID);

		/// <summary>
		/// Opens a file and returns the controlling interface
		/// </summary>
		IPluginInstance OpenFile(string fileName);

		/// <summary>
		/// Opens a file with a specific plugin and returns the controlling interface
		/// </summary>
		IPluginInstance OpenFile(string fileName, string pluginID);

		void UpdateMenu();
		void Activate();

		//Records fileName to the list of recently opened files, so that X# Editor can show it on start-up page.
		void SetOpenedFile(string fileName, bool addToRecent);
	}

	public interface IX3EditorPlugin : IDisposable
	{
		void OnInstanceCreated(IX3Editor editor, CreateReason reason);
		void OnVisibilityChanged(bool visible);
		void OnClosing();
		/// <summary>
		/// The return value is passed back to the sender as is; args may hold any objects.
		/// </summary>
		object OnCommand(string senderID, string command, object[] args);
	}

	public interface IX3EditorDocumentPlugin : IX3EditorPlugin, IDisposable
	{
		void OpenFile(string fileName);
		/// <summary>
		/// The filter index is passed in together with the target name, so one plugin can save in
		/// more than one format.
		/// </summary>
		void SaveFile(string fileName, int filterIndex);
	}
}
