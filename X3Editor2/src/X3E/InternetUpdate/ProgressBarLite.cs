/*
 * Draws a horizontal progress bar with a bevelled filled part and an optional centred caption onto
 * a Graphics the caller supplies. Colours and font are set through public fields, then Init builds
 * the pens, brushes and format from them, so Init must run before Draw or Dispose. Setting
 * rectangle sizes two off-screen bitmaps that Draw renders the caption into in two colours. Draw
 * then joins them at the fill edge, so the text reads in the background colour over the filled
 * part and in window-text colour over the rest.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

using System.Windows.Forms;
namespace GALRALIX.X3E.InternetUpdate {
	internal class ProgressBarLite : IDisposable {
		public Color border, background, foreground;
		private Pen borderPen;
		
		private SolidBrush backBrush;

		public Font font; 
		public string text;

		/// <summary>
		/// Fraction of the bar to fill; Draw multiplies the width by it, so 0.25 of a 200-pixel bar
		/// fills 50 pixels.
		/// </summary>
		public float value;

		private SolidBrush foreBrush;

		private Pen lightPen, darkPen;
		private Rectangle m_rectangle;
		public Rectangle rectangle {
			get { return m_rectangle; } 
			set {
				// The default Rectangle is empty, so the first assignment always allocates the
				// buffers; later ones reallocate only when the size changes, and a move alone
				// keeps them.
				if (this.m_rectangle.Size != value.Size || this.m_rectangle.IsEmpty) {
					if (lightBuffer != null) {
						this.lightCanvas.Dispose();
						this.lightBuffer.Dispose();
					}
					if (this.darkBuffer != null) {
						this.darkCanvas.Dispose();
						this.darkBuffer.Dispose();
					}

					this.lightBuffer = new Bitmap(value.Width, value.Height, 
						System.Drawing.Imaging.PixelFormat.Format32bppArgb);
					this.darkBuffer = new Bitmap(value.Width, value.Height,
						System.Drawing.Imaging.PixelFormat.Format32bppArgb);

					this.lightCanvas = Graphics.FromImage(this.lightBuffer);
					this.darkCanvas = Graphics.FromImage(this.darkBuffer);
				}

				this.m_rectangle = value; 
			}
		}
		
		public void Init() {
			this.borderPen = new Pen(border, 1f);
			this.backBrush = new SolidBrush(this.background);
			this.foreBrush = new SolidBrush(this.foreground);

			// Bevel shades: each foreground channel is moved by 30 and clamped, so (20, 100, 250)
			// gives a dark pen of (0, 70, 220) and a light pen of (50, 130, 255).
			int diff = 30;
			Color c = Color.FromArgb(Math.Max(0, this.foreground.R - diff), 
				Math.Max(0, this.foreground.G - diff), Math.Max(0, this.foreground.B - diff));
			this.darkPen = new Pen(c, 1f);
			
			c = Color.FromArgb(Math.Min(255, this.foreground.R + diff), 
				Math.Min(255, this.foreground.G + diff), Math.Min(255, this.foreground.B + diff));
			this.lightPen = new Pen(c, 1f);

			this.m_format = StringFormat.GenericDefault;
			this.m_format.Alignment = StringAlignment.Center;
			this.m_format.LineAlignment = StringAlignment.Center;
		}

		public void Dispose() {
			this.borderPen.Dispose();
			this.backBrush.Dispose();
			this.foreBrush.Dispose();
			this.font.Dispose();

			
			this.lightPen.Dispose();
			this.darkPen.Dispose();
			if (this.darkCanvas != null) {
				this.darkCanvas.Dispose();
			}
			if (this.darkBuffer != null) {
				this.darkBuffer.Dispose();
			}
			if (this.lightCanvas != null) {
				this.lightCanvas.Dispose();
			}
			if (this.lightBuffer != null) {
				this.lightBuffer.Dispose();
			}
			
		}

		StringFormat m_format;
		Bitmap lightBuffer, darkBuffer;
		Graphics lightCanvas, darkCanvas;

		public void Draw(Graphics gr) {
			gr.FillRectangle(this.backBrush, this.rectangle);

			Rectangle rect = this.rectangle;
			rect.Width = (int)Math.Round(rect.Width * this.value);
			gr.FillRectangle(this.foreBrush, rect);

			gr.DrawRectangle(borderPen, this.rectangle);

			gr.DrawLine(lightPen, rect.Left + 1, rect.Top + 1, rect.Right - 1, rect.Top + 1);
			gr.DrawLine(lightPen, rect.Left + 1, rect.Top + 1, rect.Left + 1, rect.Bottom - 1);
			gr.DrawLine(darkPen, rect.Left + 2, rect.Bottom - 1, rect.Right - 1, rect.Bottom - 1);
			// The dark right edge is drawn only when the fill reaches the full width, so a partial
			// bar has no bevel at its moving edge.
			if (rect.Width >= this.rectangle.Width) {
				gr.DrawLine(darkPen, rect.Right - 1, rect.Top + 1, rect.Right - 1, rect.Bottom - 1);
			}

			if (string.IsNullOrEmpty(this.text)) {
				return;
			}

			lightCanvas.Clear(Color.Transparent);
			darkCanvas.Clear(Color.Transparent);

			Rectangle rectangle = new Rectangle(0, 0, this.rectangle.Width, 
				this.rectangle.Height);

			lightCanvas.DrawString(this.text, this.font, this.backBrush, 
				rectangle, this.m_format);
			
			darkCanvas.DrawString(this.text, this.font, 
				SystemBrushes.WindowText, 
				rectangle, m_format);

			// Copies the first rect.Width columns of the light caption, then the remaining columns
			// of the dark one from the fill edge on; with width 200 and 50 filled, columns 0 to 49
			// come from lightBuffer and 50 to 199 from darkBuffer.
			gr.DrawImage(this.lightBuffer, this.rectangle.Left, this.rectangle.Top,
				new Rectangle(0, 0, rect.Width, rect.Height),
				GraphicsUnit.Pixel);

			gr.DrawImage(this.darkBuffer, this.rectangle.Left + rect.Width, rect.Top,
				new Rectangle(rect.Width, 0, this.rectangle.Width - rect.Width,
					rect.Height), GraphicsUnit.Pixel);
		}

	}
}
