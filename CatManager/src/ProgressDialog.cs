using System;
using System.Drawing;
using System.Windows.Forms;

namespace GALRALIX.X3E.CatManager
{
	/// <summary>
	/// Shows the progress of a copy or delete operation of FileOperations, which closes it when done; Cancel stops it.
	/// </summary>
	internal class ProgressDialog : Form
	{
		public enum Mode
		{
			copy,
			delete
		}

		delegate void ProgressHandler(string text, bool done);

		FileOperations m_ops;
		Label m_text = new Label { Location = new Point(10, 10), Size = new Size(400, 45) };
		ProgressBar m_bar = new ProgressBar { Text = "", Location = new Point(10, 60), Size = new Size(400, 20) };
		Button m_cancel = new Button { Text = "Cancel", Location = new Point(335, 90) };
		int m_done;

		public ProgressDialog()
		{
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.Manual;
			MinimizeBox = MaximizeBox = ShowInTaskbar = false;
			ClientSize = new Size(420, 122);
			// Disabling the button stops a second click from calling Cancel again while the worker
			// is still winding down.
			m_cancel.Click += delegate { m_cancel.Enabled = false; m_ops.Cancel(); };
			CancelButton = m_cancel;
			Controls.AddRange(new Control[] { m_text, m_bar, m_cancel });
		}

		/// <summary>
		/// Subscribes to the progress events of ops; count becomes the bar's maximum, one step per
		/// finished file.
		/// </summary>
		public void Show(FileOperations ops, Mode mode, int count)
		{
			m_ops = ops;
			m_bar.Maximum = count;
			Text = mode == Mode.copy ? "Copying files" : "Deleting files";
			ops.FileCopyStart += OnCopyStart;
			ops.FileCopyEnd += OnCopyEnd;
			ops.FileDeleteStart += OnDeleteStart;
			ops.FileDeleteEnd += OnDeleteEnd;
			Show();
		}

		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			// closing the window cancels; FileOperations closes it when the worker has stopped
			if(e.CloseReason == CloseReason.UserClosing && m_ops.Busy)
			{
				e.Cancel = true;
				m_ops.Cancel();
			}
			base.OnFormClosing(e);
		}

		protected override void OnFormClosed(FormClosedEventArgs e)
		{
			// Unsubscribing here stops a FileOperations that outlives this dialog from calling
			// into a closed form.
			m_ops.FileCopyStart -= OnCopyStart;
			m_ops.FileCopyEnd -= OnCopyEnd;
			m_ops.FileDeleteStart -= OnDeleteStart;
			m_ops.FileDeleteEnd -= OnDeleteEnd;
			base.OnFormClosed(e);
		}

		void OnCopyStart(FileOperations.OperationType operation, string source, string destination)
		{
			Progress(string.Format("{0}\nto {1}", source, destination), false);
		}

		void OnCopyEnd(FileOperations.OperationType operation, string source, string destination)
		{
			Progress(null, true);
		}

		void OnDeleteStart(string file)
		{
			Progress(file, false);
		}

		void OnDeleteEnd(string file)
		{
			Progress(null, true);
		}

		// called from the worker thread
		void Progress(string text, bool done)
		{
			if(InvokeRequired)
			{
				// Controls may only be touched on the thread that created them; Invoke is
				// synchronous, so the worker waits until the UI has updated.
				Invoke(new ProgressHandler(Progress), text, done);
				return;
			}
			if(text != null)
				m_text.Text = text;
			if(done)
				m_bar.Value = Math.Min(++m_done, m_bar.Maximum);
		}
	}
}
