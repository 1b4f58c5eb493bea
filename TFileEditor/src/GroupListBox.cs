/*
 * Owner-drawn list box whose entries are a bold header line followed by indented, ellipsis-trimmed
 * sub-lines, with variable heights. OnMeasureItem sizes each entry and stores the header height
 * and sub-line height in fields. OnDrawItem then reuses the values stored by the most recent
 * measure call to step down through the lines. Enter with no modifier keys, or a double-click on a
 * selected entry, raises ItemActivated with that entry. Every object in Items must be a
 * GroupListBox.Item.
 */
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;

namespace GALRALIX.X3E.TFileEditor {
	class GroupListBox : ListBox
	{
		public delegate void ItemHandler(Item item);
		public event ItemHandler ItemActivated;

		private StringFormat m_headerFormat;
		private StringFormat m_itemFormat;
		/// <summary>
		/// Written by OnMeasureItem and read by OnDrawItem, so every entry is drawn with the
		/// heights of whichever entry was measured last.
		/// </summary>
		private int m_headerHeight;
		private int m_lineHeight;

		private SolidBrush m_headerTextBrush = new SolidBrush(SystemColors.WindowText);
		private SolidBrush m_itemTextBrush;

		public Font HeaderFont { get; set; }
		/// <summary>
		/// Replacing the colour disposes the old brush and creates a new one, because a SolidBrush
		/// stays bound to the colour it was built with.
		/// </summary>
		public Color HeaderColor
		{
			get { return m_headerTextBrush.Color; }
			set
			{
				m_headerTextBrush.Dispose();
				m_headerTextBrush = new SolidBrush(value);
			}
		}

		public GroupListBox()
		{
			// Turned off so the control's height is not snapped to whole entries, which suits
			// entries of differing heights.
			this.IntegralHeight = false;
			this.DrawMode = DrawMode.OwnerDrawVariable;
			m_headerFormat = new StringFormat(StringFormat.GenericTypographic);
			m_headerFormat.FormatFlags |= StringFormatFlags.NoWrap;
			m_itemFormat = new StringFormat(StringFormat.GenericTypographic);
			m_itemFormat.FormatFlags |= StringFormatFlags.NoWrap;
			m_itemFormat.Trimming = StringTrimming.EllipsisCharacter;
			HeaderFont = new Font(this.Font, FontStyle.Bold);
			m_itemTextBrush = new SolidBrush(this.ForeColor);

			this.DoubleBuffered = true;
		}

