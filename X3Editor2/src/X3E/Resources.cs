/*
 * Exposes editor icons as static properties, each loading a fixed resource name at sizes 16, 22
 * and 32 through one shared manager over the project resources.
 */
using GALRALIX.Resources;
using GALRALIX.Drawing;
using Res = GALRALIX.Properties.Resources;

namespace GALRALIX.X3E
{		
	public static class Resources
	{
		/// <summary>
		/// Initialized once with the class, so every property below shares this manager.
		/// </summary>
		private static MultiIconResourceManager manager = new MultiIconResourceManager(Res.ResourceManager);
		private static MultiIcon LoadIcon(string name)
		{
			// Every icon requests the same three sizes, with a new array built on each call.
			return manager.LoadIcon(name, new int[] { 16, 22, 32 });
		}
		
		public static MultiIcon Open
		{
			// Each read calls LoadIcon again, and this class keeps no loaded icon.
			get { return LoadIcon("document_open"); }
		}
		
		public static MultiIcon Save
		{
			get { return LoadIcon("media_floppy"); }
		}
		
		public static MultiIcon Copy
		{
			get { return LoadIcon("edit_copy"); }
		}
		
		public static MultiIcon Paste
		{
			get { return LoadIcon("edit_paste"); }
		}
		
		public static MultiIcon Find
		{
			get { return LoadIcon("edit_find"); }
		}
		
		public static MultiIcon NewDocument
		{
			get { return LoadIcon("document_new"); }
		}
		
		public static MultiIcon Delete
		{
			// Delete maps to the trash resource name.
			get { return LoadIcon("user_trash"); }
		}
		
		public static MultiIcon GoUp
		{
			get { return LoadIcon("go_up"); }
		}
		
		public static MultiIcon GoDown
		{
			get { return LoadIcon("go_down"); }
		}
		
		public static MultiIcon GoJump
		{
			get { return LoadIcon("go_jump"); }
		}
		
		public static MultiIcon ListAdd
		{
			get { return LoadIcon("list_add"); }
		}
		
		public static MultiIcon ListRemove
		{
			get { return LoadIcon("list_remove"); }
		}

		public static MultiIcon EditRename
		{
			get { return LoadIcon("edit_rename"); }
		}
	}
}
