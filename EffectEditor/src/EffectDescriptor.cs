/*
 * Registers the effect editor as a host plugin. It declares the editor feature, an identifier and
 * a description, plain `.txt` and compressed `.pck` file types, three file-name hints, and an
 * update location. When the host calls CreatePlugin, it receives a MainWindow as the plugin
 * instance.
 */
using GALRALIX.X2Core;

namespace GALRALIX.X3E.EffectEditor
{
    public class EffectDescriptor : IX3EditorPluginDescriptor
    {
        public void Register(IX3PluginRegistration registration)
        {
            registration.features = PluginFeatures.editor;
            registration.pluginID = "EffectEditor";
            registration.pluginDescription = "Can edit Effects, Particle3 and Dummies files.";
            registration.supportedFiles.Add(new SupportedFileType("Effect files - plain", ".txt"));
            registration.supportedFiles.Add(new SupportedFileType("Effect files - compressed", ".pck"));
            registration.supportedFiles.fileNameHints.Add("Particle.*");
            registration.supportedFiles.fileNameHints.Add("Effects");
            registration.supportedFiles.fileNameHints.Add("Dummies");
            registration.updateUrls.Add("updates.example/install/x3e2/updates/EffectEditor.xml");
        }

        /// <summary>
        /// Each call builds a new MainWindow, and nothing is cached, so every plugin instance has
        /// its own window.
        /// </summary>
        public IX3EditorPlugin CreatePlugin()
        {
            return new MainWindow();
        }
    }
}
