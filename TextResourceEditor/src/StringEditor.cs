/*
 * Dialog that either adds a new string to a page or edits the raw text of an existing one.
 * ShowDialog(owner, page, str) must be used, because it stores the page and the string that Apply
 * later reads.
 */
using System;
using System.Windows.Forms;
using GALRALIX.X2Core.StringResources;

using String = GALRALIX.X2Core.StringResources.String;

namespace GALRALIX.X3E.TextResourceEditor
{
	/// <summary>
	/// Creates a string in a page or edits the text of one.
	/// </summary>
	internal class StringEditor : EditDialog
	{
		private NumericUpDown idEdit;
		private TextBox textEdit = new TextBox();
		private Page m_page;

		public String theString { get; private set; }

		public StringEditor()
			: base("String")
		{
			idEdit = AddIdRow("ID:");
			textEdit.Multiline = textEdit.AcceptsReturn = true;
			textEdit.ScrollBars = ScrollBars.Vertical;
			AddRow("Text:", textEdit, true);
			ClientSize = new System.Drawing.Size(480, 300);
		}

		/// <summary>Shows the dialog for a new string (str is null) or to edit str.</summary>
		public DialogResult ShowDialog(IWin32Window owner, Page page, String str)
		{
			m_page = page;
			theString = str;
			// An existing string keeps its ID, so the ID can only be edited for a new string.
			idEdit.Enabled = str == null;
			if (str != null)
			{
				idEdit.Value = str.id;
				// Stored text uses "\n", while the multiline TextBox needs "\r\n"; Apply converts
				// it back.
				textEdit.Text = str.rawText.Replace("\n", "\r\n");
			}
			else
			{
				// A new string proposes one above the highest ID in the page, so IDs 3 and 7 give
				// 8 and an empty page gives 1.
				int max = 0;
				foreach (String s in page)
					max = Math.Max(max, s.id);
				idEdit.Value = max + 1;
			}
			return ShowDialog(owner);
		}

		protected override bool Apply()
		{
			try
			{
				// If CreateString rejects the ID, the error is shown and no text is written;
				// theString stays null, so the next Apply tries to create the string again.
				if (theString == null)
					theString = m_page.CreateString((int)idEdit.Value);
			}
			catch (ArgumentException ex)
			{
				ShowError(ex.Message);
				return false;
			}
			theString.rawText = textEdit.Text.Replace("\r\n", "\n");
			return true;
		}
	}
}