		/// <summary>
		/// Rebuilds the sub-line brush so later draws use the new colour; the null check covers a
		/// call made before the constructor has created the brush.
		/// </summary>
		protected override void OnForeColorChanged(System.EventArgs e)
		{
			if (m_itemTextBrush != null)
			{
				m_itemTextBrush.Dispose();
			}
			m_itemTextBrush = new SolidBrush(this.ForeColor);
			base.OnForeColorChanged(e);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (m_headerTextBrush != null)
				{
					m_headerTextBrush.Dispose();
				}
				if (m_itemTextBrush != null)
				{
					m_itemTextBrush.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Height is the header's measured height plus the rounded height of each sub-line, plus 10
		/// when there are sub-lines and 2 in every case. For example, a header of 15.4 and two
		/// sub-lines of 13 give 15.4 + 26 + 10 + 2 = 53.4, rounded up to 54. Width is the widest of
		/// the header and the sub-lines.
		/// </summary>
		protected override void OnMeasureItem(MeasureItemEventArgs e)
		{
			if (e.Index < 0 || e.Index >= this.Items.Count)
			{
				return;
			}
			Item item = this.Items[e.Index] as Item;
			if (item == null)
			{
				// Entries that are not Item objects cannot be measured, so they are rejected here
				// rather than drawn wrongly.
				throw new System.ArgumentException("Object in Items collection is not of type " + typeof(Item).FullName);
			}
			var size = e.Graphics.MeasureString(item.text, this.HeaderFont, int.MaxValue, m_headerFormat);
			m_headerHeight = (int)System.Math.Round(size.Height);

			foreach (string s in item.subItems)
			{
				SizeF szText = e.Graphics.MeasureString(s, this.Font, int.MaxValue, m_itemFormat);
				size.Width = System.Math.Max(size.Width, szText.Width);
				m_lineHeight = (int)System.Math.Round(szText.Height);
				size.Height += m_lineHeight;
			}

			if (item.subItems.Count > 0)
			{
				// Room for the 5-pixel gaps that OnDrawItem leaves above and below the sub-lines.
				size.Height += 10;
			}
			size.Height += 2;

			e.ItemWidth = (int)System.Math.Ceiling(size.Width);
			e.ItemHeight = (int)System.Math.Ceiling(size.Height);
		}

		protected override void OnDrawItem(DrawItemEventArgs e)
		{
			if (e.Index < 0 || e.Index >= this.Items.Count)
			{
				return;
			}
			var item = (Item)this.Items[e.Index];

			e.DrawBackground();
			e.DrawFocusRectangle();

			// A selected entry draws both its header and sub-lines in the system highlight text
			// colour so they stay readable on the selection background.
			var headerBrush = (e.State & DrawItemState.Selected) > 0 ? SystemBrushes.HighlightText : m_headerTextBrush;
			var itemBrush = (e.State & DrawItemState.Selected) > 0 ? SystemBrushes.HighlightText : m_itemTextBrush;

			var textRect = (Rectangle)e.Bounds;
			e.Graphics.DrawString(item.text, this.HeaderFont, headerBrush, textRect, m_headerFormat);
			// Moves below the header, plus the 2 pixels that OnMeasureItem reserves for every
			// entry.
			textRect.Y += m_headerHeight + 2;

			if (item.subItems.Count > 0)
			{
				textRect.Y += 5;
			}

			// Sub-lines are indented by the font size in points taken as pixels; an 8.25 pt font
			// gives an 8-pixel indent.
			int itemTextMargin = (int)this.Font.SizeInPoints;
			textRect.X += itemTextMargin;
			textRect.Width -= itemTextMargin;

			foreach (string s in item.subItems)
			{
				e.Graphics.DrawString(s, this.Font, itemBrush, textRect, m_itemFormat);
				textRect.Y += m_lineHeight;
			}

			if (item.subItems.Count > 0)
			{
				textRect.Y += 5;
			}
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			// Enter is marked handled whenever it has no modifier keys, even if nothing is
			// selected.
			if (e.KeyCode == Keys.Enter && e.Modifiers == Keys.None)
			{
				if (this.SelectedIndex != -1)
				{
					this.OnItemActivated((Item)this.Items[this.SelectedIndex]);
				}
				e.Handled = true;
			}
			base.OnKeyDown(e);
		}

		/// <summary>
		/// Fires ItemActivated for the selected entry; base.OnDoubleClick is not called, so the
		/// DoubleClick event itself is not raised.
		/// </summary>
		protected override void OnDoubleClick(System.EventArgs e)
		{
			if (this.SelectedIndex != -1)
			{
				this.OnItemActivated((Item)this.Items[this.SelectedIndex]);
			}
		}

		protected virtual void OnItemActivated(Item item)
		{
			if (ItemActivated != null)
			{
				ItemActivated(item);
			}
		}

		/// <summary>
		/// Hides ListBox.SelectedItem with a typed version; it returns null when nothing is
		/// selected.
		/// </summary>
		public Item SelectedItem
		{
			get
			{
				return (Item)base.SelectedItem;
			}
		}

		/// <summary>
		/// One list entry: text is the bold header, subItems are drawn beneath it in order, and tag
		/// carries caller data that the control does not use.
		/// </summary>
		public class Item
		{
			public string text;
			public object tag;
			public List<string> subItems = new List<string>();

			public Item() { }

			public Item(string text)
			{
				this.text = text;
			}
		}
	}
}
