/*
 * Panel with a caption strip along its top: a horizontal gradient, the Text in a small font, and a
 * 14 by 14 close image at the right that raises the Close event when clicked. Resizing repositions
 * the button, rebuilds the gradient brush and reruns a custom layout engine that stretches visible
 * children to full width and keeps them below the strip. Mouse move and down events go to the
 * button object, which tracks hover and press state, captures the mouse while hovered or pressed,
 * and repaints only its own area.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Layout;
using System.Drawing.Drawing2D;

namespace GALRALIX.X3E.UI {
	/// <summary>
	/// This control only works with panels docked to right hand side of tab-control
	/// </summary>
	public class CloseablePanel : ContainerControl {
		private System.ComponentModel.IContainer components;

		#region close button class
		private class CloseButton {
			public event EventHandler Click;

			private Image m_normalImg  = GALRALIX.Properties.Resources.small_close;
			private Image m_focusImg   = GALRALIX.Properties.Resources.small_close_focus;
			private Image m_clickedImg = GALRALIX.Properties.Resources.small_close_clicked;

			private enum State {
				none,
				focus,
				pressed,
			}


			public Control    parent;
			private State     m_state;
			public Point      position;
			private static readonly Size m_size = new Size(14, 14);
			public Size size {
				get { return m_size; }
			}
		

			public void Paint(Graphics gr) {
				Image img;
				if (m_state == State.focus) {
					img = m_focusImg;
				} else if (m_state == State.pressed) {
					img = m_clickedImg;
				} else {//none
					img = m_normalImg;
				}
				gr.DrawImage(img, this.position);
			}

			public Rectangle rectangle {
				get {
					return new Rectangle(this.position, this.size);
				}
			}

			public void MouseEvent(MouseEventArgs e) {
				bool inside = this.rectangle.Contains(e.Location);
				State newState;
				if (inside) {
					if (e.Button == MouseButtons.Left) {
						newState = State.pressed;
					} else {
						newState = State.focus;
					}
				} else {
					newState = State.none;
				}

				// The click fires on a change from pressed to hover, that is, on a later mouse
				// event inside the button with the left button no longer held; as only move and
				// down events arrive here, this is the first move after release.
				if (this.m_state == State.pressed && newState == State.focus 
					&& Click != null) 
				{
					Click(this, EventArgs.Empty);
				}

				bool redraw = newState != this.m_state;
				this.m_state = newState;
				// Holding capture while hovered or pressed keeps move events arriving after the
				// pointer leaves, so the state can drop back to none.
				this.parent.Capture = m_state != State.none;
				
				if (redraw) {
					this.parent.Invalidate(this.rectangle);
				}
			}
		}
		#endregion

		
		#region resize positions layout class
		private CloseablePanel.MyLayout m_layout;

		private class MyLayout : LayoutEngine {
			private ContainerControl m_owner;
			private int topPadding;
			public MyLayout(ContainerControl owner, int topPadding) {
				this.m_owner = owner;
				this.topPadding = topPadding;
			}
			public override bool Layout(object container, LayoutEventArgs layoutEventArgs) {
				Control ctrl = (Control)container;
				foreach (Control child in ctrl.Controls) {
					if (child.Visible) {
						// Every visible child is stretched to the container width; Fill-docked
						// ones also get the full height below the padding, and any other child
						// above the padding is moved down to it, keeping its size.
						child.Size = new Size(ctrl.Width, child.Height);
						if (child.Dock == DockStyle.Fill) {
							child.SetBounds(0, this.topPadding, ctrl.Width, ctrl.Height - 
								this.topPadding);
						}
						if (child.Top < topPadding) {
							child.SetBounds(0, this.topPadding, 0, 0, BoundsSpecified.Y);
						}
					}
				}
				// False tells the caller that the parent needs no further layout.
				return false;
			}
		}

		#endregion

	
		private CloseButton btnClose;
		public event EventHandler Close;
		private Font     captionFont;
		private Brush    backBrush;
		private StringFormat fmt;
		private Color    gradientStartColor;

		protected override void Dispose( bool disposing ) {
			if( disposing ) {
				if(components != null) {
					components.Dispose();
				}
				if (backBrush != null) {
					backBrush.Dispose();
				}
				if (captionFont != null) {
					captionFont.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		}
		#endregion


		public int captionHeight {
			get { return btnClose.size.Height; }
		}

		public CloseablePanel() {
			this.btnClose = new CloseablePanel.CloseButton();
			this.btnClose.parent = this;
			this.btnClose.Click += new EventHandler(btnClose_Click);
			this.InitializeComponent();
			this.captionFont = new Font(this.Font.FontFamily, 7f);
			this.fmt = new StringFormat();
			this.fmt.LineAlignment = StringAlignment.Center;
			this.fmt.Trimming = StringTrimming.EllipsisCharacter; 
			this.fmt.FormatFlags = StringFormatFlags.NoWrap;

			float gradFactor = 1.2f;
			this.gradientStartColor =  System.Drawing.SystemColors.Control;
			// Darkens the system control colour for the gradient's left end by dividing each
			// channel by 1.2, so 240 becomes 200.
			this.gradientStartColor = GALRALIX.Drawing.SafeColor.FromArgb((int)(
				this.gradientStartColor.R / gradFactor), (int)(this.gradientStartColor.G / gradFactor), 
				(int)(this.gradientStartColor.B / gradFactor));
		}

		private void btnClose_Click(object sender, EventArgs e) {
			if (this.Close != null) {
				this.Close(this, EventArgs.Empty);
			}
		}

		public override LayoutEngine LayoutEngine {
			get {
				if (this.m_layout == null) {
					// Built on first request with the button height as top padding, so children
					// start below the caption strip.
					this.m_layout = new CloseablePanel.MyLayout(this, this.btnClose.size.Height);
				}
				return m_layout;
			}
		}

		private Rectangle captionRectangle {
			get {
				// Ends where the close button begins, so the caption text and gradient never run
				// under it.
				return new Rectangle(Point.Empty, new Size(this.Width - btnClose.size.Width, 
					btnClose.size.Height));
			}
		}

		protected override void OnPaint(PaintEventArgs e) {
			Rectangle rect = this.captionRectangle;
			e.Graphics.FillRectangle(backBrush, rect);
	

			SizeF sz = e.Graphics.MeasureString(this.Text, this.captionFont, rect.Size, fmt);
			e.Graphics.DrawString(this.Text, this.captionFont, SystemBrushes.ControlText, rect, fmt);

			this.btnClose.Paint(e.Graphics);
		}

		protected override void OnResize(EventArgs e) {
			this.btnClose.position = new Point(this.Size.Width - btnClose.size.Width, 0);
			if (backBrush != null) {
				backBrush.Dispose();
			}

			Rectangle brushRect = this.captionRectangle;
			// LinearGradientBrush rejects a zero-width rectangle, so a panel no wider than the
			// button still gets a 1-pixel brush rectangle.
			brushRect.Width = Math.Max(1, brushRect.Width);
			this.backBrush = new LinearGradientBrush(brushRect, 
				gradientStartColor, System.Drawing.SystemColors.Control, 0f);
			// Layout is run directly because the children's widths follow the panel's width.
			this.LayoutEngine.Layout(this, null);
			this.Invalidate();
		}
		
		protected override void OnMouseMove(MouseEventArgs e) {
			base.OnMouseMove(e);
			this.btnClose.MouseEvent(e);
		}

		protected override void OnMouseDown(MouseEventArgs e) {
			base.OnMouseDown(e);
			this.btnClose.MouseEvent(e);
		}
	}
}
