/*
 * A FlowLayoutPanel that replaces the base layout for TopDown flow with its own vertical stacking
 * and, in every flow direction, raises its size to at least MinimumSize after layout.
 */
using System.Windows.Forms;
using System.Drawing;

namespace GALRALIX.X3E.UI
{
    public class MyFlowLayoutPanel : FlowLayoutPanel
    {
        protected override void OnLayout(LayoutEventArgs levent)
        {
            if (FlowDirection != FlowDirection.TopDown)
            {
                base.OnLayout(levent);
            }
            else
            {
                MyLayout();
            }

            Size sz = Size;
            if (sz.Width < MinimumSize.Width)
            {
                sz.Width = MinimumSize.Width;
            }
            if (sz.Height < MinimumSize.Height)
            {
                sz.Height = MinimumSize.Height;
            }
            Size = sz;
        }

        /// <summary>
        /// Stacks children from the top and stretches each to the client width less padding and
        /// margins: with ClientSize.Width 300, Padding 5 and margins 3, a child sits at X 8 with
        /// width 284. A Fill-docked child also stretches to the bottom.
        /// </summary>
        private void MyLayout()
        {
            Point pos = new Point(Padding.Left, Padding.Top);
            int width = ClientSize.Width;
            foreach (Control c in Controls)
            {
                pos.Y += c.Margin.Top;
                pos.X = Padding.Left + c.Margin.Left;
                c.Location = pos;

                c.Width = width - pos.X - c.Margin.Right - Padding.Right;
                if (c.Dock == DockStyle.Fill)
                {
                    c.Height = ClientSize.Height - c.Top - c.Margin.Bottom - Padding.Bottom;
                }
                // The child is laid out before its height is used to advance to the next position.
                c.PerformLayout(c, null);
                pos.Y += c.Height + c.Margin.Bottom;
            }
        }
    }
}
