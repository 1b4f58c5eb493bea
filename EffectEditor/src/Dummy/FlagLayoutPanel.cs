/*
 * Lays child controls out in columns, top to bottom, starting a new column to the right whenever
 * the next control would pass the bottom edge. On each layout, AutoSizingLayout first picks a
 * column count and resizes the panel when AutoSize is on and there are children, then MyLayout
 * places the children, and finally the size is raised to at least MinimumSize. Measure repeats
 * MyLayout's walk without moving any control and returns the extent the children cover.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace GALRALIX.X3E.EffectEditor.Dummy
{
    class FlagLayoutPanel : FlowLayoutPanel
    {
        protected override void OnLayout(LayoutEventArgs levent)
        {
            AutoSizingLayout();

            Size maxs = Size;

            if (maxs.Width < MinimumSize.Width)
                maxs.Width = MinimumSize.Width;
            if (maxs.Height < MinimumSize.Height)
                maxs.Height = MinimumSize.Height;
            
            Size = maxs;
        }

        private void MyLayout()
        {
            Point p = new Point(Padding.Left, Padding.Top);
            int baseLine = this.ClientSize.Height;
            int lineWidth = 0;

            foreach (Control c in Controls)
            {
                p.Y += c.Margin.Top;
                // Each child is resized to its preferred size, with the parent's display area as
                // the constraint, before its position is decided.
                c.Size = c.GetPreferredSize(Parent.DisplayRectangle.Size);

                // Wrap to a new column when the control would pass the client height. Example:
                // client height 100 and controls 40 high with no padding or margins give y = 0 and
                // 40, then the third control (80 + 40 = 120) moves to y = 0 in the next column.
                if (p.Y + c.Height > baseLine)
                {
                    p.Y = Padding.Top + c.Margin.Top;
                    p.X += lineWidth;
                    lineWidth = 0;
                }
                c.Location = new Point(p.X + c.Margin.Left, p.Y);
                p.Y += c.Height + c.Margin.Bottom;
                // The widest control in the current column, margins included, sets how far the
                // next column is shifted right.
                lineWidth = Math.Max(lineWidth, c.Width + c.Margin.Horizontal);
            }
        }

        private void AutoSizingLayout()
        {
            if (!AutoSize || Controls.Count == 0)
            {
                MyLayout();
                return;
            }

            Size avail = ClientSize;
            Size ctrlSize = Size.Empty;
            // find max ctrl size
            foreach (Control c in Controls)
            {
                c.Size = c.GetPreferredSize(avail);
                ctrlSize.Width = Math.Max(ctrlSize.Width, c.Width + c.Margin.Horizontal);
                ctrlSize.Height = Math.Max(ctrlSize.Height, c.Height + c.Margin.Vertical);
            }

            int colCount = 1;
            do
            {
                // Rows are the ceiling of count / colCount. Example: 5 controls of 100×20 give
                // ratio 100/100 = 1.0 for one column, then 60/200 = 0.3 for two columns, which
                // stops the loop at 2.
                int occH = ((Controls.Count + colCount - 1) / colCount) * ctrlSize.Height;
                int occW = colCount * ctrlSize.Width;
                float ratio = (float)occH / occW;

                if (ratio < 0.75F) break;
                colCount++;
            } while (colCount < Controls.Count);

            avail.Width = colCount * ctrlSize.Width;
            avail.Height = ((Controls.Count + colCount - 1) / colCount) * ctrlSize.Height;

            // The panel is resized before placement, so MyLayout wraps at the new client height.
            Size = avail;
            MyLayout();
        }

        public override Size GetPreferredSize(Size proposedSize)
        {
            // proposedSize is ignored and the current client size is measured instead.
            return Measure(ClientSize);
        }

        private Size Measure(Size availSize)
        {
            Point p = new Point(Padding.Left, Padding.Top);
            int baseLine = availSize.Height;
            int lineWidth = 0;
            Size occupied = Size.Empty;

            foreach (Control c in Controls)
            {
                p.Y += c.Margin.Top;
                // Like MyLayout, this resizes each child, but it never sets Location.
                c.Size = c.GetPreferredSize(Parent.DisplayRectangle.Size);

                if (p.Y + c.Height > baseLine)
                {
                    p.Y = Padding.Top + c.Margin.Top;
                    p.X += lineWidth;
                    lineWidth = 0;
                }
                p.Y += c.Height + c.Margin.Bottom;
                lineWidth = Math.Max(lineWidth, c.Width + c.Margin.Horizontal);

                // The right edge is taken from this control's column start, so a narrower control
                // later in a column does not shrink the result.
                occupied.Width = Math.Max(p.X + c.Width + c.Margin.Horizontal, occupied.Width);
                occupied.Height = Math.Max(p.Y, occupied.Height);
            }

            return occupied;
        }
    }
}
