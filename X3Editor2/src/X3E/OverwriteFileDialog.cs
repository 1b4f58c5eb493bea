/*
 * Asks about one file at a time. ShowDialog(owner, file) puts the file name in the text, resets
 * the result to cancel, shows the form modally and returns the choice stored by the button
 * clicked, so closing the window without a button yields cancel.
 */
using System.Windows.Forms;

namespace GALRALIX.X3E
{
	/// <summary>Asks whether an existing file should be overwritten, for it alone or for all files that follow.</summary>
	public class OverwriteFileDialog : Form
	{
		public enum Result
		{
			yes,
			skip,
			yesAll,
			skipAll,
			cancel
		}

		private Label m_text = new Label { Dock = DockStyle.Fill, Padding = new Padding(8) };
		private Result m_result = Result.cancel;

		public OverwriteFileDialog()
		{
			Text = "Confirm file overwrite";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterParent;
			MinimizeBox = MaximizeBox = ShowInTaskbar = false;
			ClientSize = new System.Drawing.Size(430, 130);

			FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, AutoSize = true, FlowDirection = FlowDirection.RightToLeft };
			AddButton(buttons, "Cancel", Result.cancel);
			AddButton(buttons, "Skip all", Result.skipAll);
			AddButton(buttons, "Skip", Result.skip);
			AddButton(buttons, "Yes to all", Result.yesAll);
			// Buttons are added right to left, so they read Yes, Yes to all, Skip, Skip all,
			// Cancel, and Enter chooses Yes.
			AcceptButton = AddButton(buttons, "Yes", Result.yes);
			Controls.Add(m_text);
			Controls.Add(buttons);
		}

		private Button AddButton(FlowLayoutPanel panel, string text, Result result)
		{
			Button button = new Button { Text = text };
			// Close ends the modal loop after the choice is stored.
			button.Click += delegate { m_result = result; Close(); };
			panel.Controls.Add(button);
			return button;
		}

		public Result ShowDialog(IWin32Window owner, string file)
		{
			m_text.Text = string.Format("The file '{0}' already exists.\n\nDo you want to overwrite it?", file);
			m_result = Result.cancel;
			ShowDialog(owner);
			return m_result;
		}
	}
}
