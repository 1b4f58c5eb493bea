/*
 * Draws an etched horizontal rule through the vertical middle of a label instead of its text.
 */
using System.Windows.Forms;
using System.Drawing;

namespace GALRALIX.X3E.UI
{
	public class HorizontalLine : Label
	{
		#region Control isualization

		protected override void OnCreateControl()
		{
			base.OnCreateControl();
			SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint, true);
		}

		/// <summary>
		/// base.OnPaint is not called, so the label text is not drawn. With visual styles, a
		/// group-box edge is drawn along the bottom of the upper half; otherwise a dark line with a
		/// window-coloured line one pixel below gives the etched look.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			var bounds = ClientRectangle;
			var middle = bounds.Height/2;
			if (Application.RenderWithVisualStyles)
			{
				var groupBox = new System.Windows.Forms.VisualStyles.VisualStyleRenderer(System.Windows.Forms.VisualStyles.VisualStyleElement.Button.GroupBox.Normal);
				bounds.Height = middle;
				groupBox.DrawEdge(e.Graphics, bounds, System.Windows.Forms.VisualStyles.Edges.Bottom, System.Windows.Forms.VisualStyles.EdgeStyle.Raised, System.Windows.Forms.VisualStyles.EdgeEffects.Soft);
			}
			else
			{
				e.Graphics.DrawLine(SystemPens.ControlDark, bounds.Left, middle, bounds.Right, middle);
				e.Graphics.DrawLine(SystemPens.Window, bounds.Left, middle + 1, bounds.Right, middle + 1);
			}
		}

		#endregion
	}
}
