/*
 * Recognizes ship files by name and creates a new ShipView for each one. Its members are explicit
 * interface implementations.
 */
using System;
using System.IO;
using GALRALIX.X3E.TObjects;
using GALRALIX.X3E.ObjectProperties;

namespace GALRALIX.X3E.TFileEditor.Ships
{
	class ShipViewDecriptor : ITFileViewDescriptor
	{
		#region ITFileViewDescriptor Members

		bool ITFileViewDescriptor.CanLoadFile( string fileName )
		{
			// This runs before the ship match, so a name containing both Wrecks and TShips is
			// refused.
			if (MyString.Contains(Path.GetFileNameWithoutExtension(fileName), "Wrecks", true))
				return false;

			if ( MyString.Contains(Path.GetFileNameWithoutExtension(fileName), "TShips", true) )
				return true;

			return false;
		}

		#endregion
		ITFileViewInstance ITFileViewDescriptor.CreateInstance()
		{
			return new ShipView();
		}
	}
}
