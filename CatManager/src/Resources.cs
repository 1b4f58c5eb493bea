/*
 * Serves toolbar icons from the project resources through a MultiIconResourceManager, asking for
 * sizes 16 and 22 under fixed resource names. Each property get calls the manager again.
 */
using System.Resources;
using GALRALIX.Drawing;
using GALRALIX.Resources;

namespace GALRALIX.X3E.CatManager
{
	static class Resources
	{
		static MultiIconResourceManager manager = new MultiIconResourceManager(Properties.Resources.ResourceManager);

		private static MultiIcon LoadIcon(string name)
		{
			return manager.LoadIcon(name, new int[] { 16, 22 });
		}

		public static MultiIcon AddToCatalog		{ get { return LoadIcon("catalog_add"); } }
		public static MultiIcon ExtractFromCatalog	{ get { return LoadIcon("catalog_extract"); } }
		public static MultiIcon OpenCatalog			{ get { return LoadIcon("catalog_open"); } }
		public static MultiIcon NewCatalog			{ get { return LoadIcon("catalog_new"); } }
	}
}
