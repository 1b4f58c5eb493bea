using System;
using System.Windows.Forms;
using GALRALIX.X2Core.HFS;

namespace GALRALIX.X3E.CatManager
{
	/// <summary>
	/// The context menu about to open, to which others may add items, and the node it is for.
	/// </summary>
	internal class ContextMenuArgs : EventArgs
	{
		public ContextMenuStrip menu { get; private set; }
		public HfsNode node { get; private set; }

		public ContextMenuArgs(ContextMenuStrip menu, HfsNode node)
		{
			this.menu = menu;
			this.node = node;
		}
	}
}
