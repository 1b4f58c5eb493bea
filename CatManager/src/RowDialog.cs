using System;
using System.Drawing;
using System.Windows.Forms;

namespace GALRALIX.X3E.CatManager
{
	/// <summary>
	/// Base of the plugin's small dialogs: rows of a label and a control above OK and Cancel.
	/// </summary>
	internal class RowDialog : Form
	{
		/// <summary>
		/// Labels size to their text; the control column is fixed at 320 pixels.
		/// </summary>
		TableLayoutPanel m_table = new TableLayoutPanel { AutoSize = true, ColumnCount = 2, Padding = new Padding(6) };
		/// <summary>
		/// RightToLeft puts the first added button, Cancel, at the right edge.
		/// </summary>
		FlowLayoutPanel m_buttons = new FlowLayoutPanel { AutoSize = true, Anchor = AnchorStyles.Right, FlowDirection = FlowDirection.RightToLeft };

		public RowDialog()
		{
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterParent;
			MinimizeBox = MaximizeBox = ShowInTaskbar = false;
			m_table.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
			m_table.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 320));

			Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
			// OK has no DialogResult, so the form stays open until OnOK returns without an
			// exception.
			Button ok = new Button { Text = "OK" };
			ok.Click += OnOKClick;
			m_buttons.Controls.Add(cancel);
			m_buttons.Controls.Add(ok);
			AcceptButton = ok;
			CancelButton = cancel;
			Controls.Add(m_table);
		}

		/// <summary>
		/// Adds a row; without a label the control spans both columns.
		/// </summary>
		protected T AddRow<T>(string label, T control) where T : Control
		{
			control.Anchor = AnchorStyles.Left | AnchorStyles.Right;
			if(label != null)
				m_table.Controls.Add(new Label { Text = label, AutoSize = true, Anchor = AnchorStyles.Left });
			m_table.Controls.Add(control);
			if(label == null)
				m_table.SetColumnSpan(control, 2);
			return control;
		}

		protected ComboBox AddChoice<T>(string label, T value)
		{
			ComboBox box = AddRow(label, new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList });
			foreach(object item in Enum.GetValues(typeof(T)))
				box.Items.Add(item);
			// T must be an enum type, or Enum.GetValues throws; a value not in the list leaves
			// nothing selected.
			box.SelectedItem = value;
			return box;
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			// The buttons are added at load time so they come after every row the subclass
			// constructor added.
			m_table.Controls.Add(m_buttons);
			m_table.SetColumnSpan(m_buttons, 2);
			// Sized only once the buttons are in the table, so they are included.
			ClientSize = m_table.PreferredSize;
		}

		void OnOKClick(object sender, EventArgs e)
		{
			try
			{
				OnOK();
			}
			catch(Exception ex)
			{
				MessageBox.Show(this, ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				return;
			}
			DialogResult = DialogResult.OK;
		}

		/// <summary>
		/// Takes the values; an exception keeps the dialog open and shows its message.
		/// </summary>
		protected virtual void OnOK()
		{
		}
	}
}
