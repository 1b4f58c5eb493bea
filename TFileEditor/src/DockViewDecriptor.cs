/*
 * Tells the editor whether a file name belongs to the dock view, and creates that view when asked.
 */
using System;
using System.IO;

namespace GALRALIX.X3E.TFileEditor
{
	class DockViewDecriptor : ITFileViewDescriptor
	{
		public bool CanLoadFile(string fileName)
		{
			// A name containing Wrecks is refused even if it also contains TDocks.
			if (MyString.Contains(Path.GetFileNameWithoutExtension(fileName), "Wrecks", true)) {
				return false;
			}
			return MyString.Contains(Path.GetFileNameWithoutExtension(fileName), "TDocks", true);
		}

		public ITFileViewInstance CreateInstance()
		{
			return new DockView();
		}
	}
}
