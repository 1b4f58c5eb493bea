/*
 * Draws and operates a custom list control: column headers painted with the current visual style
 * or with classic 3D borders, rows painted through an overridable per-item hook, column resizing
 * by dragging header edges, vertical scrolling through a child scroll bar, and keyboard and mouse
 * selection. Layout is lazy. The first paint measures the font's line height and lays out the
 * header columns. Any change that clears m_itemsMeasured makes the next paint remeasure every
 * item, renumber it, stack its rectangle and reset the scroll range. Item rectangles are kept in
 * document coordinates, and m_offset, the scroll bar value, is subtracted whenever they are drawn
 * or hit-tested. The nested collections report additions, removals, selection changes and
 * visibility requests back to the control, and BeginUpdate/EndUpdate merge the repaints requested
 * between them into one.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms.VisualStyles;

namespace GALRALIX.UI
{
	partial class OwnerDrawListView
	{
		/// <summary>
		/// Left inset in pixels for header and cell text, so the text does not touch the column
		/// edge.
		/// </summary>
		protected const int	COLUMN_PADDING_LEFT = 5;
		
		#region Painting
		/// <summary>
		/// One instance is reused for every row in a paint pass, with Item, Rectangle and both
		/// brushes replaced per row. Rectangle is already shifted by the scroll offset into client
		/// coordinates.
		/// </summary>
		public class PaintItemEventArgs
		{
			public Graphics Graphics { get; internal set; }
			public Item Item { get; internal set; }
			public Rectangle Rectangle { get; internal set; }
			public Brush BackBrush { get; internal set; }
			public Brush TextBrush { get; internal set; }
		}

		/// <summary>
		/// One instance is reused for every item; MeasureItems copies ItemHeight into Item.Height
		/// after each OnMeasureItem call.
		/// </summary>
		public class MeasureItemArgs
		{
			public Graphics Graphics { get; internal set; }
			public Item	Item { get; internal set; }
			public int ItemHeight { get; set; }
		}


		/// <summary>
		/// Stays zero until the first PaintHeader, so before then the header band has no height and
		/// the items area starts at the client top.
		/// </summary>
		private int m_headerLineHeight;
		private StringFormat m_headerFormat;
		private StringFormat m_itemFormat;
		
		/// <summary>
		/// Height of one text line in the control font. It is the default row height and the scroll
		/// bar's SmallChange.
		/// </summary>
		protected int itemLineHeight { get; private set; }
		
		/// <summary>
		/// Chooses themed or classic header drawing and the padding added to the header height.
		/// </summary>
		private bool xpHeaderStyle
		{
			get { return VisualStyleRenderer.IsSupported && VisualStyleRenderer.IsElementDefined(VisualStyleElement.Header.Item.Normal); }
		}
		
		/// <summary>
		/// With no columns, nothing is drawn beyond the base, and the one-time header measuring in
		/// PaintHeader does not run. The header must be painted first because it sets
		/// itemLineHeight and the column rectangles that item measuring and painting use.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			
			if(Columns.Count == 0) return;
			
			PaintHeader(e);
			PaintItems(e);
		}
		
		private void PaintHeader(PaintEventArgs e)
		{
			// One-time setup. If "X" measures 15.2 px high, itemLineHeight becomes 16 and the
			// header becomes 22 px (themed) or 19 px (classic). UpdateColumnHeaders runs only
			// after the height is known because each column rectangle copies headerRectangle.
			if(m_headerLineHeight == 0)
			{
				itemLineHeight = (int)Math.Ceiling(e.Graphics.MeasureString("X", Font).Height);
				
				m_headerLineHeight = itemLineHeight;
				
				if(xpHeaderStyle)
					m_headerLineHeight += 6;
				else
					m_headerLineHeight += 3;
				
				UpdateColumnHeaders();
			}
			
			Rectangle rect = headerRectangle;
			
			// The clip is saved so it can be restored; otherwise item painting would stay confined
			// to the header band.
			RectangleF oldClipBounds = e.Graphics.ClipBounds;
			
			e.Graphics.IntersectClip(rect);
			
			PaintHeaderBackground(e.Graphics, headerRectangle);
			
			foreach(ColumnHeader header in Columns)
				PaintHeader(e.Graphics, header);
			
			e.Graphics.SetClip(oldClipBounds);
		}
		
		private void PaintHeaderBackground(Graphics gr, Rectangle rect)
		{
			if(xpHeaderStyle)
			{
				rect.Width -= 1;
				gr.FillRectangle(SystemBrushes.ControlLight, rect);
				
				VisualStyleRenderer.IsElementDefined(VisualStyleElement.Header.ItemRight.Pressed);
			}
			else // XP visual style not available.
			{
				// Columns is non-empty here because OnPaint returns early otherwise. Only the
				// strip right of the last column is filled, since each column paints its own cell.
				// For example, a 400 px wide header with the last column ending at 250 gets a
				// filler at X 250 with width 150.
				ColumnHeader lastColumn = Columns.Last;
				rect.X = lastColumn.Rectangle.Right;
				rect.Width -= rect.Left;
				DrawHeaderOldStyle(gr, rect, true);
			}
		}
		
		private void PaintHeader(Graphics gr, ColumnHeader header)
		{
			// Same test as xpHeaderStyle, evaluated again for each column.
			if(VisualStyleRenderer.IsSupported && VisualStyleRenderer.IsElementDefined(VisualStyleElement.Header.Item.Normal))
				PaintHeaderVisStyle(gr, header);
			else
				PaintHeaderOldStyle(gr, header);
		}
		
		/// <summary>
		/// Fills the area, draws a raised 3D border on the bottom (and on the right unless
		/// noRight), then highlights the top and left edges. noRight is used for the filler after
		/// the last column, which has no right divider.
		/// </summary>
		private void DrawHeaderOldStyle(Graphics gr, Rectangle rect, bool noRight)
		{
			gr.FillRectangle(SystemBrushes.Control, rect);
			
			Border3DSide border3Dsides = Border3DSide.Bottom;
			
			if(!noRight)
				border3Dsides |= Border3DSide.Right;
			
			ControlPaint.DrawBorder3D(gr, rect, Border3DStyle.Raised, border3Dsides);
			
			gr.DrawLine(SystemPens.ControlLightLight, rect.Location, new Point(rect.Right - 2, rect.Top));
			gr.DrawLine(SystemPens.ControlLightLight, rect.Location, new Point(rect.Left, rect.Bottom - 2));
		}
		
		private void PaintHeaderOldStyle(Graphics gr, ColumnHeader header)
		{
			Rectangle rect = header.Rectangle;
			
			DrawHeaderOldStyle(gr, rect, false);
			
			rect.X += COLUMN_PADDING_LEFT;
			rect.Width -= COLUMN_PADDING_LEFT;
			
			gr.DrawString(header.Text, Font, SystemBrushes.WindowText, rect, m_headerFormat);
		}
		
		private void PaintHeaderVisStyle(Graphics gr, ColumnHeader header)
		{
			Rectangle rect = header.Rectangle;
			
			// The column under the mouse, tracked by MouseOverHeader, is drawn in the Hot state.
			// If the theme does not define Hot, Normal is used instead.
			VisualStyleElement element = header == m_hiliteColumn ? VisualStyleElement.Header.Item.Hot : VisualStyleElement.Header.Item.Normal;
			
			if(!VisualStyleRenderer.IsElementDefined(element))
				element = VisualStyleElement.Header.Item.Normal;
			
			
			VisualStyleRenderer visRend = new VisualStyleRenderer(element);
			
			visRend.DrawBackground(gr, rect);
			
			rect.X += COLUMN_PADDING_LEFT;
			rect.Width -= COLUMN_PADDING_LEFT;
			
			gr.DrawString(header.Text, Font, SystemBrushes.WindowText, rect, m_headerFormat);
		}
		

		#region Items
		/// <summary>
		/// By default every row is one text line tall. Overrides may set other heights, which
		/// MeasureItems stores in Item.Height and uses to stack the rows.
		/// </summary>
		protected virtual void OnMeasureItem(MeasureItemArgs args)
		{
			args.ItemHeight = itemLineHeight;
		}

		/// <summary>
		/// Client area below the header, narrowed by the scroll bar when it is shown. For example,
		/// a 300x200 client area with a 22 px header gives Y 22 and height 178, and a 17 px scroll
		/// bar reduces the width to 283.
		/// </summary>
		protected Rectangle ItemsAreaRectangle
		{
		get
		{
			int startY = headerRectangle.Bottom;
			
			Rectangle rect = ClientRectangle;
			
			rect.Height -= (startY - rect.Top);
			rect.Y = startY;
			
			if(scrollBar.Visible)
				rect.Width -= scrollBar.Width;
			
			return rect;
		}
		}
		
		private void PaintItems(PaintEventArgs e)
		{
			// Remeasures lazily. After a column resize, FindFirstVisible records which item was at
			// the top of the view and how far into it the view began. Once heights change, the
			// scroll position is rebuilt from the heights of the items before it plus that
			// fraction of its own height. For example, index 3 with fraction 0.5 and 16 px rows
			// gives 48 + 8 = 56.
			if(!m_itemsMeasured)
			{
				MeasureItems(e.Graphics);
				m_itemsMeasured = true;
				
				if(m_firstVisibleItemIndex >= 0 && Items.Count > 0)
				{
					int itemOffset = 0;
					
					// The recorded index can be past the end if items were removed, so it is
					// clamped to the last item's top.
					if(m_firstVisibleItemIndex >= Items.Count)
					{
						m_firstVisibleItemIndex = Items.Count - 1;
						m_firstVisibleOffset = 0;
					}
					
					foreach(Item item in Items)
						if(item.Index == m_firstVisibleItemIndex)
							break;
						else
							itemOffset += item.Height;
					
					// No invalidate here, because this already runs inside a paint.
					ScrollTo(itemOffset + (int)Math.Round(Items[m_firstVisibleItemIndex].Height * m_firstVisibleOffset), false);
					
					// Reset so the restore is applied once only.
					m_firstVisibleItemIndex = -1;
				}
			}
			
			// Confines rows to the area below the header and left of the scroll bar. The clip is
			// not restored afterwards.
			Rectangle clipRect = ItemsAreaRectangle;
			
			e.Graphics.IntersectClip(clipRect);
			
			PaintItemEventArgs args = new PaintItemEventArgs();
			
			args.Graphics = e.Graphics;
			
			Rectangle rect;
			
			// Rows are stacked in list order with increasing Y. Rows above the view are skipped,
			// and the loop stops at the first row that starts below it.
			foreach(Item item in Items)
			{
				rect = item.Rectangle;
				rect.Y -= m_offset;
				
				if(rect.IntersectsWith(clipRect))
				{
					args.Item = item;
					args.Rectangle = rect;
				
					// A selection in a focused control uses the Highlight colours. When the
					// control is unfocused, a selected row gets a Control-grey background with
					// normal text. This is why gaining or losing focus triggers a repaint.
					if(Focused)
					{
						args.TextBrush = item.Selected ? SystemBrushes.HighlightText : SystemBrushes.WindowText;
						args.BackBrush = item.Selected ? SystemBrushes.Highlight : SystemBrushes.Window;
					}
					else
					{
						args.TextBrush = SystemBrushes.WindowText;
						args.BackBrush = item.Selected ? SystemBrushes.Control : SystemBrushes.Window;
					}
					
					OnPaintItem(args);
				}
				else if(rect.Top > clipRect.Bottom)
					break;
			}
		}

		protected override void OnGotFocus(EventArgs e)
		{
			base.OnGotFocus(e);
			
			Invalidate();
		}

		protected override void OnLostFocus(EventArgs e)
		{
			base.OnLostFocus(e);
			
			Invalidate();
		}

		/// <summary>
		/// Override to custom-draw a row; the default draws each subitem as text in its column.
		/// </summary>
		protected virtual void OnPaintItem(PaintItemEventArgs e)
		{
			PaintItemDefault(e);
		}
		
		
		protected void PaintItemDefault(PaintItemEventArgs args)
		{
			// Draws only as many cells as there are both subitems and columns; any surplus on
			// either side is left blank.
			int count = Math.Min(args.Item.SubItems.Count, Columns.Count);
			
			for(int i = 0; i < count; i++)
				PaintSubItemDefault(args, i);
			
			if(Focused && args.Item.Focused)
				DrawFocusRectangle(args);
		}
		
		protected Brush ItemSelectionBrush
		{
		get
		{
			return SystemBrushes.Highlight;
		}
		}
		
		/// <summary>
		/// The cell is the row's vertical band crossed with the column's horizontal band, inset by
		/// the padding. Grid lines are drawn on the inset cell's bottom and right edges. Only
		/// selected rows are filled, because unselected rows show the control background.
		/// </summary>
		protected void PaintSubItemDefault(PaintItemEventArgs args, int subItemIndex)
		{
			Rectangle rect = args.Rectangle;
			Rectangle headerRect = Columns[subItemIndex].Rectangle;
			
			rect.X = headerRect.Left;
			rect.Width = Columns[subItemIndex].Rectangle.Width;
			
			rect.X += COLUMN_PADDING_LEFT;
			rect.Width -= COLUMN_PADDING_LEFT;
			
			if(GridLines.HasFlag(GridLineStyle.Horizontal))
				args.Graphics.DrawLine(GridPen, rect.Left, rect.Bottom - 1, rect.Right - 1, rect.Bottom - 1);

			if(GridLines.HasFlag(GridLineStyle.Vertical))
				args.Graphics.DrawLine(GridPen, rect.Right - 1, rect.Top, rect.Right - 1, rect.Bottom - 1);
			
			if(args.Item.Selected)
				args.Graphics.FillRectangle(args.BackBrush, rect);

			// Skips the text when the column is no wider than the padding; for example, a 3 px
			// column leaves a width of -2.
			if(rect.Width > 0)
				args.Graphics.DrawString(args.Item.SubItems[subItemIndex].Text, Font, args.TextBrush, rect, m_itemFormat);
		}
		#endregion
		#endregion
		
		#region Column grip / resize
		/// <summary>
		/// column is the column whose right edge is being hovered or dragged. gripDelta is the
		/// mouse X minus that edge at grab time, so the edge does not jump to the cursor. resizing
		/// is true while the left button drags a grip.
		/// </summary>
		private struct ColumnResizeState
		{
			public ColumnHeader column;
			public int gripDelta;
			public bool resizing;
		}
		
		private ColumnResizeState m_columnResizeState;
		
		private ColumnHeader m_hiliteColumn;
		
		protected override void OnMouseMove(MouseEventArgs e)
		{
			MouseOverHeader(e);
		}
		
		/// <summary>
		/// Lays the columns out left to right across the header band and renumbers them. Widths 100
		/// and 50 give X ranges 0–100 and 100–150. Any layout change forces a remeasure of the
		/// items and a repaint.
		/// </summary>
		private void UpdateColumnHeaders()
		{
			Rectangle rect = headerRectangle;
			
			int i = 0;
			
			foreach(ColumnHeader header in Columns)
			{
				rect.Width = header.Width;
				header.Rectangle = rect;
				rect.X += rect.Width;
				
				header.Index = i++;
			}
			
			m_itemsMeasured = false;
			
			Invalidate();
		}
		
		/// <summary>
		/// Handles both hover and dragging. The first block finds grips and the hovered column; the
		/// second block updates the highlight, mouse capture and the width being dragged.
		/// </summary>
		private void MouseOverHeader(MouseEventArgs e)
		{
			bool doInvalidate = false;
			Cursor cursor = Cursors.Default;
			ColumnHeader hiliteColumn = null;

			// When no drag is in progress, the grip from the previous move is forgotten and
			// detected again.
			if(m_columnResizeState.resizing == false)
				m_columnResizeState.column = null;
			
			{
				List<ColumnHeader> detectedGrips = new List<ColumnHeader>(2);
				
				Rectangle rect = headerRectangle;
				
				if(rect.Top <= e.Y && e.Y <= rect.Bottom)
					foreach(ColumnHeader header in Columns)
					{
						// A grip is within 6 px either side of a column's right edge. The column
						// containing the point is the hovered one.
						if(e.X > header.Rectangle.Right - 7 && e.X < header.Rectangle.Right + 7)
							detectedGrips.Add(header);
						
						{
							Rectangle tmpRect = header.Rectangle;
							
							if(tmpRect.Contains(e.Location))
							{
								hiliteColumn = header;
							}
						}
					}
				
				if(detectedGrips.Count > 0)
				{
					if(m_columnResizeState.resizing == false)
					{
						// When two edges are within reach (a narrow column), a pointer right of
						// the first edge picks the second column's grip.
						m_columnResizeState.gripDelta = e.X - detectedGrips[0].Rectangle.Right;
						
						if(detectedGrips.Count > 1)
							if(m_columnResizeState.gripDelta > 0)
								m_columnResizeState.column = detectedGrips[1];
						
						if(m_columnResizeState.column == null)
							m_columnResizeState.column = detectedGrips[0];
					}
					
					cursor = Cursors.VSplit;
				}
				
				Cursor = m_columnResizeState.resizing ? Cursors.VSplit : cursor;
			}
			
			// Make / replace / clear hilited
			{
				// A grip's column takes the highlight over the column actually under the pointer.
				if(m_columnResizeState.column != null)
					hiliteColumn = m_columnResizeState.column;
				
				bool resizing = e.Button == MouseButtons.Left && m_columnResizeState.column != null
				;
				
				// The mouse is captured while dragging, so the drag keeps working outside the
				// control.
				if(m_columnResizeState.resizing != resizing)
					Capture = resizing;
				
				if(hiliteColumn != m_hiliteColumn)
				{
					// The mouse is also captured while any column is highlighted, so the move that
					// leaves the control still arrives here and clears the highlight. Capture is
					// released only when nothing is highlighted and no drag is running.
					if(hiliteColumn != null)
						Capture = true;
					else if(resizing == false)
						Capture = false;
					
					m_hiliteColumn = hiliteColumn;
					doInvalidate = true;
				}
				
				m_columnResizeState.resizing = resizing;
				
				if(resizing)
				{
					// New width is the pointer X minus the column's left edge minus gripDelta,
					// never below 0. For example, with a left edge at 100 grabbed at 203 when the
					// right edge was at 200, the delta is 3; dragging to 253 gives a width of 150.
					// Setting Width re-lays out all columns.
					int size = Math.Max(
						0,
						(e.X - m_columnResizeState.column.Rectangle.Left) - m_columnResizeState.gripDelta
					);

					
					m_columnResizeState.column.Width = size;
					doInvalidate = true;
					
					m_itemsMeasured = false;
					
					// Records the top visible item now, so PaintItems can restore the scroll
					// position after rows are remeasured at the new width.
					FindFirstVisible();
				}
				
				if(doInvalidate)
					Invalidate();
			}
		}
		
		/// <summary>
		/// Walks the items with their current heights, starting at the area top minus the offset,
		/// and records the first one that overlaps the view. For example, with offset 40, top 22
		/// and 16 px rows, item 2 spans 14–30, so index 2 is stored with fraction (22−14)/16 = 0.5.
		/// PaintItems later turns that back into 32 + 8 = 40.
		/// </summary>
		private void FindFirstVisible()
		{
			m_firstVisibleItemIndex = -1;
			
			Rectangle clipRect = ItemsAreaRectangle;
			
			Rectangle r = clipRect;
			r.Y -= m_offset;
			
			foreach(Item item in Items)
			{
				r.Height = item.Height;
				
				if(r.IntersectsWith(clipRect))
				{
					m_firstVisibleOffset = (double)(clipRect.Top - r.Top) / r.Height;
					m_firstVisibleItemIndex = item.Index;
					break;
				}
				
				r.Y += r.Height;
			}
		}
		#endregion
		
		#region Items
		private void OnItemAdded(Item item)
		{
			// The first item added when nothing is focused becomes focused. The field is set
			// directly, which does not trigger its own repaint.
			if(FocusedItem == null)
				m_focusedItem = item;
			
			m_itemsMeasured = false;
			Invalidate();
		}
		
		internal void OnItemsCleared()
		{
			// Clears the selection without changing each item's Selected flag, so no
			// SelectedIndexChanged is raised. Any pending first-visible restore is dropped and the
			// view scrolls to the top.
			m_focusedItem = null;
				
			m_firstVisibleItemIndex = -1;
			
			SelectedItems.InternalClear();
			
			ScrollTo(0);
		}
		
		internal void OnItemRemoved(Item item)
		{
			SelectedItems.InternalRemove(item);
			// Re-stacks the remaining items with their existing heights, so indexes and rectangles
			// close the gap without calling OnMeasureItem. The removed item keeps its old Index,
			// so focus moves to the item that preceded it. If the removed item was at index 0,
			// focus becomes null.
			MeasureItems(null, true);
			
			if(item == FocusedItem)
				FocusedItem = GetRelativeItem(item, -1);
			
			Invalidate();
		}

		internal void OnItemSelectionChanged(Item item)
		{
			// Selecting also moves focus to the item. SelectedIndexChanged is raised once for
			// every single change, so a range selection raises it once per item whose state
			// changed.
			if(item.Selected)
			{
				SelectedItems.InternalAdd(item);
				
				FocusedItem = item;
			}
			else
				SelectedItems.InternalRemove(item);
			
			Invalidate();
			
			if(SelectedIndexChanged != null)
				SelectedIndexChanged(this, EventArgs.Empty);
		}

		internal void OnItemChanged(Item item)
		{
			// The content may have changed height, so the next paint remeasures.
			m_itemsMeasured = false;
			
			Invalidate();
		}
		#endregion
		#region Item measuring

		private void MeasureItems(Graphics gr)
		{
			MeasureItems(gr, false);
		}
		
		/// <summary>
		/// Assigns each item its position as Index and, unless noMeasure is set, asks OnMeasureItem
		/// for its height. Rectangles are stacked downward from the items area top with the area's
		/// width. The scroll range is then reset to the total height, with a step of one line.
		/// </summary>
		private void MeasureItems(Graphics gr, bool noMeasure)
		{
			Rectangle itemsAreaRectangle = ItemsAreaRectangle;
			
			MeasureItemArgs args = new MeasureItemArgs();
			args.Graphics = gr;
			
			int i = 0;
			
			foreach(Item item in Items)
			{
				item.Index = i++;
				
				args.Item = item;
				
				if(!noMeasure)
				{
					OnMeasureItem(args);
					item.Height = args.ItemHeight;
				}
				
				itemsAreaRectangle.Height = item.Height;
				item.Rectangle = itemsAreaRectangle;
				itemsAreaRectangle.Y += itemsAreaRectangle.Height;
			}
			
			scrollBar.Maximum = CalculateDocumentHeight();
			scrollBar.SmallChange = itemLineHeight;

			SetScrollbarMax();
		}
		#endregion
		
		#region BeginUpate/EndUpdate
		
		/// <summary>
		/// m_needInvalidate records that a repaint was requested while m_updating was set.
		/// </summary>
		private bool m_updating;
		private bool m_needInvalidate;
		
		public void BeginUpdate()
		{
			m_updating = true;
		}
		
		/// <summary>
		/// Repaints once only if something was invalidated during the batch. No nesting count is
		/// kept, so the first EndUpdate ends the batch.
		/// </summary>
		public void EndUpdate()
		{
			if(m_updating && m_needInvalidate)
			{
				m_updating = false;
				Invalidate();
			}
			
			m_updating = false;
		}
		
		/// <summary>
		/// These Invalidate overloads use new, not override, so only calls made through this type
		/// are deferred during an update. An empty area repaints the whole control.
		/// </summary>
		protected new void Invalidate(Rectangle area)
		{
			if(m_updating)
			{
				m_needInvalidate = true;
				return;
			}
			
			if(area.IsEmpty)
				base.Invalidate();
			else
				base.Invalidate(area);
			
			m_needInvalidate = false;
		}
		
		protected new void Invalidate()
		{
			Invalidate(Rectangle.Empty);
		}
		#endregion
		
		#region Scroll bar support
		/// <summary>
		/// Sums all non-negative item heights. Items with a negative Height are counted separately
		/// and given an estimated allowance.
		/// </summary>
		private int CalculateDocumentHeight()
		{
			int totalHeight = 0, unknownHeightCount = 0;
			
			foreach(Item item in Items)
				if(item.Height >= 0)
					totalHeight += item.Height;
				else
					unknownHeightCount++;

			int averageHeight = totalHeight > 0 ? (Items.Count - unknownHeightCount) / totalHeight : 0;
			
			return totalHeight + averageHeight * unknownHeightCount;
		}
		
		private void scrollBar_Scroll(object sender, ScrollEventArgs e)
		{
			// Every scroll event except EndScroll moves the view, and m_offset always mirrors the
			// scroll bar value.
			if(e.Type == ScrollEventType.EndScroll)
				return;
			
			m_offset = e.NewValue;
			
			Invalidate();
		}
		
		/// <summary>
		/// The items area height changes with the control, so the page size and scroll bar
		/// visibility are recomputed.
		/// </summary>
		protected override void OnResize(EventArgs e)
		{
			SetScrollbarMax();
			
			base.OnResize(e);
		}
		
		/// <summary>
		/// LargeChange is the visible height, and the bar is shown only when the content is taller
		/// than that. For example, a content height of 500 with a view of 178 shows it. Showing or
		/// hiding the bar changes the items area width, so subclasses are notified.
		/// </summary>
		private void SetScrollbarMax()
		{
			scrollBar.LargeChange = ItemsAreaRectangle.Height;
			
			bool wasVisible = scrollBar.Visible;
			
			scrollBar.Visible = scrollBar.LargeChange < scrollBar.Maximum;
			
			if(wasVisible != scrollBar.Visible)
				OnScrollBarVisibilityChange(scrollBar.Visible);
		}
		
		protected virtual void OnScrollBarVisibilityChange(bool visible)
		{
		}
		
		protected override void OnMouseWheel(MouseEventArgs e)
		{
			// Every wheel event moves two line steps, whatever the delta's size. For example, with
			// 16 px lines that is 32 px; a positive delta scrolls up.
			int n = e.Delta > 0 ? scrollBar.SmallChange : -scrollBar.SmallChange;
			ScrollTo(scrollBar.Value - 2 * n);
		}

		private void ScrollTo(int position)
		{
			ScrollTo(position, true);
		}
		
		private void ScrollTo(int position, bool invalidate)
		{
			// Clamped to the range 0 to Maximum − LargeChange, so the last page fills the view.
			// For example, 500 − 178 gives 322. When the content is shorter than the view, the
			// upper bound is negative and the result is 0.
			scrollBar.Value = Math.Max(0, Math.Min(scrollBar.Maximum - scrollBar.LargeChange, position));
			m_offset = scrollBar.Value;
			if(invalidate)
				Invalidate();
		}
		#endregion
		
		#region Selection
		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			
			ItemHitTest(e);
		}

		/// <summary>
		/// Activates the first selected item, but only when the pointer is over the rows rather
		/// than the header.
		/// </summary>
		protected override void OnDoubleClick(EventArgs e)
		{
			if(ItemsAreaRectangle.Contains(PointToClient(Cursor.Position)))
				if(SelectedItems.Count > 0)
					if(ItemActivated != null)
						ItemActivated(SelectedItems.First);
		}
		
		/// <summary>
		/// Lets these keys reach OnKeyDown instead of being used for focus navigation. Prior and
		/// Next have the same values as PageUp and PageDown. Only the bare key values match,
		/// because keyData carries modifier bits.
		/// </summary>
		private static readonly List<Keys> INPUT_KEYS = new List<Keys>() { 
			Keys.Up,
			Keys.Down,
			Keys.Prior,
			Keys.Next,
			Keys.Home,
			Keys.End
		};
		
		protected override bool IsInputKey(Keys keyData)
		{
			return INPUT_KEYS.Contains(keyData);
		}
		
		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			// Every key combined with Shift is sent straight to OnKeyDown and reported as handled,
			// so Shift+arrow extends the selection instead of going on to base processing.
			if((keyData & Keys.Shift) > 0)
			{
				OnKeyDown(new KeyEventArgs(keyData));
				return true;
			}
			else
				return base.ProcessCmdKey(ref msg, keyData);
		}
		
		protected override void OnKeyDown(KeyEventArgs e)
		{
			// Assumed handled; only the default branch clears it.
			e.Handled = true;
			Item item;
			
			switch(e.KeyCode)
			{
				case Keys.Down:
					item = GetRelativeItem(FocusedItem, +1);

					// Ctrl+arrow moves only the focus, stopping at the last or first item, and
					// leaves the selection alone. A plain arrow selects; at either end
					// GetRelativeItem returns null, which SelectItem ignores. Shift is read
					// through ModifierKeys inside SelectItem.
					if(e.Modifiers == Keys.Control)
					{
						if(item == null) item = Items.Last;
						
						FocusedItem = item;
						EnsureVisible(item);
					}
					else
						SelectItem(item);
					
					break;
				case Keys.Up:
					item = GetRelativeItem(FocusedItem, -1);
					
					if(e.Modifiers == Keys.Control)
					{
						if(item == null) item = Items.First;
						
						FocusedItem = item;
						EnsureVisible(item);
					}
					else
						SelectItem(item);
					
					break;
				case Keys.PageDown:
					PageDown();
					break;
				case Keys.PageUp:
					PageUp();
					break;
				case Keys.End:
					SelectItem(Items.Last);
					break;
				case Keys.Home:
					SelectItem(Items.First);
					break;
				case Keys.Space:
					if(FocusedItem != null)
					{
						// Ctrl+Space toggles the focused item; plain Space only adds it to the
						// selection.
						if(e.Modifiers == Keys.Control)
							FocusedItem.Selected ^= true;
						else
							FocusedItem.Selected = true;
					}
					
					break;
				
				case Keys.Enter:
					if(SelectedItems.Count > 0)
						if(ItemActivated != null)
							ItemActivated(SelectedItems.First);
					
					break;
				
				default:
					e.Handled = false;
					break;
			}
			
			base.OnKeyDown(e);
		}
		
		#region Selection helpers
		/// <summary>
		/// A null reference starts from the first item, so GetRelativeItem(null, +1) is the second
		/// item. Returns null outside the list; for example, index 0 with step −1 gives null. This
		/// relies on Index matching the item's position.
		/// </summary>
		private Item GetRelativeItem(Item reference, int step)
		{
			if(reference == null)
				reference = Items.First;
			
			if(reference != null)
			{
				int index = reference.Index + step;
				
				if(index >= 0 && index < Items.Count)
				{
					return Items[index];
				}
			}
			return null;
		}

		/// <summary>
		/// Accumulates row tops from the area top minus the offset and selects each row whose band
		/// contains the pointer's Y. The loop does not stop after a match.
		/// </summary>
		private void ItemHitTest(MouseEventArgs e)
		{
			Rectangle rect = ItemsAreaRectangle;
			
			if(!rect.Contains(e.Location))
				return;
			
			int top = rect.Top - m_offset;
			
			foreach(Item item in Items)
			{
				if(e.Y >= top && e.Y <= top + item.Height)
					SelectItem(item);
				
				top += item.Height;
			}
		}
		
		private void SelectItems(int first, int last)
		{
			// Walks from first toward last, and each item being selected takes the focus, so the
			// focus ends on last. For example, (5, 2) clears all, selects 5, 4, 3, 2, and focus
			// ends on 2.
			int i, step = first < last ? 1 : -1;
			
			// Inclusive range bounds.
			int from = Math.Min(first, last);
			int to = Math.Max(first, last);

			for(i = 0; i < Items.Count; i++)
				Items[i].Selected = false;
			
			for(i = first; i >= from && i <= to; i += step)
				Items[i].Selected = true;
		}
		
		protected virtual void SelectItem(Item item)
		{
			if(item == null)
				return;
			
			BeginUpdate();
			
			// Modifier keys must match exactly, so Ctrl+Shift falls through to plain single
			// selection.
			if(ModifierKeys == Keys.Control)
				item.Selected ^= true;
			else if(ModifierKeys == Keys.Shift)
			{
				Item opposite = SelectedItems.First;
				
				if(opposite == null)
					opposite = Items.First;
				
				int first = 0, last = 0;
				
				for(int i = opposite.Index; i >= 0; i--)
				{
					if(!Items[i].Selected) break;
					first = i;
				}

				for(int i = opposite.Index; i < Items.Count; i++)
				{
					if(!Items[i].Selected) break;
					last = i;
				}

				// The range anchor is the earliest-selected item still selected. For example,
				// after clicking 5 and shift-clicking 2, SelectedItems is ordered 5, 4, 3, 2, so
				// shift-clicking 8 then selects 5 through 8.
				if(SelectedItems.First != null)
					first = SelectedItems.First.Index;
				else if(FocusedItem != null)
					first = FocusedItem.Index;
				else
					first = item.Index;
				
				last = item.Index;
				
				SelectItems(first, last);
			}
			else
				SelectItems(item.Index, item.Index);
			// Everything runs inside BeginUpdate/EndUpdate, so all the selection changes produce
			// one repaint.
			EnsureVisible(FocusedItem);
			EndUpdate();
		}

		protected void DrawFocusRectangle(PaintItemEventArgs args)
		{
			// A solid pass in the Control colour is drawn first, so the gaps between the dots of
			// the second pass show a consistent colour. The rectangle spans from 5 px into the row
			// to the last column's right edge.
			Pen pen = new Pen(SystemColors.Control);

			Rectangle rect = args.Rectangle;

			rect.X += 5;
			rect.Height -= 1;
			rect.Width = Columns.Last.Rectangle.Right - rect.Left - 1;
			
			args.Graphics.DrawRectangle(pen, rect);
			pen.Dispose();
			
			pen = new Pen(SystemColors.WindowText);
			pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
			args.Graphics.DrawRectangle(pen, rect);
			pen.Dispose();
		}
		#endregion
		#endregion
		#region Scroll target management

		private void EnsureVisible(Item item)
		{
			if(item == null)
				return;
			
			Rectangle clipRect = ItemsAreaRectangle;
			
			Rectangle rect = item.Rectangle;
			rect.Y -= m_offset;
			
			int scroll = 0;
			
			// An item below the view scrolls by its overflow, but never further than would put its
			// top at the view top. For example, with a view of 22–200 and an item at 190–206, the
			// scroll is min(6, 168) = 6. An item above the view scrolls back to align its top.
			if(rect.Bottom > clipRect.Bottom)
			{
				scroll = rect.Bottom - clipRect.Bottom;
				
				// Only scroll a particular item to the top of the client area if it would be clipped otherwise.

				int delta = rect.Top - clipRect.Top;
				
				scroll = Math.Min(scroll, delta);
			}
			else if(rect.Top < clipRect.Top)
			{
				scroll = rect.Top - clipRect.Top;
			}
			
			if(scroll != 0)
				ScrollTo(m_offset + scroll);
		}
		
		/// <summary>
		/// Starting from the focused (or first) item, moves to the last item whose bottom still
		/// fits in the view. If the focused item is already that one, the area is extended to twice
		/// its height minus that item's height, so the move goes about one page further. SelectItem
		/// then scrolls the result into view.
		/// </summary>
		private void PageDown()
		{
			Rectangle rect = ItemsAreaRectangle;
			
			Item from = FocusedItem;
			
			if(from == null)
				from = Items.First;
			
			if(from == null)
				return;
			
			Rectangle iRect;
			Item prev = null;
			
			for(int i = from.Index; i < Items.Count; i++)
			{
				iRect = Items[i].Rectangle;
				iRect.Y -= m_offset;
				
				if(iRect.Bottom > rect.Bottom)
				{
					if(prev != from) break;
					
					rect.Height *= 2;
					rect.Height -= prev.Height;
				}
				
				prev = Items[i];
			}
			
			SelectItem(prev);
		}
		
		/// <summary>
		/// Mirrors PageDown upward. When the focused item is already the topmost fully visible one,
		/// the area moves up by its height minus one line.
		/// </summary>
		private void PageUp()
		{
			Rectangle rect = ItemsAreaRectangle;
			
			Item from = FocusedItem;
			
			if(from == null)
				from = Items.First;
			
			if(from == null)
				return;
			
			Rectangle iRect;
			Item prev = null;
			
			for(int i = from.Index; i >= 0; i--)
			{
				iRect = Items[i].Rectangle;
				iRect.Y -= m_offset;
				
				if(iRect.Top < rect.Top)
				{
					if(prev != from)
						break;
					
					rect.Y -= rect.Height - itemLineHeight;
				}
				
				prev = Items[i];
			}
			
			SelectItem(prev);
		}

		#endregion
		#region Helper classes
		/// <summary>
		/// Index and Rectangle are set by the control's layout pass. The Width setter re-lays out
		/// every column once the header is attached; in the constructors listView is still null, so
		/// no layout runs.
		/// </summary>
		public class ColumnHeader
		{
			public string Text { get; set; }
			
			private int m_width;
			
			public int Width
			{
				get { return m_width; }
				set
				{
					m_width = value;
					
					if(listView != null) // Can happen when Width is initialized.
						listView.UpdateColumnHeaders();
				}
			}

			public int Index { get; internal set; }
			
			public Rectangle Rectangle { get; internal set; }

			/// <summary>
			/// Set when the header is added through ColumnHeaders.
			/// </summary>
			internal OwnerDrawListView listView; // Extra-evil.
			
			
			public ColumnHeader()
			{
				Width = 50;
			}
			
			public ColumnHeader(string text)
			{
				Text = text;
				Width = 50;
			}
			
			public ColumnHeader(string text, int width)
			{
				Text = text;
				Width = width;
			}
		}
		
		/// <summary>
		/// Extra evil
		/// </summary>
		public class ColumnHeaders : IEnumerable<ColumnHeader>
		{
			private List<ColumnHeader> m_columns = new List<ColumnHeader>();
			
			public ColumnHeaders(OwnerDrawListView owner)
			{
				m_owner = owner;
			}
			
			public IEnumerator<ColumnHeader> GetEnumerator()
			{
				return m_columns.GetEnumerator();
			}
			
			IEnumerator IEnumerable.GetEnumerator()
			{
				return GetEnumerator();
			}
			
			/// <summary>
			/// Attaches the header to the owner and appends it. The layout pass that follows
			/// renumbers every Index by position.
			/// </summary>
			public ColumnHeader Add(ColumnHeader h)
			{
				h.Index = m_columns.Count - 1;
				h.listView = m_owner;
				m_columns.Add(h);
				m_owner.UpdateColumnHeaders();
				return h;
			}
			
			public ColumnHeader this[int index]
			{
			get
			{
				return m_columns[index];
			}
			}
			
			public void AddRange(IEnumerable<string> names)
			{
				List<ColumnHeader> headers = new List<ColumnHeader>();
				
				// Each header created from a name gets the default width of 50.
				foreach(string name in names)
					headers.Add(new ColumnHeader(name));
				
				AddRange(headers);
			}
			
			/// <summary>
			/// Attaches every header, appends them, and re-lays out once.
			/// </summary>
			public void AddRange(IEnumerable<ColumnHeader> headers)
			{
				foreach(ColumnHeader header in headers)
					header.listView = m_owner;
				
				m_columns.AddRange(headers);
				
				m_owner.UpdateColumnHeaders();
			}
			
			public int Count
			{
			get
			{
				return m_columns.Count;
			}
			}
			
			/// <summary>
			/// First and Last return null for an empty collection instead of throwing.
			/// </summary>
			public ColumnHeader First
			{
			get
			{
				if(Count > 0)
					return this[0];
				else
					return null;
			}
			}
			
			public ColumnHeader Last
			{
			get
			{
				if(Count > 0)
					return this[Count - 1];
				else
					return null;
			}
			}
			
			private OwnerDrawListView m_owner;
		}
		
		public class SubItem
		{
			public string Text { get; set; }

			public SubItem(){}
			
			public SubItem(string text)
			{
				Text = text;
			}
			
			public override string ToString()
			{
				return Text;
			}
		}
		
		public class SubItemList : List<SubItem>
		{
			public SubItem Add(string text)
			{
				SubItem value = new SubItem(text);
				
				base.Add(value);
				
				return value;
			}
		}
		
		/// <summary>
		/// The owning ItemList is set on add. Height, Index and Rectangle are kept up to date by
		/// the control's measuring pass.
		/// </summary>
		public class Item
		{
			public SubItemList SubItems { get; private set; }
			
			public object Tag { get; set; }

			public int Height { get; internal set; }
			
			public int Index { get; internal set; }
			
			public bool Selected
			{
				get
				{
					return m_selected;
				}
				
				set
				{
					// Only an actual change is reported, so assigning the current value raises
					// nothing.
					bool changed = m_selected != value;
					
					m_selected = value;
					
					if(changed)
						owner.ItemSelectionChanged(this);
				}
			}
			
			/// <summary>
			/// In document coordinates; the control subtracts its scroll offset to map it to the
			/// client area.
			/// </summary>
			internal Rectangle Rectangle { get; set; }

			public bool Focused
			{
			get
			{
				// Compares this item by reference with the control's FocusedItem.
				return owner.IsItemFocused(this);
			}
			}

			private bool m_selected;
			internal ItemList owner;

			
			
			public Item()
			{
				SubItems = new SubItemList();
			}
			
			/// <summary>
			/// One subitem per string, in order; the first one supplies ToString.
			/// </summary>
			public Item(IEnumerable<string> values)
			{
				SubItems = new SubItemList();
				
				foreach(string value in values)
					SubItems.Add(value);
			}
			
			public override string ToString()
			{
				if(SubItems.Count > 0)
					return SubItems[0].Text;
				else
					return string.Empty;
			}
			
			public void EnsureVisible()
			{
				owner.EnsureVisible(this);
			}
		}
		
		/// <summary>
		/// Holds items in the order they were selected. Callers cannot add or remove; only the
		/// control changes the contents, through the internal methods.
		/// </summary>
		public class SelectedItemList : ICollection<Item>
		{
			public Item First
			{
			get
			{
				if(Count > 0)
					return this[0];
				else
					return null;
			}
			}
			
			public Item Last
			{
			get
			{
				if(Count > 0)
					return this[Count - 1];
				else
					return null;
			}
			}
			
			// Called by ListView
			internal void InternalAdd(Item item)
			{
				// Prevents duplicate entries when the same item is reported selected twice.
				if(!m_items.Contains(item))
					m_items.Add(item);
			}
			
			// Called by ListView
			internal void InternalClear()
			{
				m_items.Clear();
			}
			
			// Called by ListView
			internal void InternalRemove(Item item)
			{
				m_items.Remove(item);
			}

			public Item this[int index]
			{
			get
			{
				return m_items[index];
			}
			}
			
			#region ICollection<Item> Members
			public void Add(Item item)
			{
				throw new InvalidOperationException("Collection is read-only.");
			}
			
			/// <summary>
			/// Deselects each item through Selected, which calls back into InternalRemove. The list
			/// is copied first so it is not modified while being enumerated.
			/// </summary>
			public void Clear()
			{
				List<Item> items = new List<Item>(this);    
				
				foreach(Item item in items)
					item.Selected = false;
			}
			
			public bool Contains(Item item)
			{
				return m_items.Contains(item);
			}
			
			public void CopyTo(Item[] array, int arrayIndex)
			{
				m_items.CopyTo(array, arrayIndex);
			}
			
			public int Count
			{
			get
			{
				return m_items.Count;
			}
			}
			
			public bool IsReadOnly
			{
			get
			{
				return true;
			}
			}
			
			public bool Remove(Item item)
			{
				throw new InvalidOperationException("Collection is read-only.");
			}

			#endregion
			#region IEnumerable<Item> Members
			
			public IEnumerator<Item> GetEnumerator()
			{
				return m_items.GetEnumerator();
			}

			#endregion
			#region IEnumerable Members

			IEnumerator IEnumerable.GetEnumerator()
			{
				return ((IEnumerable)m_items).GetEnumerator();
			}

			#endregion
			
			private List<Item> m_items = new List<Item>();
		}
		
		/// <summary>
		/// Owns the items in display order and reports each change to the control, which re-lays
		/// out and repaints.
		/// </summary>
		public class ItemList : IEnumerable<Item>
		{
			private OwnerDrawListView m_owner;
			private List<Item> m_items = new List<Item>();


			public ItemList(OwnerDrawListView owner)
			{
				m_owner = owner;
			}
			
			#region IEnumerable<Item> Members
			public IEnumerator<Item> GetEnumerator()
			{
				return m_items.GetEnumerator();
			}

			#endregion
			#region IEnumerable Members
			IEnumerator IEnumerable.GetEnumerator()
			{
				return ((IEnumerable)m_items).GetEnumerator();
			}
			#endregion
			
			#region Items
			public int Count
			{
			get
			{
				return m_items.Count;
			}
			}
			
			public Item First
			{
			get
			{
				if(Count > 0)
					return this[0];
				else
					return null;
			}
			}
			
			public Item Last
			{
			get
			{
				if(Count > 0)
					return this[Count - 1];
				else
					return null;
			}
			}
			
			public Item this[int index]
			{
			get
			{
				return m_items[index];
			}
			}
			
			public Item Add(object o)
			{
				Item item;
				
				// Anything that is not an Item is turned into one by the traits object, and the
				// source object is kept in Tag so IndexOf, Update and Remove can find it later.
				// Without traits, an ArgumentNullException is thrown.
				if(o is Item)
				{
					item = (Item)o;
				}
				else
				{
					m_owner.AssertTraits();
					
					item = new Item();
					m_owner.traits.CreateListItem(item, o);
					
					item.Tag = o;
				}
				
				return Add(item);
			}

			public Item Add(Item item)
			{
				// The new item's index is its position at the end of the list.
				item.Index = Count;
				item.owner = this;
				
				m_items.Add(item);
				
				m_owner.OnItemAdded(item);
				
				return item;
			}

			public Item Add(IEnumerable<string> values)
			{
				return Add(new Item(values));
			}
			
			public void Update(object o)
			{
				Item item;
				
				// An Item is rebuilt from its own Tag. Any other object is looked up by Tag, and
				// the call does nothing if it is not found. Rebuilding goes through the traits,
				// then the item is marked for remeasuring.
				if(o is Item)
				{
					item = (Item)o;
					o = item.Tag;
				}
				else
				{
					int index = IndexOf(o);
					
					if(index < 0)
						return;
					
					item = this[index];
				}
				
				m_owner.AssertTraits();
				m_owner.traits.CreateListItem(item, o);
				m_owner.OnItemChanged(item);
			}

			public void Remove(Item item)
			{
				m_items.Remove(item);
				m_owner.OnItemRemoved(item);
			}
			
			public void Remove(object o)
			{
				Item item;
				
				if(o is Item)
				{
					item = (Item)o;
				}
				else
				{
					int index = IndexOf(o);
					
					if(index < 0)
						return;
					
					item = this[index];
				}
				
				if(item != null)
					Remove(item);
			}
			
			/// <summary>
			/// Items map to their stored Index. Any other object is found by a linear search
			/// comparing Tag with Object.Equals; the first match wins, and −1 means not found.
			/// </summary>
			public int IndexOf(object o)
			{
				if(o is Item)
					return IndexOf((Item)o);
				
				int i = 0;
				
				foreach(Item item in this)
				{
					if(Object.Equals(item.Tag, o))
						return i;

					i++;
				}
				
				return -1;
			}
			
			/// <summary>
			/// Returns the Index recorded at the last add or remeasure; it does not search the
			/// list.
			/// </summary>
			public int IndexOf(Item item)
			{
				return item.Index;
			}
			
			public void Clear()
			{
				m_items.Clear();
				// The control clears the selection without per-item events.
				m_owner.OnItemsCleared();
			}
			
			/// <summary>
			/// Traits are checked before anything is cleared, so a missing traits object leaves the
			/// list unchanged. Each value becomes one item with the value in Tag, and the whole
			/// load repaints once.
			/// </summary>
			public void Load(IEnumerable values)
			{
				m_owner.AssertTraits();
				
				m_owner.BeginUpdate();
				
				Clear();
				
				foreach(object o in values)
				{
					Item item = new Item();
					m_owner.traits.CreateListItem(item, o);
					
					item.Tag = o;
					
					this.Add(item);
				}
				
				m_owner.EndUpdate();
			}
			#endregion
			#region Selection
			internal void ItemSelectionChanged(Item item)
			{
				m_owner.OnItemSelectionChanged(item);
			}
			
			internal bool IsItemFocused(Item item)
			{
				return object.ReferenceEquals(m_owner.FocusedItem, item);
			}
			#endregion
			#region Scroll targets
			internal void EnsureVisible(Item item)
			{
				m_owner.EnsureVisible(item);
			}
			#endregion
		}
		#endregion
	}
}
