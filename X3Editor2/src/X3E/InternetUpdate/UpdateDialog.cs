/*
 * Shows a three-part message with a row of buttons chosen by a MessageBoxButtons value.
 * ShowDialog2 waits for the owner's window handle and, when called from another thread, reruns
 * itself on the owner's thread. It then builds the buttons from BUTTONS and shows the form
 * modally.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace GALRALIX.X3E.InternetUpdate
{
	// Message box of the update: a text above, a scrollable text (versions, changelogs, files) and a question below.
	class UpdateDialog : Form
	{
		/// <summary>
		/// One row per MessageBoxButtons value in enum order, OK through RetryCancel, so the enum
		/// value is used directly as the row index.
		/// </summary>
		static readonly DialogResult[][] BUTTONS = {
			new DialogResult[] { DialogResult.OK },
			new DialogResult[] { DialogResult.OK, DialogResult.Cancel },
			new DialogResult[] { DialogResult.Abort, DialogResult.Retry, DialogResult.Ignore },
			new DialogResult[] { DialogResult.Yes, DialogResult.No, DialogResult.Cancel },
			new DialogResult[] { DialogResult.Yes, DialogResult.No },
			new DialogResult[] { DialogResult.Retry, DialogResult.Cancel }
		};

		Label m_upper = new Label();
		TextBox m_middle = new TextBox();
		Label m_lower = new Label();
		FlowLayoutPanel m_buttons = new FlowLayoutPanel();

		public UpdateDialog()
		{
			Text = Application.ProductName;
			Size = new Size(480, 360);
			StartPosition = FormStartPosition.CenterParent;
			MinimizeBox = MaximizeBox = ShowInTaskbar = false;
			m_middle.Multiline = m_middle.ReadOnly = true;
			m_middle.ScrollBars = ScrollBars.Both;
			m_middle.Dock = DockStyle.Fill;
			m_upper.Dock = DockStyle.Top;
			m_lower.Dock = m_buttons.Dock = DockStyle.Bottom;
			m_upper.Height = m_lower.Height = 40;
			m_upper.TextAlign = m_lower.TextAlign = ContentAlignment.MiddleLeft;
			m_buttons.Height = 35;
			m_buttons.FlowDirection = FlowDirection.RightToLeft;
			// Docking is resolved from the last-added control backwards, so the top label and the
			// bottom strips claim their edges before the text box fills the rest.
			Controls.AddRange(new Control[] { m_middle, m_lower, m_buttons, m_upper });
		}

		public string upperText { get { return m_upper.Text; } set { m_upper.Text = value; } }
		public string middleText { get { return m_middle.Text; } set { m_middle.Text = value; } }
		public string lowerText { get { return m_lower.Text; } set { m_lower.Text = value; } }

		public DialogResult ShowDialog2(IWin32Window owner, MessageBoxButtons buttons)
		{
			// the update thread shows its dialogs on the owner's thread, once the owner is up
			Control c = owner as Control;
			while (c != null && !c.IsHandleCreated && !c.IsDisposed) Thread.Sleep(100);
			// When called off the owner's thread, Invoke reruns this method there, where
			// InvokeRequired is false, and blocks until that dialog has closed, returning its
			// result.
			if (c != null && c.InvokeRequired)
				return (DialogResult)c.Invoke(new System.Func<DialogResult>(delegate { return ShowDialog2(owner, buttons); }));

			DialogResult[] results = BUTTONS[(int)buttons];
			// Buttons are added last-to-first into a right-to-left panel, so they read in row
			// order from the left. For OKCancel, Cancel is Controls[0] and OK is Controls[1].
			for (int i = results.Length - 1; i >= 0; i--)
			{
				Button b = new Button();
				b.Text = results[i].ToString();
				b.DialogResult = results[i];
				m_buttons.Controls.Add(b);
			}
			// The row's first result becomes the Enter button and its last the Escape button, for
			// example Yes and No for YesNo; with a single OK both are the same button.
			AcceptButton = (IButtonControl)m_buttons.Controls[results.Length - 1];
			CancelButton = (IButtonControl)m_buttons.Controls[0];
			ActiveControl = (Control)AcceptButton;
			return ShowDialog(owner);
		}
	}
}
