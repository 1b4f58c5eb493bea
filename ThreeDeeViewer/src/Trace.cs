/*
 * Collects loading errors in one static list and raises errorAdded for each new message.
 * TraceWindow first fills its list box with the messages so far, then follows the event, and
 * unsubscribes when it closes so that the static event stops referencing the form.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace GALRALIX.X3E.ThreeDeeViewer
{
	/// <summary>
	/// Errors met while loading, shown by the Trace window.
	/// </summary>
	static class Trace
	{
		static List<string> s_messages = new List<string>();

		public static event Action<string> errorAdded;

		/// <summary>
		/// Callers get a read-only view and can add messages only through AddError.
		/// </summary>
		public static IList<string> messages { get { return s_messages.AsReadOnly(); } }

		public static void AddError(string format, params object[] args)
		{
			string message = string.Format(format, args);
			s_messages.Add(message);
			if (errorAdded != null)
			{
				errorAdded(message);
			}
		}

		public static void AddError(Exception e)
		{
			// The message is passed as an argument, not as the format, so braces inside it are not
			// parsed; only the message is kept, without the exception type or stack trace.
			AddError("{0}", e.Message);
		}
	}

	class TraceWindow : Form
	{
		ListBox m_list = new ListBox();

		public TraceWindow()
		{
			Text = "Trace";
			ClientSize = new Size(600, 250);
			FormBorderStyle = FormBorderStyle.SizableToolWindow;
			ShowInTaskbar = false;
			m_list.Dock = DockStyle.Fill;
			m_list.HorizontalScrollbar = true;
			Controls.Add(m_list);
			foreach (string message in Trace.messages)
			{
				m_list.Items.Add(message);
			}
			Trace.errorAdded += OnErrorAdded;
		}

		void OnErrorAdded(string message)
		{
			m_list.Items.Add(message);
		}

		protected override void OnFormClosed(FormClosedEventArgs e)
		{
			Trace.errorAdded -= OnErrorAdded;
			base.OnFormClosed(e);
		}
	}
}
