/*
 * Describes what a plugin registers with the host: ID, feature flags, file lists, icon, name,
 * version, description, author, URLs and an about dialog.
 */
using System;

namespace GALRALIX.X3E
{
    public interface IX3PluginRegistration
    {
        string pluginID { get; set; }
        PluginFeatures features { get; set; }
        SupportedFiles supportedFiles { get; }
        AssociatedFiles associatedFiles { get; } 
        System.Drawing.Icon pluginIcon { get; set; }
        string pluginName { get; set; }
        Version pluginVersion { get; set; }
        string pluginDescription { get; set; }
        string pluginAuthor { get; set; }
        string pluginWebUrl { get; set; }
        UriList updateUrls { get; }

        void RegisterAboutDialog(Type type);
        /// <summary>
        /// A settings page is registered under a path, either by name or by type.
        /// </summary>
        void RegisterSettingsPage(string path, string pageName);
        void RegisterSettingsPage(string path, Type type);
    }
}
