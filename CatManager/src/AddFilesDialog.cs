using System.Windows.Forms;

namespace GALRALIX.X3E.CatManager
{
	/// <summary>
	/// Asks how files are added to a catalog: compression method and policy, and what to do with existing files.
	/// </summary>
	internal class AddFilesDialog : RowDialog
	{
		/// <summary>
		/// The preset is passed by ref and changed only on OK, so Cancel leaves it as it was. The
		/// casts below assume each combo holds values of the matching enum.
		/// </summary>
		public DialogResult ShowDialog(IWin32Window owner, string title, ref FileOperations.AddFilesPreset preset)
		{
			Text = title;
			ComboBox method = AddChoice("Compression method:", preset.compressionMethod);
			ComboBox policy = AddChoice("Compress files:", preset.compressionPolicy);
			ComboBox overwrite = AddChoice("Existing files:", preset.overwritePolicy);
			if(ShowDialog(owner) != DialogResult.OK)
				return DialogResult.Cancel;

			preset.compressionMethod = (FileOperations.CompressionMethod)method.SelectedItem;
			preset.compressionPolicy = (FileOperations.CompressionPolicy)policy.SelectedItem;
			preset.overwritePolicy = (FileOperations.OverwritePolicy)overwrite.SelectedItem;
			return DialogResult.OK;
		}
	}
}
