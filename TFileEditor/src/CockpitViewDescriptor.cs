/*
 * Claims any file whose name without extension contains "TCockpits" in any letter case, and opens
 * it in a new CockpitView.
 */
using System.IO;

namespace GALRALIX.X3E.TFileEditor
{
	class CockpitViewDescriptor : ITFileViewDescriptor
	{
		public bool CanLoadFile(string fileName)
		{
			return MyString.Contains(Path.GetFileNameWithoutExtension(fileName), "TCockpits", true);
		}

		public ITFileViewInstance CreateInstance()
		{
			return new CockpitView();
		}
	}
}
