/*
 * Accepts files whose name without extension contains "TWare", as tested by MyString.Contains, and
 * creates a new WareView for each instance.
 */
using System.IO;

namespace GALRALIX.X3E.TFileEditor
{
    // view descriptore class
    internal class WareViewDecriptor : ITFileViewDescriptor
    {
        #region ITFileViewDescriptor
        public bool CanLoadFile(string fileName)
        {
            return MyString.Contains(Path.GetFileNameWithoutExtension(fileName), "TWare", true);
        }

        public ITFileViewInstance CreateInstance()
        {
            return new WareView();
        } 
        #endregion
    }
}
