/*
 * List view that draws a gray, centered message while it holds no items; the position is computed
 * on resize and reused when painting.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using GALRALIX.X3E;

namespace GALRALIX.X3E.BodCompiler
{
	internal class MyListView : GALRALIX.UI.ObjectListView
	{
		private string m_emptyMsg;
		private PointF m_emptyMsgPos;

		public
		string EmptyMessage
		{
			get { return m_emptyMsg; }
			// The position is only recomputed once a handle exists, because OnResize measures the
			// text through a Graphics made from Handle.
			set
			{
				m_emptyMsg = value;
				if (IsHandleCreated)
				{
					OnResize(EventArgs.Empty);
					Invalidate();
				}
			}
		}

		#region paint
		protected override
		void WndProc(ref Message m)
		{
			base.WndProc(ref m);
			// For this one message, OnPaint runs again after the base handling, so the message is
			// drawn over what the base control drew.
			if (m.Msg == 0xF)
			{
				using (Graphics gfx = Graphics.FromHwnd(Handle))
				{
					OnPaint(new PaintEventArgs(gfx, ClientRectangle));
				}
			}
		}

		protected override
		void OnResize(EventArgs e)
		{
			base.OnResize(e);

			using (Graphics gfx = Graphics.FromHwnd(Handle))
			{
				SizeF sz = gfx.MeasureString(this.EmptyMessage, this.Font);
				m_emptyMsgPos = new PointF(
					(Width - sz.Width) / 2,
					(Height - sz.Height) / 2
				);
			}
		}

		protected override
		void OnPaint(PaintEventArgs e)
		{
			if (Items.Count != 0) return;

			e.Graphics.DrawString(
				EmptyMessage,
				this.Font,
				SystemBrushes.GrayText,
				m_emptyMsgPos
			);
		}
		#endregion
	}
}
