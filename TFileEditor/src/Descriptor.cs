/*
 * Describes the T file editor plugin to the host. Register fills in the plugin's identity, its
 * create and edit features, the text (.txt) and compressed (.pck) file types, a "T" file name
 * hint, an icon, an about dialog and an update list. CreatePlugin returns a new MainWindow on
 * every call, so the host gets a separate editor window for each plugin instance it asks for.
 */
using System.IO;

namespace GALRALIX.X3E.TFileEditor {
	public class TFileEditorDescriptor : IX3EditorPluginDescriptor
	{
		#region IX3EditorPluginDescriptor Members

		void IX3EditorPluginDescriptor.Register(IX3PluginRegistration registration)
		{
			registration.pluginID = "TFileEditor";
			registration.features = PluginFeatures.CreateFile | PluginFeatures.EditFile;
			registration.pluginName = "T File Editor";
			registration.pluginDescription = "Can open and edit T files (located in 'types' directory).";
			registration.supportedFiles.Add(new SupportedFileType("Text T file", ".txt"));
			registration.supportedFiles.Add(new SupportedFileType("Compressed T file", ".pck"));
			// Name hint that goes with the two file types registered above; the host is given the
			// string "T" as it stands.
			registration.supportedFiles.fileNameHints.Add("T");
			registration.pluginIcon = Properties.Resources.TEditor;
			registration.RegisterAboutDialog(typeof(AboutDialog));
			registration.updateUrls.Add("downloads.example/install/x3e2/updates/TFileEditor.xml");
		}

		IX3EditorPlugin IX3EditorPluginDescriptor.CreatePlugin()
		{
			return new MainWindow();
		}

		#endregion
	}
}
