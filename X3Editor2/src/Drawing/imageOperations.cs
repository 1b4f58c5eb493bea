using System;
using System.Drawing;

namespace GALRALIX.Drawing
{
    /// <summary>
    /// Simple image operation class.
    /// </summary>
    public static class ImageOperations
    {
        /// <summary>
        /// Create a new bitmap by an icon with applying a background color according to the opacity channels.
        /// </summary>
        /// <param name="backColor">Background which will create on non-transparent locations.</param>
        /// <param name="source">Icon from which the pattern will be taken.</param>
        /// <returns>The new bitmap object after processing.</returns>
        public static Bitmap BlendImage(Color backColor, Icon source)
        {
            // ToBitmap gives a bitmap owned here, so it is disposed once BlendImage has copied it
            // into the separate result.
            Image img = source.ToBitmap();
            Bitmap result = BlendImage(backColor, img);
            img.Dispose();

            return result;
        }

        /// <summary>
        /// Create a new bitmap by an image with applying a background color according to the opacity channels.
        /// </summary>
        /// <param name="backColor">Background which will create on non-transparent locations.</param>
        /// <param name="source">Icon from which the pattern will be taken.</param>
        /// <returns>The new bitmap object after processing.</returns>
        public static Bitmap BlendImage(Color backColor, Image source)
        {
            Size sz = source.Size;
            // The result keeps the source pixel format, so the source must not use an indexed
            // format, because Graphics.FromImage rejects those.
            Bitmap result = new Bitmap(sz.Width, sz.Height, source.PixelFormat);

            Graphics target = Graphics.FromImage(result);

            SolidBrush bg = new SolidBrush(backColor);
            // The fill must come before DrawImage so the source is drawn over backColor. Fully
            // transparent pixels end up as backColor and partly transparent ones are mixed with
            // it.
            target.FillRectangle(bg, 0, 0, sz.Width, sz.Height);
            bg.Dispose();

            Rectangle fit = new Rectangle(Point.Empty, sz);
            // The same pixel rectangle is used as source and destination, so the image is copied
            // one to one without scaling for its resolution.
            target.DrawImage(source, fit, fit, GraphicsUnit.Pixel);

            target.Dispose();
            return result;
        }

        /// <summary>
        /// Converts an icon to an image.
        /// </summary>
        /// <param name="icon">Source icon.</param>
        /// <param name="size">The desired size when converting to an image.</param>
        /// <returns>New image after conversion.</returns>
        public static Image ImageFromIcon(Icon icon, Size size)
        {
            return ImageFromIcon(icon, size.Width, size.Height);
        }

        /// <summary>
        /// Converts an icon to an image.
        /// </summary>
        /// <param name="icon">Source icon.</param>
        /// <param name="width">The desired width when converting to an image.</param>
        /// <param name="height">The desired height when converting to an image.</param>
        /// <returns>New image after conversion.</returns>
        public static Image ImageFromIcon(Icon icon, int width, int height)
        {
            Icon ico = new Icon(icon, width, height);
            Image img = ico.ToBitmap();
            ico.Dispose();

            return img;
        }

        /// <summary>
        /// Gets the inverse color comparing the reference.
        /// </summary>
        /// <param name="referece">The color reference, that is taken to accurately inverse.</param>
        /// <param name="dark">The dark color.</param>
        /// <param name="light">The light color.</param>
        /// <returns>Inverse color to the reference.</returns>
        public static Color GetInverseColor(Color referece, Color dark, Color light)
        {
            // The weights 2, 5 and 1 sum to 8, so P runs from 0 to 2040 and 1024 sits near the
            // middle. Mid grey (128,128,128) gives exactly 1024 and returns light; white gives
            // 2040 and returns dark.
            int P = referece.R * 2 + referece.G * 5 + referece.B;

            return (P <= 1024) ? light : dark;
        }
    }

    internal static class SafeColor
    {
        public static Color FromArgb(int r, int g, int b)
        {
            // Each channel is clamped to 0..255 because Color.FromArgb throws outside that range;
            // for example 300 becomes 255 and -5 becomes 0.
            r = Math.Max(0, Math.Min(255, r));
            g = Math.Max(0, Math.Min(255, g));
            b = Math.Max(0, Math.Min(255, b));

            return Color.FromArgb(r, g, b);
        }
    }
}
