using System;
using System.Windows.Forms;

namespace GALRALIX.X3E
{
	/// <summary>
	/// Reports an exception to the user: its message, then its type and call stack.
	/// </summary>
	internal static class ExceptionDialog
	{
		/// <summary>
		/// The owner window is the parent of the modal box. The caption is the application's
		/// product name.
		/// </summary>
		public static void Show(IWin32Window owner, Exception ex)
		{
			// StackTrace is null for an exception that was never thrown, so that part comes out
			// empty.
			MessageBox.Show(owner, String.Format("{0}\n\n{1}:\n{2}", ex.Message, ex.GetType().FullName, ex.StackTrace), Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
		}
	}
}
