/*
 * Recognizes laser files by name and creates a new LaserView for each one. Both members are
 * explicit interface implementations, reachable only through ITFileViewDescriptor.
 */
using System;
using System.IO;
using GALRALIX.X3E.TObjects;
using GALRALIX.X3E.ObjectProperties;

namespace GALRALIX.X3E.TFileEditor
{
	class LaserViewDecriptor : ITFileViewDescriptor
	{

		#region ITFileViewDescriptor Members

		bool ITFileViewDescriptor.CanLoadFile( string fileName )
		{
			if ( MyString.Contains(Path.GetFileNameWithoutExtension(fileName), "TLaser", true) )
				return true;

			return false;
		}

		#endregion
		ITFileViewInstance ITFileViewDescriptor.CreateInstance()
		{
			return new LaserView();
		}
	}
}
