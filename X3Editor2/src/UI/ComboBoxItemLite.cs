/*
 * Draws a combo box entry as a solid background and focus rectangle, then an optional image scaled
 * down to the row height with its aspect ratio kept, and then the text to the right of the image.
 * Measure reports no size of its own.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace GALRALIX.UI
{
    class ComboBoxItemLite : IComboboxBoxItem
    {
        public string text;
        public Image image;

        public ComboBoxItemLite()
        {
        }

        public ComboBoxItemLite(string text)
        {
            this.text = text;
            this.image = null;
        }

        #region Implementation of IComboboxBoxItem

        public virtual Size Measure()
        {
            return Size.Empty;
        }

        public virtual void Render(DrawItemEventArgs e)
        {
            using (var backBrush = new SolidBrush(e.BackColor))
            {
                using (var textBrush = new SolidBrush(e.ForeColor))
                {
                    e.Graphics.FillRectangle(backBrush, e.Bounds);
                    e.DrawFocusRectangle();

                    int imgWidth = 0;

                    if (this.image != null)
                    {
                        Size imgSize = new Size();
                        imgSize.Height = Math.Min(e.Bounds.Height, image.Height);
                        // Example: a 32x16 image in a 13-pixel-high row gets height 13, scale
                        // 0.8125 and width 26. An image shorter than the row keeps its size
                        // because the scale becomes 1.
                        float fScale = imgSize.Height / (float)image.Height;
                        imgSize.Width = (int)Math.Round(image.Width * fScale);

                        e.Graphics.DrawImage(image, new Rectangle(e.Bounds.Location, imgSize));
                        imgWidth = imgSize.Width;
                    }

                    // The text rectangle starts after the image, so with no image it spans the
                    // whole row.
                    Rectangle rc = e.Bounds;
                    rc.X += imgWidth;
                    rc.Width -= imgWidth;

                    e.Graphics.DrawString(this.text, e.Font, textBrush, rc, StringFormat.GenericDefault);

                }
            }
        }

        #endregion
    }
}
