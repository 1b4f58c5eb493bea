/*
 * Stacks child controls in a single full-width column when the flow direction is top-down, and
 * uses the stock flow layout for other directions. After either layout it enlarges its own size to
 * at least MinimumSize.
 */
using System.Drawing;
using System.Windows.Forms;

namespace GALRALIX.X3E.TFileEditor
{
    class MyFlowLayoutPanel : FlowLayoutPanel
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

            Size size = Size;

            if (size.Width < MinimumSize.Width)
            {
                size.Width = MinimumSize.Width;
            }

            if (size.Height < MinimumSize.Height)
            {
                size.Height = MinimumSize.Height;
            }

            Size = size;
        }

        void MyLayout()
        {
            Point position = new Point(Padding.Left, Padding.Top);
            int maxWidth = ClientSize.Width;

            foreach (Control control in Controls)
            {
                position.Y += control.Margin.Top;

                position.X = Padding.Left + control.Margin.Left;
                control.Location = position;
                // For a client width of 200 with paddings and margins of 3, X is 6 and the width
                // is 200 - 6 - 3 - 3 = 188.
                control.Width = maxWidth - position.X - control.Margin.Right - Padding.Right;

                if (control.Dock == DockStyle.Fill)
                {
                    // A Fill-docked child takes the remaining client height below its top.
                    control.Height = ClientSize.Height - control.Top - control.Margin.Bottom - Padding.Bottom;
                }

                // Laying the child out here lets it settle its own height before that height moves
                // the cursor down.
                control.PerformLayout(control, null);

                position.Y += control.Height + control.Margin.Bottom;
            }
        }
    }
}
