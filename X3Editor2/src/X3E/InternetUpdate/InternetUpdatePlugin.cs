/*
 * Describes the program update plugin. Register sets its ID, name and description, marks it as
 * single-instance and adds the InternetUpdate settings page. CreatePlugin returns a new
 * UpdateWindow on each call.
 */
namespace GALRALIX.X3E.InternetUpdate
{
    class UpdateWindowPluginDescriptor : IX3EditorPluginDescriptor
    {
        void IX3EditorPluginDescriptor.Register(IX3PluginRegistration registration)
        {
            registration.pluginID = "UpdateWindow";
            registration.pluginName = "Program update";
            registration.pluginDescription = "Displays program update status.";
            registration.features = PluginFeatures.singleInstance;

            registration.RegisterSettingsPage("InternetUpdate", typeof(InternetUpdateSettings));
        }

        IX3EditorPlugin IX3EditorPluginDescriptor.CreatePlugin()
        {
            return new UpdateWindow();
        }
    }
}
