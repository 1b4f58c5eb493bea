/*
 * A ListView that sorts by column and shows the sort arrow in the header. A header click starts at
 * ascending when unsorted, flips the direction when the same column is clicked again, and keeps
 * the current direction for a new column. Sort hands the column and order to comparerObject, which
 * by default compares sub-item text, installs it as ListViewItemSorter, and sets header arrows by
 * sending Win32 header messages.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace GALRALIX.UI
{
	[DefaultEvent("ItemActivate")]
	public class SortableListView : ListView
	{
		/// <summary>
		/// Header format bits for the up and down arrows; HDI_FORMAT tells the header that only the
		/// fmt field is read or written.
		/// </summary>
		const int HDI_FORMAT = 4;
		const int HDF_SORTUP = 0x400;
		const int HDF_SORTDOWN= 0x200;

		const int LVM_GETHEADER= (0x1000 + 31);
		const int HDM_GETITEM =(0x1200 + 11);
		const int HDM_SETITEM =(0x1200 + 12);		

		public interface IComparer : System.Collections.IComparer
		{
			void SetSortingRules(int index, SortOrder way);
		}
		
		public class TextComparer : SortableListView.IComparer
		{	
			int		m_idx;
			SortOrder m_way;
			
			public void SetSortingRules(int index, SortOrder way) {
				m_idx = index;
				m_way = way;
			}

			public int Compare(object a, object b) {
				if (m_way == SortOrder.None)
					return 1;
				
				ListViewItem x = (ListViewItem)a;
				ListViewItem y = (ListViewItem)b;
				
				// A row without that sub-item compares as null, which string.Compare orders before
				// any string.
				string xstr = m_idx < x.SubItems.Count ? x.SubItems[m_idx].Text : null;
				string ystr = m_idx < y.SubItems.Count ? y.SubItems[m_idx].Text : null;
				int result = string.Compare(xstr, ystr);
				if (m_way == SortOrder.Descending)
					result *= -1;
				return result;
			}
		}

  	[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  	public IComparer comparerObject;
		
		[DllImport("user32.dll", EntryPoint = "SendMessage")]
		static extern IntPtr SendMessage(IntPtr hWnd, UInt32 Msg, IntPtr wParam, IntPtr lParam);
		[DllImport("user32.dll", EntryPoint = "SendMessage")]
		static extern	IntPtr SendMessageLVCOLUMN(IntPtr hWnd, Int32 Msg, IntPtr wParam, [In, Out]ref LVCOLUMN lPLVCOLUMN);

		struct LVCOLUMN
		{
			public int mask;
			public int cx;
			[MarshalAs(UnmanagedType.LPTStr)]
			public string pszText;
			public IntPtr hbm;
			public int cchTextMax;
			public int fmt;
			public int iSubItem;
			public int iImage;
			public int iOrder;
		};

		protected int m_lastSortIndex = -1;
		
		public SortableListView() : base() {
			comparerObject = new TextComparer();
		}
		
  	protected override void Dispose(bool disposing) {
  		base.Dispose(disposing);
  	}

  	protected override void OnDrawColumnHeader(DrawListViewColumnHeaderEventArgs e) {
  		e.DrawDefault = true;
  	}
		protected override void OnDrawItem(DrawListViewItemEventArgs e) {
			e.DrawDefault = true;
		}
		
		public void Sort(int columnIndex, SortOrder order) 
		{
			SetSortIcon(columnIndex, order);
			
			Sorting = order;
			if (order == SortOrder.None) {
				ListViewItemSorter = null;
			}
			else {
				comparerObject.SetSortingRules(columnIndex, order);
				// Setting a new sorter sorts the list, but when a sorter is already in place,
				// base.Sort is called so the changed column and order take effect.
				bool sort = ListViewItemSorter != null;
				ListViewItemSorter = comparerObject;
				if (sort)
					base.Sort();
			}
			// Keeps the first selected row on screen after rows move.
			if (SelectedItems.Count > 0) {
				SelectedItems[0].EnsureVisible();
			}
		}
		
		protected override void OnColumnClick(ColumnClickEventArgs e)
		{
			if (Sorting == System.Windows.Forms.SortOrder.None)
				Sorting = SortOrder.Ascending;
			
			if (e.Column == m_lastSortIndex)
				Sorting = Sorting == SortOrder.Ascending ? SortOrder.Descending : SortOrder.Ascending;
				
			Sort(e.Column, Sorting);
			
			m_lastSortIndex = e.Column;
			
			foreach (ColumnHeader col in Columns)
				col.Text = col.Text;

  		base.OnColumnClick(e);
		}
		
		public ListViewItem GetItemUnderCursor() {
			Point p = PointToClient(Cursor.Position);
			return GetItemAt(p.X, p.Y);
		}
		
		void SetSortIcon(int ColumnIndex, SortOrder Order)
		{ 
			// Reads each column's header format, sets the arrow bit for the sorted column and
			// clears both arrow bits on every other column, then writes it back. Example: sorting
			// column 2 descending sets the down bit on column 2 and clears arrows on columns 0, 1
			// and 3.
			IntPtr ColumnHeader = SendMessage(Handle, LVM_GETHEADER, IntPtr.Zero, IntPtr.Zero); 
			for(int columnNumber = 0; columnNumber <= Columns.Count - 1; columnNumber++)
			{ 
				IntPtr ColumnPtr = new IntPtr(columnNumber); 
				LVCOLUMN lvColumn=new LVCOLUMN(); 
				lvColumn.mask = HDI_FORMAT; 
				SendMessageLVCOLUMN(ColumnHeader, HDM_GETITEM, ColumnPtr, ref lvColumn); 
				if(Order != SortOrder.None && columnNumber == ColumnIndex)
				{ 
					switch (Order) 
					{
						case SortOrder.Ascending:
							lvColumn.fmt &= ~HDF_SORTDOWN; 
							lvColumn.fmt |= HDF_SORTUP; 
							break;
						case SortOrder.Descending:
							lvColumn.fmt &= ~HDF_SORTUP; 
							lvColumn.fmt |= HDF_SORTDOWN; 
							break;
						default:
							break;
					}				
				}
				else 
				{
					lvColumn.fmt &= ~HDF_SORTDOWN & ~HDF_SORTUP; 
				}
				SendMessageLVCOLUMN(ColumnHeader, HDM_SETITEM, ColumnPtr,ref lvColumn);
			} 
		}
		
	}
}
