/*
 * Extends TabControl with events raised when a mouse button goes down or up over a tab header.
 * Each handler asks the native tab control, through the TCM_HITTEST message, which tab lies under
 * the pointer, and raises the event with that page before the base handler runs.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Runtime.InteropServices;

namespace GALRALIX.X3E.UI {
	/// <summary>
	/// TabControl class with event that fires when user clicks on tabpage header.
	/// </summary>
	class MyTabControl : TabControl {
		public delegate void TabClickLocationHandler(object sender, TabHeaderEventArgs e);

		public class TabHeaderEventArgs {
			public MouseButtons button;
			public Point      location;
			public TabPage    page;
			public TabHeaderEventArgs(MouseButtons buttons, Point pt, TabPage page) {
				this.button   = buttons;
				this.location = pt;
				this.page     = page;
			}
		}

		public event TabClickLocationHandler TabHeaderMouseUp;
		public event TabClickLocationHandler TabHeaderMouseDown;

		/// <summary>
		/// Passed by reference to the native control, so the field order must match the Win32
		/// TCHITTESTINFO: a point, then the hit flags that the control fills in.
		/// </summary>
		private struct TCHITTESTINFO {
			public Point    pt;
			public HitTestFlags flags;
			public TCHITTESTINFO(int x, int y){
				this.pt    = new Point(x, y);
				this.flags = HitTestFlags.nowhere;
			}
		}
		[Flags]
		private enum HitTestFlags {
			nowhere     = 0x0001,
			onItemIcon   = 0x0002,
			onItemLabel  = 0x0004,
			onItem      = (onItemIcon | onItemLabel),
		}


		[DllImport("user32.dll")]
		static extern int SendMessage(
			IntPtr hwnd, TabMessage msg, IntPtr wParam ,ref TCHITTESTINFO lParam);

		private enum TabMessage : int {
			TCM_HITTEST = 0x1300 + 13,
		}
		
		

		protected override void OnMouseUp(MouseEventArgs e) {
			if (this.TabPages.Count > 0) {
				TCHITTESTINFO hti = new TCHITTESTINFO(e.X, e.Y);
				int row = SendMessage(this.Handle, TabMessage.TCM_HITTEST, IntPtr.Zero, ref hti);
				// The message returns the tab index or -1; a hit counts only when the icon or
				// label bit is set, and the index then selects the page from TabPages.
				bool onItem = ((int)hti.flags & (int)HitTestFlags.onItem) > 0;

				if (row != -1 && onItem && TabHeaderMouseUp != null) {
					TabHeaderMouseUp(this, new TabHeaderEventArgs(e.Button, hti.pt, this.TabPages[row]));
				}
			}

			base.OnMouseUp(e);
		}

		protected override void OnMouseDown(MouseEventArgs e) {
			if (this.TabPages.Count > 0) {
				TCHITTESTINFO hti = new TCHITTESTINFO(e.X, e.Y);
				int row = SendMessage(this.Handle, TabMessage.TCM_HITTEST, IntPtr.Zero, ref hti);
				bool onItem = ((int)hti.flags & (int)HitTestFlags.onItem) > 0;

				if (row != -1 && onItem && TabHeaderMouseDown != null) {
					TabHeaderMouseDown(this, new TabHeaderEventArgs(e.Button, hti.pt, this.TabPages[row]));
				}
			}
			
			base.OnMouseDown(e);
		}
	}
}
