/*
 * Decodes an image stream with Pfim and copies its pixels into a new GDI+ bitmap of the matching
 * pixel format. Only 32-bit RGBA and 24-bit RGB results are accepted; any other format throws
 * NotSupportedException.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;

namespace GALRALIX.Drawing
{
	/// <summary>
	/// Loads DDS/TGA textures into bitmaps (decoded by the Pfim package).
	/// </summary>
	static class DevIL
	{
		public static Bitmap LoadBitmap(Stream stream)
		{
			using (Pfim.IImage image = Pfim.Pfim.FromStream(stream))
			{
				PixelFormat format;
				switch (image.Format)
				{
					case Pfim.ImageFormat.Rgba32: format = PixelFormat.Format32bppArgb; break;
					case Pfim.ImageFormat.Rgb24: format = PixelFormat.Format24bppRgb; break;
					default: throw new NotSupportedException(string.Format("Image format {0} is not supported.", image.Format));
				}

				Bitmap bitmap = new Bitmap(image.Width, image.Height, format);
				BitmapData data = bitmap.LockBits(new Rectangle(0, 0, image.Width, image.Height), ImageLockMode.WriteOnly, format);
				try
				{
					// Rows can be padded differently in the source and in the bitmap, so each row
					// is copied on its own, limited to the shorter stride. For example, a 10-pixel
					// 24-bit row with strides 30 and 32 copies 30 bytes.
					int rowLength = Math.Min(image.Stride, data.Stride);
					for (int y = 0; y < image.Height; y++)
					{
						Marshal.Copy(image.Data, y * image.Stride, new IntPtr(data.Scan0.ToInt64() + (long)y * data.Stride), rowLength);
					}
				}
				finally
				{
					// Unlocking in finally releases the lock even if a row copy throws.
					bitmap.UnlockBits(data);
				}
				return bitmap;
			}
		}
	}
}
