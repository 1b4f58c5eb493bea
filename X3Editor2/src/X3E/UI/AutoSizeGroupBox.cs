/*
 * A GroupBox that, when AutoSize is on, resizes itself after each layout to fit its children. The
 * height reaches the lowest child's bottom plus that child's bottom margin and the box's bottom
 * padding. The width does the same with the rightmost child, but only when AutomaticWidth is also
 * set. Both are raised to MinimumSize when smaller.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace GALRALIX.X3E.UI
{
    public class AutoSizeGroupBox : GroupBox
    {
        [DefaultValue(false)]
        public bool AutomaticWidth { get; set; }

        public AutoSizeGroupBox()
            : base()
        {
            AutomaticWidth = false;
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            if (AutoSize)
            {
                Size = new Size(
                    Math.Max(MinimumSize.Width, GetWidth()),
                    Math.Max(MinimumSize.Height, GetHeight()));
            }
        }

        private int GetHeight()
        {
            if (!AutoSize)
            {
                return Height;
            }

            Control bottom = null;
            foreach (Control c in Controls)
            {
                if (bottom == null || c.Bottom > bottom.Bottom)
                {
                    bottom = c;
                }
            }

            // A child with Bottom 120 and Margin.Bottom 3, plus Padding.Bottom 3, gives 126; with
            // no children only the padding remains.
            int height = bottom != null ? bottom.Bottom + bottom.Margin.Bottom : 0;
            height += Padding.Bottom;
            return height;
        }

        private int GetWidth()
        {
            if (!AutoSize || !AutomaticWidth)
            {
                // Without AutomaticWidth the current width is kept.
                return Width;
            }

            Control right = null;
            foreach (Control c in Controls)
            {
                if (right == null || c.Right > right.Right)
                {
                    right = c;
                }
            }

            int width = right != null ? right.Right + right.Margin.Right : 0;
            width += Padding.Right;
            return width;
        }
    }
}
