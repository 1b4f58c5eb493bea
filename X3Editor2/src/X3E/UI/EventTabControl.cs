/*
 * TabControl that raises TabHeaderMouseDown and TabHeaderMouseUp only when the pointer is over a
 * tab header, passing along the page that was hit. Hit testing sends TCM_HITTEST to the native
 * control on Windows and checks the tab rectangles under Mono.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Runtime.InteropServices;

namespace GALRALIX.X3E.UI {
	class EventTabControl : TabControl {
		/// <summary>
		/// Carries the button, the client coordinates and the tab page under the pointer.
		/// </summary>
		public class TabHeaderEventArgs : EventArgs {
			public MouseButtons button;
			public Point location;
			public TabPage page;
			public TabHeaderEventArgs(MouseButtons buttons, Point pt, TabPage page) {
				button = buttons;
				location = pt;
				this.page = page;
			}
		}
		public delegate void TabClickLocationHandler(object sender, TabHeaderEventArgs e);

		public event TabClickLocationHandler TabHeaderMouseUp;

		/// <summary>
		/// The header event is raised before the base call, so its handlers run ahead of ordinary
		/// MouseUp handlers.
		/// </summary>
		protected override void OnMouseUp(MouseEventArgs e) {
			TabPage page = HitTest(e.Location);
			if (page != null) {
				OnTabHeaderMouseUp(new TabHeaderEventArgs(e.Button, new Point(e.X, e.Y), page));
			}
			base.OnMouseUp(e);
		}

		protected virtual void OnTabHeaderMouseUp(TabHeaderEventArgs a) {
			if (TabHeaderMouseUp != null) {
				TabHeaderMouseUp(this, a);
			}
		}

		public event TabClickLocationHandler TabHeaderMouseDown;

		protected override void OnMouseDown(MouseEventArgs e) {
			TabPage page = HitTest(e.Location);
			if (page != null) {
				OnTabHeaderMouseDown(new TabHeaderEventArgs(e.Button, new Point(e.X, e.Y), page));
			}
			base.OnMouseDown(e);
		}

		protected virtual void OnTabHeaderMouseDown(TabHeaderEventArgs a) {
			if (TabHeaderMouseDown != null) {
				TabHeaderMouseDown(this, a);
			}
		}

		/// <summary>
		/// Sequential layout matching the native TCHITTESTINFO: a POINT of two ints, then the
		/// flags.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		private struct TCHITTESTINFO {
			public Point pt;
			public HitTestFlags flags;
			public TCHITTESTINFO(int x, int y) {
				pt = new Point(x, y);
				// Starts as nowhere; the control writes the actual hit result into this field.
				flags = HitTestFlags.nowhere;
			}
		}

		[DllImport("user32.dll", CharSet=CharSet.Auto)]
		private static extern int SendMessage(IntPtr hwnd, TabMessage msg, IntPtr wParam, ref TCHITTESTINFO lParam);

		public TabPage HitTest(Point pt) {
			return HitTest(pt.X, pt.Y);
		}
		/// <summary>
		/// Takes client coordinates and returns null when there are no tabs or the point is not on
		/// one.
		/// </summary>
		public TabPage HitTest(int x, int y) {
			if (TabPages.Count > 0 && Type.GetType("Mono.Runtime") != null) {
				//Mono's user32 SendMessage does nothing: hit-test the tab rectangles
				for (int i = 0; i < TabPages.Count; i++) {
					if (GetTabRect(i).Contains(x, y)) {
						return TabPages[i];
					}
				}
			}
			else if (TabPages.Count > 0) {
				TCHITTESTINFO tcHit = new TCHITTESTINFO(x, y);
				int ndx = SendMessage(Handle, TabMessage.TCM_HITTEST, IntPtr.Zero, ref tcHit);
				// A hit counts only if the icon or label flag is set; a valid index with only
				// nowhere set is rejected.
				if (ndx != -1 && (tcHit.flags & (HitTestFlags.onItem)) > 0) {
					return TabPages[ndx];
				}
			}
			return null;
		}

		[Flags]
		private enum HitTestFlags {
			nowhere = 0x0001,
			onItemIcon = 0x0002,
			onItemLabel = 0x0004,
			onItem = onItemIcon | onItemLabel,
		}

		private enum TabMessage : int {
			/// <summary>
			/// TCM_FIRST (0x1300) plus 13.
			/// </summary>
			TCM_HITTEST = (0x1300 + 13)
		}
	}
}
