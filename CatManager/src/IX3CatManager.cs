/*
 * Contract for creating, opening and deleting catalogs by file name, with events that pass a
 * string.
 */
using System;

namespace GALRALIX.X3E.CatManager
{
	interface IX3CatManager
	{
		event Action<string> catalogCreated;
		event Action<string> catalogDeleted;

		IX3Editor editor { get; }

		string CreateCatalog(string fileName);
		void OpenCatalog(string fileName);
		void DeleteCatalog(string fileName);
	}
}
