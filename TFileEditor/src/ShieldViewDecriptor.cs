/*
 * Claims files whose name contains "TShields" and opens each one in a new ShieldView.
 */
using System;
using GALRALIX.X3E.TObjects;
using System.IO;
namespace GALRALIX.X3E.TFileEditor
{
    class ShieldViewDecriptor : ITFileViewDescriptor
    {
        bool ITFileViewDescriptor.CanLoadFile(string fileName)
        {
            // The folder and extension are stripped, so only the bare file name is tested.
            return MyString.Contains(Path.GetFileNameWithoutExtension(fileName)
                , "TShields", true);
        }

        ITFileViewInstance ITFileViewDescriptor.CreateInstance()
        {
            return new ShieldView();
        }
    }
}
