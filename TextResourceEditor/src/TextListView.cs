using System;
using System.Drawing;
using System.Windows.Forms;
using GALRALIX.UI;
using GALRALIX;

namespace GALRALIX.X3E.TextResourceEditor
{
	/// <summary>ListView control that displays the text elements. This control displays
	/// two columns - left aligned ID, and left aligned possibly multi-line
	/// text. <see cref="MainWindow"/> handles most of its stuff.</summary>
	class TextListView : OwnerDrawListView
	{
		StringFormat m_fmt;

		public TextListView()
		{
			m_fmt = new StringFormat(StringFormat.GenericTypographic);
			this.GridLines = GridLineStyle.Horizontal;
		}

		protected override void OnMeasureItem(MeasureItemArgs args)
		{
			// Measuring at the last column's width makes the wrapping match the wrapping used when
			// painting.
			SizeF sz = args.Graphics.MeasureString(
				args.Item.SubItems[1].Text, this.Font,
				this.Columns[Columns.Count - 1].Width,
				m_fmt);
			// One extra pixel leaves room for the grid line at the bottom, and the height is never
			// less than one line.
			args.ItemHeight = Math.Max(
				(int)Math.Ceiling(sz.Height) + 1, this.itemLineHeight);
		}

		protected override void OnPaintItem(PaintItemEventArgs args)
		{
			// paint all columns but last
			int count = Math.Min(args.Item.SubItems.Count, Columns.Count);
			for (int i = 0; i < count-1; i++)
				this.PaintSubItemDefault(args, i);

			// paint last column - this one gets special treatment
			Rectangle rect = args.Rectangle;
			rect.X = Columns.Last.Rectangle.Left;
			rect.Width = Columns.Last.Rectangle.Width;
			// The last column always shows the second subitem.
			string str = args.Item.SubItems[1].Text;

			args.Graphics.DrawLine(this.GridPen,
				rect.Left, rect.Bottom - 1, rect.Right - 1, rect.Bottom - 1);

			if (args.Item.Selected)
				args.Graphics.FillRectangle(args.BackBrush, rect);

			if (this.Focused && args.Item.Focused)
				DrawFocusRectangle(args);

			// Drawing is skipped when the column has no width.
			if (rect.Width > 0)
				args.Graphics.DrawString(str, this.Font,
					args.TextBrush, rect, m_fmt);
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			ResizeLastColumn();
		}

		private void ResizeLastColumn()
		{
			// The last column fills whatever width the other columns leave in the items area.
			if (this.Columns.Count > 0)
				this.Columns[Columns.Count - 1].Width =
					this.ItemsAreaRectangle.Right -
					Columns[Columns.Count - 1].Rectangle.Left;
		}

		protected override void OnScrollBarVisibilityChange(bool visible)
		{
			// A scroll bar appearing or disappearing changes the items area, so the last column
			// must be resized again.
			ResizeLastColumn();
		}
	}
}
