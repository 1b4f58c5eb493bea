/*
 * Dialog for a new text resource file. The name is typed or picked with the browse dialog, and the
 * language starts from the editor's current language ID, or 44 when that is not positive. Apply
 * writes an empty string resource file with that language at once. It sets fileName only when the
 * write succeeds, so a caller reads fileName after OK.
 */
using System.Windows.Forms;
using GALRALIX.X2Core.X2FD;

using File = GALRALIX.X2Core.X2FD.File;

namespace GALRALIX.X3E.TextResourceEditor
{
	/// <summary>
	/// Asks for the name and language of a new text resource file and creates it empty
	/// (compressed when its extension is .pck).
	/// </summary>
	internal class NewFileDialog : EditDialog
	{
		private IX3Editor m_editor;
		private TextBox nameEdit;
		private NumericUpDown languageEdit;

		public string fileName { get; private set; }

		public NewFileDialog(IX3Editor editor)
			: base("New Text Resource File")
		{
			m_editor = editor;
			nameEdit = AddRow("File name:", new TextBox(), false);
			// The button row has an empty label, and resetting Dock keeps the button at its own
			// size instead of filling the column.
			Button browse = AddRow("", new Button(), false);
			browse.Text = "Browse...";
			browse.Dock = DockStyle.None;
			browse.Click += delegate { Browse(); };
			languageEdit = AddIdRow("Language ID:");
			languageEdit.Value = editor.stringResources.langID > 0 ? editor.stringResources.langID : 44;
		}

		private void Browse()
		{
			X2FileDialog dialog = new X2FileDialog();
			dialog.mode = X2FileDialog.Mode.save;
			dialog.fileName = nameEdit.Text;
			dialog.filter = "XML Resource Files (*.xml)|*.xml|Compressed XML Resource Files (*.pck)|*.pck";
			if (dialog.ShowDialog(this) == DialogResult.OK)
				nameEdit.Text = dialog.fileName;
		}

		protected override bool Apply()
		{
			try
			{
				X2Core.StringResources.File file = new X2Core.StringResources.File();
				file.langID = (int)languageEdit.Value;
				// A .pck extension in any letter case gets the editor's configured compression
				// type, and any other extension is written plain; e.g. "a.PCK" is compressed,
				// "a.xml" is not.
				FileType type = string.Compare(System.IO.Path.GetExtension(nameEdit.Text), ".pck", true) == 0 ? m_editor.settings.compressionType : FileType.plain;
				using (File dst = File.OpenConvert(nameEdit.Text, CreateDisposition.CreateAlways, type))
					file.SaveToFile(dst);
			}
			catch (System.Exception ex)
			{
				// Any exception raised while creating or writing the file is shown here and keeps
				// the dialog open, with fileName not set.
				ShowError(ex.Message);
				return false;
			}
			fileName = nameEdit.Text;
			return true;
		}
	}
}
