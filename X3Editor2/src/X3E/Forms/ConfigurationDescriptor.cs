/*
 * Registers the settings window as a single-instance plugin under ConfigurationWindow's ID, with a
 * description built from the application's product name, and creates a new ConfigurationWindow on
 * each CreatePlugin call.
 */
namespace GALRALIX.X3E.Forms {
    using System.Windows.Forms;

    internal class ConfigurationDescriptor : IX3EditorPluginDescriptor {
        public void Register(IX3PluginRegistration registration) {
            registration.pluginID = ConfigurationWindow.PLUGIN_ID;
            registration.features = PluginFeatures.singleInstance;
            registration.pluginName = "Configuration";
            registration.pluginDescription = string.Format("Settings for {0}.", Application.ProductName);
        }

        public IX3EditorPlugin CreatePlugin() {
            return new ConfigurationWindow();
        }
    }
}
