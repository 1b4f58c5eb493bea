using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Windows.Forms;

namespace GALRALIX.X3E.StaticPlugins {
    class AboutPageDescriptor : IX3EditorPluginDescriptor {
        void IX3EditorPluginDescriptor.Register(IX3PluginRegistration registration) {
			registration.pluginID = "about";
            registration.pluginName = "About";
            registration.pluginDescription = "Displays information about plugins.";
            registration.features = PluginFeatures.singleInstance;
        }

		IX3EditorPlugin IX3EditorPluginDescriptor.CreatePlugin() {
			return new AboutPage();
        }
    }
}
