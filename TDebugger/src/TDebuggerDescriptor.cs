/*
 * Registers the TDebugger plugin with the editor host: window and file features, identity, a
 * settings page, accepted file extensions, an icon and an update manifest. CreatePlugin returns a
 * new MainWindow on each call.
 */
namespace GALRALIX.X3E.TDebugger {
    public class TDebuggerDescriptor : IX3EditorPluginDescriptor {

        public void Register(IX3PluginRegistration registration) {

            registration.features = PluginFeatures.Window | PluginFeatures.File;

            registration.pluginID = "TDebugger";
            registration.pluginName = "TDebugger";

			registration.pluginDescription = "Can display structure of any file (sort of...) using arbitrary structure definition.";

            // The settings path is derived from pluginID, giving "plugins/TDebugger".
            registration.RegisterSettingsPage(
                "plugins/" + registration.pluginID,
                typeof(SettingsPage)
            );

            registration.supportedFiles.Add(new SupportedFileType("Text files - plain", ".txt"));

            registration.supportedFiles.Add(new SupportedFileType("Text files - compressed", ".pck"));

			registration.pluginIcon = Properties.Resources.beatle;

            registration.updateUrls.Add("updates.example/install/x3e2/updates/TDebugger.xml");
        }

        public IX3EditorPlugin CreatePlugin() {
            return new MainWindow();
        }
    }
}
