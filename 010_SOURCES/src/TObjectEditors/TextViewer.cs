using System.Windows.Forms;

namespace GALRALIX.X3E.StaticPlugins
{
	class TextViewerDescriptor : IX3EditorPluginDescriptor
	{
		void IX3EditorPluginDescriptor.Register(IX3PluginRegistration registration)
		{
			registration.pluginID = "TextViewer";
			registration.features = PluginFeatures.openSave;
			registration.pluginName = "Text Viewer";
			registration.supportedFiles.Add(new SupportedFileType("Text files", new string[]{".txt"}));
			registration.pluginIcon = GALRALIX.Properties.Resources.TextViewer;
			registration.RegisterSettingsPage("plugins/TextViewer", typeof(TextViewerSettings));
			registration.pluginAuthor = "dallatec";
			registration.pluginDescription = "Can display file content as text.";
		}

		IX3EditorPlugin IX3EditorPluginDescriptor.CreatePlugin()
		{
			return new TextViewer();
		}
	}
}
