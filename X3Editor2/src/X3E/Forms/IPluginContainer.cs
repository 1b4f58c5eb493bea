/*
 * Declares what a host offers plugin instances: creating one by plugin ID and reason, opening a
 * file, activating, closing, and refreshing its caption, tab name, menu and recent menu.
 */
namespace GALRALIX.X3E.Forms
{
    interface IPluginContainer
    {
        PrivatePluginInstance CreateInstance(string pluginID, CreateReason reason);
        void Close(PrivatePluginInstance pluginInstance);
        void UpdateCaption(PrivatePluginInstance pluginInstance);
        void UpdateTabName(PrivatePluginInstance pluginInstance);
        void UpdateMenu(PrivatePluginInstance pluginInstance);
        PrivatePluginInstance OpenFile(string fileName, string pluginID);
        void Activate(PrivatePluginInstance pluginInstance);
        void UpdateRecentMenu(PrivatePluginInstance pluginInstance);
    }
}
