using System.Drawing;
using System.Drawing.Imaging;

namespace GALRALIX.Drawing
{
    /// <summary>
    /// Interface that allows making a programm-based filter out of an image
    /// </summary>
    public class BitmapFilter
    {
        /// <summary>
        /// Receives the pixel position and may replace the colour in place through ref.
        /// </summary>
        public delegate void PixelHandler(Point position, ref Color color);

        /// <summary>
        /// Modifies the image based on the callback method.
        /// </summary>
        /// <param name="img">Source image.</param>
        /// <param name="callback">The method that will be called to modify the image.</param>
        /// <returns>Modified image.</returns>
        public static Bitmap Process(Image img, PixelHandler callback)
        {
            // Graphics.FromImage throws on indexed pixel formats, so indexed sources are redrawn
            // as 32bpp ARGB. Other formats are kept.
            PixelFormat format = (img.PixelFormat & PixelFormat.Indexed) != 0 ? PixelFormat.Format32bppArgb : img.PixelFormat;
            return Process(img, format, callback);
        }

        /// <summary>
        /// Modifies the image based on the callback method.
        /// </summary>
        /// <param name="img">Source image.</param>
        /// <param name="format">New bitmap format.</param>
        /// <param name="callback">The method that will be called to modify the image.</param>
        /// <returns>Modified image.</returns>
        public static Bitmap Process(Image img, PixelFormat format, PixelHandler callback)
        {
            Size sz = img.Size;
            Bitmap bmp = new Bitmap(sz.Width, sz.Height, format);

            Graphics target = Graphics.FromImage(bmp);
            Rectangle fit = new Rectangle(Point.Empty, sz);
            // Copies the source 1:1 in pixels, so the callback sees the original pixel at the same
            // coordinates.
            target.DrawImage(img, fit, fit, GraphicsUnit.Pixel);

            Color col;
            for (int y = 0; y < sz.Height; y++)
            {
                for (int x = 0; x < sz.Width; x++)
                {
                    // One GetPixel/SetPixel pair per pixel, row by row. The colour the callback
                    // leaves in col is written back at once.
                    col = bmp.GetPixel(x, y);
                    callback.Invoke(new Point(x, y), ref col);
                    bmp.SetPixel(x, y, col);
                }
            }

            // The source image is not disposed. The caller owns it as well as the returned bitmap.
            target.Dispose();
            return bmp;
        }
    }
}
