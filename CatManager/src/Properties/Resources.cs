using System.Drawing;
using System.Resources;

namespace GALRALIX.X3E.CatManager.Properties
{
	/// <summary>
	/// The plugin's images (Properties/Resources.resx).
	/// </summary>
	internal static class Resources
	{
		static ResourceManager s_manager;

		internal static ResourceManager ResourceManager
		{
			get
			{
				// Created on first access; the name must match the embedded resource's manifest
				// name, or every lookup fails.
				if(s_manager == null)
					s_manager = new ResourceManager("GALRALIX.X3E.CatManager.Properties.Resources", typeof(Resources).Assembly);
				return s_manager;
			}
		}

		/// <summary>
		/// Each access fetches a fresh object; the cast fails if the resource is not an Icon.
		/// </summary>
		internal static Icon up					{ get { return (Icon)ResourceManager.GetObject("up"); } }
		internal static Icon folder_new			{ get { return (Icon)ResourceManager.GetObject("folder_new"); } }
		internal static Icon document_properties	{ get { return (Icon)ResourceManager.GetObject("document_properties"); } }
		internal static Icon CatManager			{ get { return (Icon)ResourceManager.GetObject("CatManager"); } }
	}
}
