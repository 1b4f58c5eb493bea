/*
 * Pairs a plugin ID with a file extension for plugin file classes.
 */
namespace GALRALIX.X3E.Config
{
    internal interface IPluginFileClassInfo
    {
        string pluginID { get; set; }
        string extension { get; set; }
    }
}
