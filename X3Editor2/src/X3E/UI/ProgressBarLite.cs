/*
 * Draws a flat progress bar into a caller's Graphics at the rectangle last set: background, filled
 * part, border, a light and dark bevel on the filled part, and centered text. The text appears in
 * the background color over the filled part and in the window text color over the empty part. It
 * does this by drawing the text into two offscreen bitmaps and copying the left piece from one and
 * the right piece from the other. Pens and brushes are created only by the color setters, so all
 * three colors, the font and the rectangle must be set before Draw. Dispose releases all of them,
 * including the font.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using GALRALIX.Drawing;

namespace GALRALIX.X3E.UI
{
    public class ProgressBarLite : IDisposable
    {
        /// <summary>
        /// Fraction filled, used as a share of the rectangle width without clamping.
        /// </summary>
        public float value;

        /// <summary>
        /// Null or empty text skips the text pass.
        /// </summary>
        public string text;

        public Font font;

        private Pen lightPen;
        private Pen darkPen;

        Rectangle m_rectangle;
        StringFormat m_format;

        /// <summary>
        /// Same size as the rectangle and rebuilt by the rectangle setter.
        /// </summary>
        Bitmap lightBuffer, darkBuffer;
        Graphics lightCanvas, darkCanvas;

        public Color borderColor
        {
            get
            {
                return m_borderColor;
            }
            set
            {
                m_borderColor = value;
                // Replacing a color disposes the previous pen or brush, so the bar owns them.
                if(borderPen!=null)
                    borderPen.Dispose();
                borderPen = new Pen(value, 1);
            }
        }

        public Color backgroundColor
        {
            get
            {
                return m_backColor;
            }
            set
            {
                m_backColor = value;
                if (backBrush != null)
                    backBrush.Dispose();
                backBrush = new SolidBrush(value);
            }
        }

        public Color foregroundColor
        {
            get
            {
                return m_foreColor;
            }
            set
            {
                m_foreColor = value;
                if (foreBrush != null)
                    foreBrush.Dispose();
                foreBrush = new SolidBrush(value);
                // The bevel pens are the fill color shifted by 30 per channel. LightSlateGray
                // (119,136,153) gives a dark pen of (89,106,123) and a light pen of (149,166,183).
                const int offset = 30;

                Color c = SafeColor.FromArgb(foregroundColor.R - offset, foregroundColor.G - offset, foregroundColor.B - offset);
                if (darkPen != null)
                    darkPen.Dispose();
                darkPen = new Pen(c, 1);

                c = SafeColor.FromArgb(foregroundColor.R + offset, foregroundColor.G + offset, foregroundColor.B + offset);
                if (lightPen != null)
                    lightPen.Dispose();
                lightPen = new Pen(c, 1);
            }
        }

        public Rectangle rectangle
        {
            set
            {
                // Buffers are reallocated only on the first set or a size change. Moving the
                // rectangle just updates its position.
                if (m_rectangle.Size != value.Size || m_rectangle.IsEmpty)
                {
                    //delete the gdi objects
                    if (lightBuffer != null)
                    {
                        lightCanvas.Dispose();
                        lightBuffer.Dispose();
                    }
                    if (darkBuffer != null)
                    {
                        darkCanvas.Dispose();
                        darkBuffer.Dispose();
                    }

                    lightBuffer = new Bitmap(value.Width, value.Height, PixelFormat.Format32bppArgb);
                    darkBuffer = new Bitmap(value.Width, value.Height, PixelFormat.Format32bppArgb);
                    lightCanvas = Graphics.FromImage(lightBuffer);
                    darkCanvas = Graphics.FromImage(darkBuffer);
                }
                m_rectangle = value;
            }
            get
            {
                return m_rectangle;
            }
        }

        public ProgressBarLite()
        {
            // Centers the text both horizontally and vertically in the bar.
            m_format = StringFormat.GenericDefault;
            m_format.Alignment = StringAlignment.Center;
            m_format.LineAlignment = StringAlignment.Center;
        }

        #region Implementation of IDisposable

        public void Dispose()
        {
            borderPen.Dispose();
            backBrush.Dispose();
            foreBrush.Dispose();
            if (font != null)
                font.Dispose();

            lightPen.Dispose();
            darkPen.Dispose();

            // Remove gdi resources
            if (darkCanvas != null)
                darkCanvas.Dispose();
            if (darkBuffer != null)
                darkBuffer.Dispose();
            if (lightCanvas != null)
                lightCanvas.Dispose();
            if (lightBuffer != null)
                lightBuffer.Dispose();
        }

        #endregion

        #region Drawing

        public void Draw(Graphics gr)
        {
            gr.FillRectangle(backBrush, rectangle);

            Rectangle rcProg = rectangle;
            // Example: a value of 0.42 on a 169-pixel bar fills Round(70.98) = 71 pixels.
            rcProg.Width = (int)Math.Round(rcProg.Width * value);
            gr.FillRectangle(foreBrush, rcProg);


            //draw the drop-shadow
            gr.DrawRectangle(borderPen, rectangle);
            // Light lines run along the top and left of the filled part, and a dark line along its
            // bottom.
            gr.DrawLine(lightPen, rcProg.Left + 1, rcProg.Top + 1, rcProg.Right - 1, rcProg.Top + 1);
            gr.DrawLine(lightPen, rcProg.Left + 1, rcProg.Top + 1, rcProg.Left + 1, rcProg.Bottom - 1);

            gr.DrawLine(darkPen, rcProg.Left + 2, rcProg.Bottom - 1, rcProg.Right - 1, rcProg.Bottom - 1);
            // The right-hand dark edge is drawn only when the bar is full, so a partial fill has
            // no edge at its end.
            if (rcProg.Width >= rectangle.Width)
                gr.DrawLine(darkPen, rcProg.Right - 1, rcProg.Top + 1, rcProg.Right - 1, rcProg.Bottom - 1);

            //draw the text separately
            if (!string.IsNullOrEmpty(this.text))
            {
                // Clearing to transparent leaves only the glyphs to show when the buffers are
                // copied onto the bar.
                lightCanvas.Clear(Color.Transparent);
                darkCanvas.Clear(Color.Transparent);

                Rectangle rc = new Rectangle(0, 0, rectangle.Width, rectangle.Height);
                lightCanvas.DrawString(this.text, font, backBrush, rc, m_format);
                darkCanvas.DrawString(this.text, font, SystemBrushes.WindowText, rc, m_format);
                // The light-text copy covers x from 0 to the fill width and the dark-text copy
                // covers the rest, so the text color switches exactly at the fill edge.
                gr.DrawImage(lightBuffer, rectangle.Left, rectangle.Top, new Rectangle(0, 0, rcProg.Width, rcProg.Height), GraphicsUnit.Pixel);
                gr.DrawImage(darkBuffer, rectangle.Left + rcProg.Width, rcProg.Top, new Rectangle(rcProg.Width, 0, rectangle.Width - rcProg.Width, rcProg.Height), GraphicsUnit.Pixel);
            }
        }

        #endregion

        #region Color Properties

        private Color m_borderColor;
        private Color m_backColor;
        private Color m_foreColor;
        private Pen borderPen;
        private SolidBrush backBrush;
        private SolidBrush foreBrush;

        #endregion

    }

}
