using System;
using System.Drawing;
using System.Windows.Forms;

namespace GALRALIX.UI
{
	/// <summary>
	/// Base of the owner-drawn views: paints its own border (with m_borderPen, or a sunken 3D edge when it is not
	/// set) around what the derived class paints, and takes the focus and key input.
	/// </summary>
	public class OwnerDrawControl : Control
	{
		private const int WM_PAINT = 0x000F;

		protected Pen m_borderPen;

		public OwnerDrawControl()
		{
			SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.ResizeRedraw | ControlStyles.Selectable, true);
			TabStop = true;
		}

		/// <summary>
		/// Width of the border the control paints inside its client area.
		/// </summary>
		protected int windowBorderWidth
		{
			// Pen width rounded up, e.g. 1.5 gives 2.
			get { return m_borderPen != null ? (int)Math.Ceiling(m_borderPen.Width) : SystemInformation.Border3DSize.Width; }
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			// A click takes the focus so key input reaches the control.
			if (!Focused)
				Focus();
			base.OnMouseDown(e);
		}

		protected override void WndProc(ref Message m)
		{
			// The border is drawn after the base painting so the derived class's drawing cannot
			// cover it.
			base.WndProc(ref m);
			if (m.Msg == WM_PAINT && IsHandleCreated)
			{
				using (Graphics gr = CreateGraphics())
				{
					Rectangle rect = ClientRectangle;
					if (m_borderPen != null)
						gr.DrawRectangle(m_borderPen, rect.X, rect.Y, rect.Width - 1, rect.Height - 1);
					else
						ControlPaint.DrawBorder3D(gr, rect, Border3DStyle.Sunken);
				}
			}
		}
	}
}
