/*
 * Displays EgoML text as rendered output with a vertical scroll bar. Setting Text parses it into a
 * document, seeds the document's font from the control's font, then computes and initializes
 * styles for every element. The document is then measured against the client width to size the
 * scroll bar. Painting shifts the document up by the scroll offset and renders it, while resizing
 * or becoming visible re-measures, which resets scrolling to the top.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using GALRALIX.UI;
using GALRALIX.X3E.TextResourceEditor.Renderer;

namespace GALRALIX.X3E.TextResourceEditor
{
	class RendererWindow : OwnerDrawControl
	{
		Document m_doc;
		VScrollBar vScrollBar;
		int m_scrollOffset;
		bool m_lastVisibleState;

		public RendererWindow()
		{
			vScrollBar = new VScrollBar();

			vScrollBar.SetBounds(
				this.Width - vScrollBar.Width - windowBorderWidth,
				windowBorderWidth,
				0,
				this.Height - 2 * windowBorderWidth,
				BoundsSpecified.X | BoundsSpecified.Y | BoundsSpecified.Height);
			vScrollBar.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Right;
			vScrollBar.Scroll += new ScrollEventHandler(vScrollBar_Scroll);
			this.Controls.Add(vScrollBar);
		}

		protected override void OnTextChanged(EventArgs e)
		{
			SetText(this.Text);
			base.Invalidate();
		}

		private void SetText(string text)
		{
			// The previous document is disposed before it is replaced, releasing its resources.
			if (this.m_doc != null) this.m_doc.Dispose();
			m_doc = EgoMLParser.Parse(text);

			// Set on the root before ApplyStyle, since Init reads the font family and size entries
			// from the computed styles.
			m_doc.style.SetProperty(StylePropertyNamePart.font,
				StylePropertyNamePart.family, this.Font.FontFamily.Name);
			m_doc.style.SetProperty(StylePropertyNamePart.font,
				StylePropertyNamePart.size, this.Font.Size);

			using (Graphics gr = this.CreateGraphics())
				ApplyStyle(gr, m_doc);

			MeasureDoc();
			base.Invalidate();
		}

		int scrollBarWidth
		{
			get { return vScrollBar.Visible ? vScrollBar.Width : 0; }
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (m_doc != null) this.m_doc.Dispose();
				this.m_doc = null;
			}
			base.Dispose(disposing);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			if (this.m_doc == null)
				return;

			Rectangle rect = this.ClientRectangle;
			e.Graphics.IntersectClip(rect);
			// Moving the rectangle up by the scroll offset, for example 120 pixels, makes the
			// document start 120 pixels above the client top.
			rect.Y -= this.m_scrollOffset;
			m_doc.offset = rect.Location;

			RenderArguments args = new RenderArguments();
			args.graphics = e.Graphics;
			m_doc.Render(args);
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			if (this.m_doc != null)
				MeasureDoc();
			base.Invalidate();
		}

		protected override void OnVisibleChanged(EventArgs e)
		{
			base.OnVisibleChanged(e);
			// Re-measures only when the control becomes visible, because MeasureDoc skips
			// measuring while the client area has no width or height.
			if (this.Visible && this.Visible != this.m_lastVisibleState)
				OnResize(EventArgs.Empty);
			this.m_lastVisibleState = this.Visible;
		}

		private void MeasureDoc()
		{
			Rectangle rect = this.ClientRectangle;
			rect.Width -= this.scrollBarWidth;

			// measuring with width 0 doesn't make any sense, and completely screws
			// up height computations in flow layouter
			if (rect.Width <= 0 || rect.Height <= 0)
				return;

			m_doc.offset = rect.Location;
			MeasureArguments args = new MeasureArguments();
			using (Graphics gr = this.CreateGraphics())
			{
				args.graphics = gr;
				args.width = rect.Width;
				m_doc.Measure(args);
			}

			// The scroll position goes back to the top, and the bar is enabled only when the
			// document is taller than one page, which is the client height.
			this.m_scrollOffset = 0;
			vScrollBar.Value = 0;
			vScrollBar.Maximum = m_doc.size.Height;
			vScrollBar.SmallChange = m_doc.computedStyle.lineHeight;
			vScrollBar.LargeChange = rect.Height;
			vScrollBar.Enabled = vScrollBar.Maximum > vScrollBar.LargeChange;
		}

		/// <summary>Applies style recursively for all elements.</summary>
		private void ApplyStyle(Graphics gr, Element elem)
		{
			Styler.ComputeStyle(elem);
			elem.computedStyle.Init(gr);
			foreach (Element child in elem.children)
				ApplyStyle(gr, child);
		}

		#region Scrolling

		void vScrollBar_Scroll(object sender, ScrollEventArgs e)
		{
			// without this, we would get an extra Invalidate when user escapes
			// from scrolling
			if (e.Type == ScrollEventType.EndScroll)
				return;

			this.m_scrollOffset = e.NewValue;
			Invalidate();
		}

		protected override void OnMouseWheel(MouseEventArgs e)
		{
			// Each wheel step moves two line heights against the sign of Delta, so rolling the
			// wheel up lowers the scroll value.
			int delta = (e.Delta > 0 ? vScrollBar.SmallChange : -vScrollBar.SmallChange);
			ScrollTo(vScrollBar.Value - 2 * delta);
		}

		void ScrollTo(int position)
		{ ScrollTo(position, true); }

		void ScrollTo(int position, bool invalidate)
		{
			// Clamps to the range 0 to Maximum - LargeChange + 1, the highest value the bar
			// reaches; for example, Maximum 1000 and LargeChange 300 allow values up to 701.
			vScrollBar.Value = Math.Max(0,
				Math.Min(vScrollBar.Maximum - vScrollBar.LargeChange + 1, position));
			this.m_scrollOffset = vScrollBar.Value;
			if (invalidate) base.Invalidate();
		}

		#endregion
	}
}
