using System.Windows.Forms;
using GALRALIX.Win32;

namespace GALRALIX.X3E.CatManager
{
	static class OverwriteFileDialogEx
	{
		/// <summary>
		/// Asks whether the existing destination is overwritten by the source file.
		/// </summary>
		public static OverwriteFileDialog.Result ShowDialog(this OverwriteFileDialog dialog, IWin32Window owner, EnhancedDataObject.FileDescriptor source, FileOperations.FileInfo destination)
		{
			// Only the destination's file name reaches the dialog's own ShowDialog.
			return dialog.ShowDialog(owner, destination.fileName);
		}
	}
}
