/*
 * Declares the list control's state and setup: the events, the traits object that turns bound
 * objects into rows, the three collections, and the child vertical scroll bar. It also holds the
 * fields that track scroll offset, focus, lazy measuring and the first-visible restore used by the
 * drawing and input code. The constructor builds the collections and text formats, then docks the
 * scroll bar along the right edge.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using System.Collections.Generic; // for List
using System.Windows.Forms.VisualStyles;

namespace GALRALIX.UI
{
	partial class OwnerDrawListView : OwnerDrawControl
	{
		#region Events
		public event EventHandler SelectedIndexChanged;
		/// <summary>
		/// Raised with the first selected item on Enter or double-click.
		/// </summary>
		public event ItemEventHandler ItemActivated;
		
		public delegate void ItemEventHandler(OwnerDrawListView.Item item);
		#endregion
		#region Members
		/// <summary>
		/// Must be set before objects other than Items are added, loaded or updated.
		/// </summary>
		public IOwnerDrawListViewTraits traits;
		
		private ColumnHeaders m_headers;
		
		private VScrollBar scrollBar;
		
		/// <summary>
		/// Scroll position in pixels, always set equal to the scroll bar value.
		/// </summary>
		private int m_offset;

		private OwnerDrawListView.Item m_focusedItem;

		private bool m_itemsMeasured;
		
		/// <summary>
		/// −1 means no restore is pending. The field starts at 0, so the first measuring pass that
		/// finds items scrolls to the top of the first one.
		/// </summary>
		private int m_firstVisibleItemIndex;
		private double m_firstVisibleOffset;
		#endregion
		#region Constructor
		public OwnerDrawListView()
		{
			m_headers = new ColumnHeaders(this);
			Items = new ItemList(this);
			SelectedItems = new SelectedItemList();
			
			DoubleBuffered = true;

			BackColor = SystemColors.Window;

			m_borderPen = new Pen(Color.FromArgb(255, 127, 157, 185), 1);

			// Header text is centred vertically and row text is top-aligned; both stay on one line
			// and are trimmed with an ellipsis.
			m_headerFormat = new StringFormat(StringFormatFlags.NoWrap);
			m_headerFormat.Trimming = StringTrimming.EllipsisCharacter;
			m_headerFormat.LineAlignment = StringAlignment.Center;

			m_itemFormat = new StringFormat(StringFormatFlags.NoWrap);
			m_itemFormat.Trimming = StringTrimming.EllipsisCharacter;
			m_itemFormat.LineAlignment = StringAlignment.Near;

			scrollBar = new VScrollBar();
			// Placed inside the window border and anchored so it follows resizes.
			scrollBar.Location = new Point(Width - scrollBar.Width - windowBorderWidth, windowBorderWidth);
			
			scrollBar.Height = Height - 2 * windowBorderWidth;
			scrollBar.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Right;
			
			scrollBar.Scroll += new ScrollEventHandler(scrollBar_Scroll);
			Controls.Add(scrollBar);
		}
		#endregion
		#region Properties
		public ColumnHeaders Columns { get { return m_headers; } }
		public ItemList Items { get; private set; }
		[Browsable(false)]
		public SelectedItemList SelectedItems { get; private set; }

		[DefaultValue(GridLineStyle.None)]
		public GridLineStyle GridLines
		{
			get { return m_gridStyle; }
			set
			{
				m_gridStyle = value;
				Invalidate();
			}
		}

		private GridLineStyle m_gridStyle;
		
		protected System.Drawing.Pen GridPen
		{
		get
		{
			return Pens.LightGray;
		}
		}

		[Browsable(false)]
		public override string Text
		{
		get
		{
			return base.Text;
		}
		set
		{
			base.Text = value;
		}
		}
		
		[Browsable(false)]
		public Item FocusedItem
		{
			get { return m_focusedItem; }
			set
			{
				m_focusedItem = value;

				Invalidate();
			}
		}
		#endregion

		void AssertTraits()
		{
			if(traits == null)
				throw new ArgumentNullException("Traits", "Traits are not set.");
		}
		
		/// <summary>
		/// Band at the top of the client area, full client width, with zero height until the first
		/// paint measures the font.
		/// </summary>
		private Rectangle headerRectangle
		{
			get
			{
				Rectangle rect = ClientRectangle;
				rect.Height = m_headerLineHeight;
				return rect;
			}
		}
	}
}
