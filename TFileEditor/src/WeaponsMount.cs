/*
 * A control with two list boxes, available weapons on the left and compatible ones on the right,
 * and > and < buttons between them. A button click or an item activation only raises WeaponAdded
 * or WeaponRemoved with the chosen item. The control moves nothing itself, so a handler must
 * update the lists. With no handler attached or no item selected, nothing happens.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace GALRALIX.X3E.TFileEditor
{
	/// <summary>
	/// Two lists, weapons available and weapons compatible with the ship, with buttons to move one across.
	/// The handlers of <see cref="WeaponAdded"/> and <see cref="WeaponRemoved"/> move the items themselves.
	/// </summary>
	internal class WeaponsMount : UserControl
	{
		public GroupListBox availableWeapons;
		public GroupListBox compatibleWeapons;
		private Label m_availableLabel;
		private Label m_compatibleLabel;

		public event GroupListBox.ItemHandler WeaponAdded;
		public event GroupListBox.ItemHandler WeaponRemoved;

		public string availableWeaponsText
		{
			get { return m_availableLabel.Text; }
			set { m_availableLabel.Text = value; }
		}

		public string compatibleWeaponsText
		{
			get { return m_compatibleLabel.Text; }
			set { m_compatibleLabel.Text = value; }
		}

		public WeaponsMount()
		{
			availableWeapons = new GroupListBox();
			compatibleWeapons = new GroupListBox();
			m_availableLabel = new Label();
			m_compatibleLabel = new Label();
			Button add = new Button();
			Button remove = new Button();
			add.Text = ">";
			remove.Text = "<";
			// Clicks pass the current selection, which may be null; Add and Remove ignore a null
			// item.
			add.Click += delegate { Add(availableWeapons.SelectedItem); };
			remove.Click += delegate { Remove(compatibleWeapons.SelectedItem); };
			// Activating an item acts like that list's button: from the available list it adds,
			// from the compatible list it removes.
			availableWeapons.ItemActivated += new GroupListBox.ItemHandler(Add);
			compatibleWeapons.ItemActivated += new GroupListBox.ItemHandler(Remove);

			// Three columns: the outer ones share the width equally and the middle one fits the
			// buttons. Below the label row come two equal rows, with > at the bottom of the upper
			// one and < at the top of the lower one, so the buttons meet in the middle while each
			// list spans both rows.
			TableLayoutPanel table = new TableLayoutPanel();
			table.Dock = DockStyle.Fill;
			table.ColumnCount = 3;
			table.RowCount = 3;
			table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50));
			table.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
			table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50));
			table.RowStyles.Add(new RowStyle(SizeType.AutoSize));
			table.RowStyles.Add(new RowStyle(SizeType.Percent, 50));
			table.RowStyles.Add(new RowStyle(SizeType.Percent, 50));
			foreach (Control c in new Control[] { m_availableLabel, m_compatibleLabel, availableWeapons, compatibleWeapons })
			{
				c.Dock = DockStyle.Fill;
			}
			add.Anchor = AnchorStyles.Bottom;
			remove.Anchor = AnchorStyles.Top;
			add.Width = remove.Width = 30;
			table.Controls.Add(m_availableLabel, 0, 0);
			table.Controls.Add(m_compatibleLabel, 2, 0);
			table.Controls.Add(availableWeapons, 0, 1);
			table.SetRowSpan(availableWeapons, 2);
			table.Controls.Add(add, 1, 1);
			table.Controls.Add(remove, 1, 2);
			table.Controls.Add(compatibleWeapons, 2, 1);
			table.SetRowSpan(compatibleWeapons, 2);
			Controls.Add(table);
		}

		private void Add(GroupListBox.Item item)
		{
			// Testing the event for null before raising it avoids a NullReferenceException when no
			// handler is attached.
			if (item != null && WeaponAdded != null)
			{
				WeaponAdded(item);
			}
		}

		private void Remove(GroupListBox.Item item)
		{
			if (item != null && WeaponRemoved != null)
			{
				WeaponRemoved(item);
			}
		}
	}
}
