using System.Windows.Forms;
using System.Drawing;

namespace GALRALIX.UI
{
    /// <summary>
    /// Provides a label control that dynamically adjusts the size to content.
    /// </summary>
    public class WrappingLabel : Label
    {
        private StringFormat m_fmt;

        /// <summary>
        /// Constructor
        /// </summary>
        public WrappingLabel()
        {
            m_fmt = new StringFormat(StringFormat.GenericDefault);
        }

        /// <summary>
        /// Raises the Layout event.
        /// </summary>
        /// <param name="levent">A LayoutEventArgs that contains the event data.</param>
        protected override void OnLayout(LayoutEventArgs levent)
        {
            // Only a bounds change triggers re-measuring, so the height follows the current width;
            // all other layout reasons use the default handling.
            if (levent.AffectedProperty == "Bounds")
            {
                Size size = Measure();
                int height = size.Height + this.Padding.Vertical;
                // Only Height is specified, so the zero position and width arguments are ignored
                // and the width stays as set.
                SetBounds(0, 0, 0, height, BoundsSpecified.Height);
            }
            else
            {
                base.OnLayout(levent);
            }
        }

        private Size Measure()
        {
            Graphics g = CreateGraphics();
            // Passing Width as the layout width makes the text wrap. Size.Ceiling rounds up so the
            // last line is not clipped.
            SizeF sf = g.MeasureString(this.Text, this.Font, Width, m_fmt);
            g.Dispose();

            return Size.Ceiling(sf);
        }
    }
}
