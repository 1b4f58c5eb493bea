/*
 * Resizes the group box to fit its child controls on every layout pass, but only when AutoSize is
 * set.
 */
using System.Windows.Forms;
using System;

namespace GALRALIX.X3E.TFileEditor
{
    class AutoSizeGroupBox : GroupBox
    {
        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);

            UpdateHeight();
        }

        void UpdateHeight()
        {
            if (AutoSize)
            {
                Control lastVisibleControl = null;

                foreach (Control control in Controls)
                {
                    if (lastVisibleControl == null ||
                        control.Bottom > lastVisibleControl.Bottom)
                    {
                        lastVisibleControl = control;
                    }
                }

                // The lowest child sets the height: with Bottom 100, bottom margin 3 and bottom
                // padding 3, the height becomes 106. With no children only the padding counts, and
                // the 30-pixel floor below applies.
                int newHeight = (lastVisibleControl == null)
                    ? 0 : lastVisibleControl.Bottom + lastVisibleControl.Margin.Bottom;

                newHeight += Padding.Bottom;

                Height = Math.Max(30, newHeight);
            }
        }
    }
}
