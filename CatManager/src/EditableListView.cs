/*
 * Lets the user edit list cells in place by laying a hidden text box over the chosen sub-item,
 * filling it with that text and showing it. Double-click, Enter or StartEditSubItem opens the
 * editor; Return, Tab or a mouse press on the list commits, and Escape abandons. A commit raises
 * AfterSubItemEdit, whose handlers may rewrite NewText or set Cancel, before the cell text is
 * replaced.
 */
using System;
using System.Windows.Forms;
using GALRALIX.UI;
using GALRALIX;

namespace GALRALIX.X3E.CatManager
{
	class EditableListView : ListView
	{
		public class SubItemEditEventArgs
		{
			public ListViewItem Item { get; private set; }
			public int SubItem { get; private set; }
			public string NewText { get; set; }
			public bool Cancel { get; set; }

			public SubItemEditEventArgs(ListViewItem item, int subItem, string newText)
			{
				Item = item;
				SubItem = subItem;
				NewText = newText;
			}
		}

		public delegate void SubItemEditHandler(object sender, SubItemEditEventArgs e);

		public event SubItemEditHandler AfterSubItemEdit;

		class MyTextbox : TextBox
		{
			public MyTextbox()
			{
				BorderStyle = BorderStyle.FixedSingle;
			}

			/// <summary>
			/// Claims every key as input so Return, Escape and Tab reach EditorKeyDown instead of
			/// being taken by the form for dialog navigation.
			/// </summary>
			protected override bool IsInputKey(Keys keyData)
			{
				return true;
			}
		}

		MyTextbox m_textBox;
		ListViewItem m_editedItem;
		int m_editedSubItem;

		public EditableListView()
		{
			View = View.Details;
			FullRowSelect = true;

			m_textBox = new MyTextbox();
			m_textBox.KeyDown += new KeyEventHandler(EditorKeyDown);
			Controls.Add(m_textBox);
			m_textBox.Visible = false;
		}

		void EditorKeyDown(object sender, KeyEventArgs e)
		{
			if(e.KeyCode == Keys.Return)
			{
				EndEditing();
			}
			else if(e.KeyCode == Keys.Escape)
			{
				EndEditing(true);
			}
			else if(e.KeyCode == Keys.Tab)
			{
				EndEditing();
				// Uses the item and column of the edit just closed; on the last column the editor
				// simply stays closed.
				if(m_editedItem.SubItems.Count > m_editedSubItem + 1)
					StartEditSubItem(m_editedItem, m_editedItem.SubItems[m_editedSubItem + 1]);
			}
		}

		protected override void OnDoubleClick(EventArgs e)
		{
			base.OnDoubleClick(e);

			var hitTest = this.HitTest(PointToClient(Cursor.Position));
			if(hitTest.Item == null || hitTest.SubItem == null)
				return;
			StartEditSubItem(hitTest.Item, hitTest.SubItem);
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
			if(e.Modifiers == 0 && e.KeyCode == Keys.Return)
			{
				// Enter opens the first column of the first selected item, and is marked handled
				// even with no selection.
				if(SelectedItems.Count > 0 && SelectedItems[0].SubItems.Count > 0)
					StartEditSubItem(SelectedItems[0], SelectedItems[0].SubItems[0]);
				e.Handled = true;
			}
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			EndEditing();
		}

		public void StartEditSubItem(ListViewItem item, ListViewItem.ListViewSubItem subItem)
		{
			EndEditing();
			int index = item.SubItems.IndexOf(subItem);
			var rect = GetSubItemRectangle(item.Index, index);

			m_textBox.SetBounds(rect.Left, rect.Top, rect.Width, rect.Height, BoundsSpecified.All);
			m_textBox.Text = subItem.Text;
			m_textBox.Visible = true;

			Field.SetFocus(m_textBox);
			m_editedItem = item;
			m_editedSubItem = index;
		}

		public virtual void OnAfterSubItemEdit(SubItemEditEventArgs e)
		{
			if(AfterSubItemEdit != null)
				AfterSubItemEdit(this, e);
		}

		System.Drawing.Rectangle GetSubItemRectangle(int item, int subItem)
		{
			// Sums the widths of columns with a lower index: widths 100, 80 and 60 with subItem 2
			// give offset 180 and width 60. This follows column index, not display order.
			int offset = 0;
			for(int i = 0; i < subItem; i++)
				offset += Columns[i].Width;

			var rc = GetItemRect(item);
			rc.X += offset;
			rc.Width = Columns[subItem].Width;

			return rc;
		}

		void EndEditing()
		{
			EndEditing(false);
		}

		void EndEditing(bool cancel)
		{
			if(!m_textBox.Visible)
				return;

			SubItemEditEventArgs e = null;
			if(!cancel)
			{
				e = new SubItemEditEventArgs(m_editedItem, m_editedSubItem, m_textBox.Text);
				OnAfterSubItemEdit(e);
				cancel = e.Cancel;
			}

			// e is null only when cancel was already true, so it is never read then.
			if(!cancel)
				m_editedItem.SubItems[m_editedSubItem].Text = e.NewText;

			m_textBox.Visible = false;
		}
	}
}
