/*
 * Lets the editor open bullet files: it accepts a file whose name, without extension, contains
 * "TBullets", and each instance is a new BulletView.
 */
using System;
using System.IO;
using GALRALIX.X3E;
using GALRALIX.X3E.TObjects;

namespace GALRALIX.X3E.TFileEditor
{
    class BulletViewDescriptor: ITFileViewDescriptor
    {
        public bool CanLoadFile(string fileName)
        {
            return MyString.Contains(Path.GetFileNameWithoutExtension(fileName), "TBullets", true);
        }

        public ITFileViewInstance CreateInstance()
        {
            return new BulletView();
        }
    }
}
