using System.Collections.Generic;
using System.Windows.Forms;
using GALRALIX.X2Core.HFS;

namespace GALRALIX.X3E.CatManager
{
	/// <summary>
	/// Asks where and how files are extracted; .bob files can be queued in the BOD compiler when it is there.
	/// </summary>
	internal class ExtractFilesDialog : RowDialog
	{
		TextBox m_directory;

		public DialogResult ShowDialog(IWin32Window owner, FileOperations.ExtractFilesPreset preset, List<HfsNode> nodes, IX3ComponentInfo bodCompiler)
		{
			Text = "Extract " + FileNameFormatter.GetNameForFiles(nodes);
			m_directory = AddRow("Directory:", new TextBox { Text = preset.directory });
			Button browse = AddRow(null, new Button { Text = "Browse...", AutoSize = true });
			browse.Anchor = AnchorStyles.Right;
			browse.Click += delegate
			{
				using(FolderBrowserDialog dlg = new FolderBrowserDialog { SelectedPath = m_directory.Text })
					if(dlg.ShowDialog(this) == DialogResult.OK)
						m_directory.Text = dlg.SelectedPath;
			};
			CheckBox decompress = AddRow(null, new CheckBox { Text = "Decompress files (and rename them by the rules)", Checked = preset.decompress, AutoSize = true });
			ComboBox overwrite = AddChoice("Existing files:", preset.overwritePolicy);
			CheckBox queue = AddRow(null, new CheckBox { AutoSize = true, Enabled = bodCompiler != null, Checked = bodCompiler != null && preset.queueBobFiles,
				Text = string.Format("Queue extracted .bob files in {0}", bodCompiler != null ? bodCompiler.pluginName : "the BOD compiler") });
			if(ShowDialog(owner) != DialogResult.OK)
				return DialogResult.Cancel;

			preset.directory = m_directory.Text;
			preset.decompress = decompress.Checked;
			preset.overwritePolicy = (FileOperations.OverwritePolicy)overwrite.SelectedItem;
			preset.queueBobFiles = queue.Checked;
			return DialogResult.OK;
		}

		protected override void OnOK()
		{
			if(m_directory.Text.Trim().Length == 0)
				throw new System.ApplicationException("Enter the directory to extract to.");
		}
	}
}
