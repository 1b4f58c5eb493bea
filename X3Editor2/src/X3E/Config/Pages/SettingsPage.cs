using System;
using System.Collections;
using System.Windows.Forms;

namespace GALRALIX.X3E.Config.Pages
{
	/// <summary>
	/// Common layout of the host's settings pages: rows of label and control, optionally a list of items
	/// edited by the rows below it.
	/// </summary>
	internal class SettingsPage : UserControl, IX3SettingsPage
	{
		private TableLayoutPanel m_table = new TableLayoutPanel();
		private FlowLayoutPanel m_buttons;
		/// <summary>
		/// The item the rows were last loaded from and StoreCurrent writes into. Null after
		/// FillList until a selection loads.
		/// </summary>
		private object m_current;
		/// <summary>
		/// Set while code changes the list, so the selection handler neither stores nor loads.
		/// </summary>
		private bool m_loading;
		private string m_pageName;

		protected ListBox m_list;

		public SettingsPage(string pageName)
		{
			m_pageName = pageName;
			m_table.Dock = DockStyle.Top;
			m_table.AutoSize = true;
			m_table.ColumnCount = 2;
			m_table.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
			m_table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
			Controls.Add(m_table);
		}

		protected T AddRow<T>(string label, T control) where T : Control
		{
			// The post-increment yields the old count, which is the new row's index.
			int row = m_table.RowCount++;
			bool fill = control is ListBox;	// a list takes the free height of the page
			m_table.RowStyles.Add(new RowStyle(fill ? SizeType.Percent : SizeType.AutoSize, 100));
			// Once the table holds a list it fills the page, so the percent row gets the free
			// height.
			if (fill)
				m_table.Dock = DockStyle.Fill;
			if (label != null)
				m_table.Controls.Add(new Label { Text = label, AutoSize = true, Anchor = fill ? AnchorStyles.Top | AnchorStyles.Left : AnchorStyles.Left }, 0, row);
			control.Dock = DockStyle.Fill;
			m_table.Controls.Add(control, label != null ? 1 : 0, row);
			// An unlabelled control spans both columns.
			if (label == null)
				m_table.SetColumnSpan(control, 2);
			return control;
		}

		protected TextBox AddPathRow(string label, bool folder)
		{
			TextBox box = new TextBox { Dock = DockStyle.Fill };
			Button browse = new Button { Text = "...", Dock = DockStyle.Right, Width = 30 };
			browse.Click += delegate
			{
				if (folder)
				{
					using (FolderBrowserDialog dlg = new FolderBrowserDialog { SelectedPath = box.Text })
						if (dlg.ShowDialog(this) == DialogResult.OK) box.Text = dlg.SelectedPath;
				}
				else
				{
					using (OpenFileDialog dlg = new OpenFileDialog { FileName = box.Text })
						if (dlg.ShowDialog(this) == DialogResult.OK) box.Text = dlg.FileName;
				}
			};
			// The panel takes the button's height. Its docked children would otherwise get
			// whatever default height it has.
			Panel panel = new Panel { Height = browse.Height };
			panel.Controls.Add(box);
			panel.Controls.Add(browse);
			AddRow(label, panel);
			return box;
		}

		protected Button AddButton(string text, EventHandler click)
		{
			// The button row is created on the first call and sits at that point among the rows.
			if (m_buttons == null)
				m_buttons = AddRow(null, new FlowLayoutPanel { AutoSize = true });
			Button button = new Button { Text = text, AutoSize = true };
			button.Click += click;
			m_buttons.Controls.Add(button);
			return button;
		}

		/// <summary>Adds the list whose selected item the rows below it edit.</summary>
		protected void AddList()
		{
			// never 0 high: Mono's ListBox paints past its items when selected while it has no height
			m_list = AddRow(null, new ListBox { IntegralHeight = false, FormattingEnabled = true, MinimumSize = new System.Drawing.Size(0, 60) });
			m_list.Format += delegate(object sender, ListControlConvertEventArgs e) { e.Value = ItemText(e.ListItem); };
			m_list.SelectedIndexChanged += delegate
			{
				// Ignores the selection changes made by StoreCurrent itself.
				if (m_loading) return;
				// The previous item is stored before m_current moves to the new one.
				StoreCurrent();
				m_current = m_list.SelectedItem;
				m_loading = true;
				LoadItem(m_current);
				m_loading = false;
			};
		}

		protected void FillList(IEnumerable items, object select)
		{
			// Cleared first, so the selection set below does not store the rows into an item from
			// the old list.
			m_current = null;
			m_list.Items.Clear();
			foreach (object item in items)
				m_list.Items.Add(item);
			m_list.SelectedItem = select;
			if (m_list.SelectedIndex < 0 && m_list.Items.Count > 0)
				m_list.SelectedIndex = 0;
			// An empty list selects nothing and raises no load, so the rows are reset here.
			if (m_list.SelectedItem == null)
				LoadItem(null);
		}

		/// <summary>Writes the rows into the selected item and refreshes its text in the list.</summary>
		protected void StoreCurrent()
		{
			int index = m_current != null ? m_list.Items.IndexOf(m_current) : -1;
			// An item no longer in the list, for example a removed one, is not written.
			if (index < 0) return;
			StoreItem(m_current);
			m_loading = true;
			// Putting the item back makes the list format its text again, such as a changed name.
			// The guard hides the selection event this may raise.
			m_list.Items[index] = m_current;
			m_loading = false;
		}

		/// <summary>Fills the rows from the item (null: nothing selected).</summary>
		protected virtual void LoadItem(object item)
		{
		}

		protected virtual void StoreItem(object item)
		{
		}

		protected virtual string ItemText(object item)
		{
			return Convert.ToString(item);
		}

		public virtual void OnCreated(IX3SettingsManager manager)
		{
			// The page's title is handed to the manager when the page is created.
			manager.pageName = m_pageName;
		}

		public virtual void OnDisplayed()
		{
		}

		public virtual void OnClosing()
		{
		}
	}
}
