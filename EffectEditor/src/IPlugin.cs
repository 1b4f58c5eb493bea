/*
 * Declares what an editor plugin must provide: opening and saving files, creating, pasting and
 * deleting objects, and reporting UI info. IPluginAmbient lets the plugin reach the editor and
 * report changed objects.
 */
using System;
using GALRALIX.X2Core.X2FD;

namespace GALRALIX.X3E.EffectEditor
{
    internal delegate string GetObjectGroupHandler(Object o);

    internal interface IPlugin
    {
        void OnObjectSelected(Object o);

        void Init(IPluginAmbient ambient);
        ObjectList Open(string fileName);
        void SaveFile(File file);

        bool CanPasteObject(object obj);
        void PasteObject(Object o, int where);
        Object CreateNewObject(int where);
        void DeleteObject(Object o);

        bool CanOpenFile(string fileName);

        UiInfo GetUIInfo();
    }

    internal interface IPluginAmbient
    {
        IX3Editor editor { get; }
        void ObjectChanged(Object obj);
    }
}
