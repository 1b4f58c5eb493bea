/*
 * Shows an open or save dialog that can step from the ordinary file system into .cat catalogs.
 * RunDialog picks the starting mode from the current file name. Show then loops between a standard
 * FileDialog and a CatFileDialog until the shared m_dialogResult becomes OK or Cancel; picking a
 * .cat file in the file dialog opens the catalog dialog recursively. On OK, fileName and
 * filterIndex hold the choice, and the catalog dialog's size is restored and saved through
 * Program.settings.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Drawing.Design;
using GALRALIX.X2Core.X2FD;
using GALRALIX.Text;

namespace GALRALIX.X3E
{
	public class X2FileDialog : CommonDialog
	{
		public enum Mode
		{
			open,
			save
		}

		enum BrowseMode
		{
			file,
			catalog
		}

		DialogResult m_dialogResult;
		IWin32Window m_owner;

		public Mode mode
		{
			get;
			set;
		}

		public string fileName
		{
			get;
			set;
		}

		public string initialDirectory
		{
			get;
			set;
		}

		public string filter
		{
			get;
			set;
		}

		public int filterIndex
		{
			get;
			set;
		}

		public DialogResult DialogResult
		{
			get
			{
				return m_dialogResult;
			}
		}

		private string caption
		{
			get
			{
				return mode == Mode.open ? "Open" : "Save";
			}
		}

		public X2FileDialog()
		{
			filterIndex = -1;
		}

		public override void Reset()
		{
		}

		protected override bool RunDialog(IntPtr hwndOwner)
		{
			m_dialogResult = DialogResult.None;
			m_owner = Control.FromHandle(hwndOwner);
			BrowseMode browseMode = string.IsNullOrEmpty(fileName) || !fileName.StartsWith("vfs://") && !fileName.Contains("::")
				? BrowseMode.file
				: BrowseMode.catalog;
			try
			{
				Show(fileName, browseMode);
			}
			catch (System.Exception e)
			{
				// An exception is shown in a message box instead of propagating; the return value
				// still follows m_dialogResult.
				MessageBox.Show(m_owner, e.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Stop);
			}
			return m_dialogResult == System.Windows.Forms.DialogResult.OK;
		}

		bool IsFileCatalog(string name)
		{
			return string.Compare(System.IO.Path.GetExtension(name), ".cat", true) == 0;
		}

		void Show(string fileName, BrowseMode browseMode)
		{
			if (fileName == null)
				fileName = "";
			// filterIndex starts at -1, so unless the caller sets a positive index it is derived
			// from the file name.
			if (filterIndex <= 0)
				filterIndex = GetFilterIndex(fileName);
			while (DialogResult != DialogResult.OK && DialogResult != DialogResult.Cancel)
			{
				if (browseMode == BrowseMode.file)
				{
					FileDialog dialog;
					if (mode == Mode.save)
					{
						SaveFileDialog saveDialog = new SaveFileDialog();
						dialog = saveDialog;
						dialog.FileOk += fileDialog_FileOk;
						// The built-in overwrite prompt is replaced by fileDialog_FileOk, which
						// asks only for existing files that are not .cat catalogs, since picking a
						// catalog leads into the catalog dialog.
						saveDialog.OverwritePrompt = false;
					}
					else
					{
						dialog = new OpenFileDialog();
					}
					// SafePath returns an empty string for names System.IO.Path rejects, and
					// initialDirectory is then used.
					var path = SafePath.GetDirectoryName(fileName);
					if (string.IsNullOrEmpty(path))
						path = initialDirectory;
					dialog.InitialDirectory = path;
					dialog.FileName = SafePath.GetFileName(fileName);
					dialog.Filter = filter;
					dialog.FilterIndex = filterIndex;
					if (dialog.ShowDialog(m_owner) == DialogResult.OK)
					{
						filterIndex = dialog.FilterIndex;
						if (IsFileCatalog(dialog.FileName))
							Show(dialog.FileName, BrowseMode.catalog);
						else
						{
							this.fileName = dialog.FileName;
							m_dialogResult = DialogResult.OK;
						}
					}
					else
						m_dialogResult = DialogResult.Cancel;
					if (dialog is SaveFileDialog)
						dialog.FileOk -= fileDialog_FileOk;
					dialog.Dispose();
				}
				else
				{
					var dlg = CreateCatDialog();
					dlg.FileName = fileName;
					dlg.filter = filter;
					dlg.filterIndex = filterIndex;
					m_dialogResult = mode == Mode.open ? dlg.ShowOpen(m_owner) : dlg.ShowSave(m_owner);
					if (DialogResult == DialogResult.OK)
					{
						this.fileName = dlg.FileName;
						filterIndex = dlg.filterIndex;
					}
					else
					{
						string p, c;
						GALRALIX.X2Core.X2FD.Path.Parse(fileName, out p, out c);
						if (!string.IsNullOrEmpty(p))
							fileName = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(p), System.IO.Path.GetFileName(c));
						if (fileName.StartsWith("vfs://"))
							fileName = "";
					}
					SaveCatDialogState(dlg);
					dlg.Dispose();
					browseMode = BrowseMode.file;
				}
			}
		}

		CatFileDialog CreateCatDialog()
		{
			var dialog = new CatFileDialog();
			Program.settings.LoadWindowData("CatDialog", dialog, Settings.WindowDataType.size);
			return dialog;
		}

		void SaveCatDialogState(CatFileDialog dlg)
		{
			Program.settings.SaveWindowData("CatDialog", dlg, Settings.WindowDataType.size);
		}

		void fileDialog_FileOk(object sender, System.ComponentModel.CancelEventArgs e)
		{
			var filedlg = sender as FileDialog;
			var name = filedlg.FileName;
			if (System.IO.File.Exists(name) && !IsFileCatalog(name))
			{
				if (MessageBox.Show(m_owner, string.Format("{0} already exists.\nDo you want to replace it?", name), caption, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
					e.Cancel = true;
			}
		}

		/// <summary>
		/// The filter string alternates descriptions and patterns, so patterns sit at odd indexes,
		/// each holding ';'-separated wildcards. The result is 1-based, as FileDialog.FilterIndex
		/// expects, with 0 when nothing matches. Example: Text|*.txt|All|*.* with a.txt matches at
		/// i = 1 and returns 1.
		/// </summary>
		int GetFilterIndex(string fileName)
		{
			if (fileName == null)
				return 0;
			var filters = filter.Split('|');
			for (int i = 1; i < filters.Length; i+=2)
			{
				var ext = filters[i].Split(';');
				foreach (var e in ext)
				{
					if (Wildcard.IsFileNameMatch(fileName, e.Trim()))
						return (i-1)/2 + 1;
				}
			}
			return 0;
		}

		/// <summary>
		/// Wraps System.IO.Path so a name it rejects gives an empty string instead of an exception.
		/// </summary>
		private static class SafePath
		{
			public static string GetDirectoryName(string path)
			{
				try
				{
					return System.IO.Path.GetDirectoryName(path);
				}
				catch { return string.Empty; }
			}

			public static string GetFileName(string path)
			{
				try
				{
					return System.IO.Path.GetFileName(path);
				}
				catch { return string.Empty; }
			}
		}
	}
}
