/*
 * A label whose background is a linear gradient between StartColor and EndColor in the chosen
 * direction. The brush is tied to the current client rectangle. Every color, mode or size change
 * therefore disposes and rebuilds it and invalidates the control, and painting creates it if none
 * exists yet.
 */
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;

namespace GALRALIX.X3E.UI
{
    class GradientLabel : Label
    {
        /// <summary>
        /// Each of the three setters builds the brush from the current values of all three
        /// properties, so changes take effect at once.
        /// </summary>
        public LinearGradientMode FillMode
        {
            get { return m_fillMode; }
            set
            {
                m_fillMode = value;
                CreateBrush();
                Invalidate();
            }
        }

        public Color StartColor
        {
            get { return m_startColor; }
            set
            {
                m_startColor = value;
                CreateBrush();
                Invalidate();
            }
        }

        public Color EndColor 
        {
            get { return m_endColor; }
            set
            {
                m_endColor = value;
                CreateBrush();
                Invalidate();
            }
        }

        /// <summary>
        /// Redraw the brush when the form size changes.
        /// </summary>
        protected override void OnResize(System.EventArgs e)
        {
            CreateBrush();
            Invalidate();
            base.OnResize(e);
        }

        #region GDI Resources

        /// <summary>
        /// Create the gradient brush.
        /// </summary>
        private void CreateBrush()
        {
            if (m_gb != null)
                m_gb.Dispose();
            m_gb = new LinearGradientBrush(
                ClientRectangle,
                StartColor,
                EndColor,
                FillMode);
        }

        /// <summary>
        /// Free the resources held by GDI+.
        /// </summary>
        /// <param name="disposing">true if called directly.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && m_gb != null)
            {
                m_gb.Dispose();
                m_gb = null;
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Drawing Methods

        /// <summary>
        /// The whole background is replaced by the gradient, and the base background painting is
        /// not called.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            if (m_gb == null)
                CreateBrush();
            e.Graphics.FillRectangle(m_gb, ClientRectangle);
        }

        #endregion

        #region Private Member variables

        private LinearGradientMode m_fillMode;
        private Color m_startColor;
        private Color m_endColor;

        /// <summary>
        /// Owned by this control. It is disposed when replaced in CreateBrush and in Dispose, and
        /// OnPaintBackground recreates it on demand when it is null.
        /// </summary>
        private LinearGradientBrush m_gb;

        #endregion
    }
}
