/*
 * Describes the job editor to the host: Register fills the registration record with its ID, Create
 * and Load features, names, accepted file types, icon, about dialog and update source, and each
 * CreatePlugin call returns a new MainWindow.
 */
using GALRALIX.X3E.JobEditor.Properties;

namespace GALRALIX.X3E.JobEditor
{
	public class JobEditorPlugin : IX3EditorPluginDescriptor
	{
		IX3EditorPlugin IX3EditorPluginDescriptor.CreatePlugin()
		{
			return new MainWindow();
		}

		void IX3EditorPluginDescriptor.Register (IX3PluginRegistration registration)
		{
			registration.pluginID = "JobEditor";
			registration.features = PluginFeatures.Create | PluginFeatures.Load;
			registration.pluginName = "Job Editor";
			registration.pluginDescription = "Can open Job files.";

			registration.supportedFiles.Add(new SupportedFileType("Text Job file", new string[] { ".txt" }));
			registration.supportedFiles.Add(new SupportedFileType("Compressed Job file", new string[] { ".pck" }));
			// Besides the .txt and .pck extension filters, the name hint Jobs goes on the same
			// supported-file list.
			registration.supportedFiles.fileNameHints.Add("Jobs");

			registration.pluginIcon = Properties.Resources.JobEditor;

			registration.RegisterAboutDialog(typeof(AboutDialog));

			registration.updateUrls.Add("updates.example/install/x3e2/updates/JobEditor.xml");
		}
	}
}
