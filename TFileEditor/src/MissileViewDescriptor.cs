/*
 * Matches missile files by name and creates a new MissileView for each request.
 */
using System;
using System.IO;
using GALRALIX.X3E.TObjects;
using GALRALIX.X3E.ObjectProperties;

namespace GALRALIX.X3E.TFileEditor
{
	class MissileViewDescriptor : ITFileViewDescriptor
	{
		public bool CanLoadFile( string fileName )
		{ 
			// Only the base name counts, because the folder and extension are stripped first.
			if (MyString.Contains(Path.GetFileNameWithoutExtension(fileName), "TMissiles", true))
				return true;

			return false;
		}

		public ITFileViewInstance CreateInstance()
		{
			return new MissileView();
		}
	}
}
