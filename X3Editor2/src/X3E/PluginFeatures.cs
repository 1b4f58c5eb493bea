/*
 * Flag set describing what a plugin can do, with descriptor names mapped onto the same bits.
 */
using System;

namespace GALRALIX.X3E
{
    [Flags]
    public enum PluginFeatures
    {
        none = 0,
        open = 1,
        save = 2,
        /// <summary>
        /// openSave equals open | save (1 + 2), so it sets both bits.
        /// </summary>
        openSave = 3,
        menuInvoke = 4,
        singleInstance = 8,
        // names the plugin descriptors use
        Load = open,
        Save = save,
        SaveAs = save,
        Create = menuInvoke,
        CreateFile = menuInvoke,
        EditFile = openSave,
        Window = menuInvoke,
        File = openSave,
        editor = openSave
    }
}
