/*
 * Base form for the text resource dialogs. Derived classes add labelled rows with AddRow or
 * AddIdRow in their constructors and override Apply. OK calls Apply and closes with
 * DialogResult.OK only when Apply returns true; Apply reports problems through ShowError and
 * returns false to keep the form open. Cancel closes without calling Apply.
 */
using System.Drawing;
using System.Windows.Forms;

namespace GALRALIX.X3E.TextResourceEditor
{
	/// <summary>
	/// Common frame of the editor dialogs: labelled rows and OK/Cancel; OK closes only when Apply succeeds.
	/// </summary>
	internal class EditDialog : Form
	{
		private TableLayoutPanel m_table = new TableLayoutPanel();

		public EditDialog(string caption)
		{
			Text = caption;
			ClientSize = new Size(420, 150);
			StartPosition = FormStartPosition.CenterParent;
			ShowInTaskbar = MinimizeBox = MaximizeBox = false;
			m_table.Dock = DockStyle.Fill;
			m_table.Padding = new Padding(6);
			m_table.ColumnCount = 2;
			m_table.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
			m_table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
			FlowLayoutPanel buttons = new FlowLayoutPanel();
			buttons.Dock = DockStyle.Bottom;
			buttons.FlowDirection = FlowDirection.RightToLeft;
			buttons.AutoSize = true;
			Button cancel = new Button();
			cancel.Text = "Cancel";
			cancel.DialogResult = DialogResult.Cancel;
			Button ok = new Button();
			ok.Text = "OK";
			// OK has no DialogResult of its own, so the form stays open unless Apply succeeds.
			ok.Click += delegate { if (Apply()) DialogResult = DialogResult.OK; };
			buttons.Controls.AddRange(new Control[] { cancel, ok });
			// The button panel, added last, docks first, so the table fills only the space above
			// it.
			Controls.AddRange(new Control[] { m_table, buttons });
			AcceptButton = ok;
			CancelButton = cancel;
		}

		protected T AddRow<T>(string label, T control, bool fill) where T : Control
		{
			Label l = new Label();
			l.Text = label;
			l.AutoSize = true;
			l.Anchor = AnchorStyles.Left;
			control.Dock = DockStyle.Fill;
			// Each call adds one row style, so RowStyles.Count - 1 is the new row's index: the
			// third call places its label and control in row 2. Rows with fill share the leftover
			// height; the others size to their content.
			m_table.RowStyles.Add(fill ? new RowStyle(SizeType.Percent, 100) : new RowStyle(SizeType.AutoSize));
			m_table.Controls.Add(l, 0, m_table.RowStyles.Count - 1);
			m_table.Controls.Add(control, 1, m_table.RowStyles.Count - 1);
			return control;
		}

		protected NumericUpDown AddIdRow(string label)
		{
			// Minimum stays at NumericUpDown's default of 0, so IDs range from 0 to int.MaxValue.
			NumericUpDown id = AddRow(label, new NumericUpDown(), false);
			id.Maximum = int.MaxValue;
			return id;
		}

		protected void ShowError(string message)
		{
			MessageBox.Show(this, message, Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
		}

		/// <summary>Stores what was entered; false keeps the dialog open.</summary>
		protected virtual bool Apply()
		{
			return true;
		}
	}
}
