// Stand-in for wyDay.Controls.SplitButton (an outside control no package registry serves):
// a Button that also opens a drop-down menu, SplitMenuStrip, from an arrow at its right edge.
using System.Drawing;
using System.Windows.Forms;

namespace wyDay.Controls {
	public class SplitButton : Button {
		const int SplitWidth = 18;
		ContextMenuStrip m_menu;

		public ContextMenuStrip SplitMenuStrip {
			get { return m_menu; }
			set { m_menu = value; Invalidate(); }
		}

		bool OverArrow(Point location) {
			return m_menu != null && location.X >= Width - SplitWidth;
		}

		protected override void OnMouseDown(MouseEventArgs e) {
			if (e.Button == MouseButtons.Left && OverArrow(e.Location)) {
				m_menu.Show(this, new Point(0, Height));
				return;
			}
			base.OnMouseDown(e);
		}

		protected override void OnClick(System.EventArgs e) {
			if (OverArrow(PointToClient(Cursor.Position)))
				return;
			base.OnClick(e);
		}

		protected override void OnPaint(PaintEventArgs e) {
			base.OnPaint(e);
			if (m_menu == null)
				return;
			int x = Width - SplitWidth;
			e.Graphics.DrawLine(SystemPens.ButtonShadow, x, 4, x, Height - 5);
			int cx = x + SplitWidth / 2, cy = Height / 2;
			e.Graphics.FillPolygon(SystemBrushes.ControlText, new[] { new Point(cx - 3, cy - 1), new Point(cx + 4, cy - 1), new Point(cx, cy + 3) });
		}
	}
}
