/*
 * Registers the text resource editor plug-in with the host by giving its ID, description, icon,
 * load and save features, the .xml and .pck file types, file name hint patterns and an update
 * location. CreatePlugin returns a new MainWindow as the plug-in instance.
 */
using GALRALIX.X3E.TextResourceEditor.Properties;

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("X3Editor2.Tests")]

namespace GALRALIX.X3E.TextResourceEditor
{
	/// <summary>Text Resource Editor plug-in descriptor.</summary>
	public class TextResourceEditorDescriptor : IX3EditorPluginDescriptor
	{
		void IX3EditorPluginDescriptor.Register(IX3PluginRegistration registration)
		{
			registration.pluginID = "TextResourceEditor";
			registration.pluginDescription = "Can edit text resource files (XML).";
			registration.pluginIcon = Properties.Resources.Icon;
			registration.features = PluginFeatures.Load
				| PluginFeatures.Save
				| PluginFeatures.SaveAs;
			registration.supportedFiles.Add(new SupportedFileType(
				"XML Resource Files", ".xml"));
			registration.supportedFiles.Add(new SupportedFileType(
				"Compressed XML Resource Files", ".pck"));
			// Verbatim strings pass the backslashes to the host unescaped.
			registration.supportedFiles.fileNameHints.Add(@"\d-L\d");
			registration.supportedFiles.fileNameHints.Add(@"\d+");
			registration.updateUrls.Add("updates.example/install/x3e2/updates/TextResourceEditor.xml");
		}

		IX3EditorPlugin IX3EditorPluginDescriptor.CreatePlugin()
		{
			return new MainWindow();
		}
	}
}
