/*
 * Matches files whose name, without its extension, contains TSpecial or TGates, and opens both
 * kinds in TSpecialView.
 */
using System;
using System.IO;

namespace GALRALIX.X3E.TFileEditor
{
	class SpecialViewDecriptor : ITFileViewDescriptor
	{
		public bool CanLoadFile(string fileName)
		{
			return MyString.Contains(Path.GetFileNameWithoutExtension(fileName), "TSpecial", true)
				|| MyString.Contains(Path.GetFileNameWithoutExtension(fileName), "TGates", true);
		}

		public ITFileViewInstance CreateInstance()
		{
			return new TSpecialView();
		}
	}
}
