/*
 * Dialog that creates or edits a page of a PageContainer. ShowDialog fills the fields from the
 * given page, or for a new page proposes an ID one above the highest in the container. Apply
 * rejects an ID used by another page and creates the page only at that point if none was given. It
 * then writes the fields, and page holds the result afterwards.
 */
using System;
using System.Windows.Forms;
using GALRALIX.X2Core.StringResources;

namespace GALRALIX.X3E.TextResourceEditor
{
	/// <summary>
	/// Creates a page or edits the id, title, description and voice flag of one.
	/// </summary>
	internal class PageEditor : EditDialog
	{
		private NumericUpDown idEdit;
		private TextBox nameEdit;
		private TextBox descriptionEdit;
		private CheckBox voiceCheck;
		private PageContainer m_container;

		public Page page { get; private set; }

		public PageEditor()
			: base("Page")
		{
			idEdit = AddIdRow("ID:");
			nameEdit = AddRow("Title:", new TextBox(), false);
			descriptionEdit = AddRow("Description:", new TextBox(), false);
			voiceCheck = AddRow("", new CheckBox(), false);
			voiceCheck.Text = "Voice";
		}

		/// <summary>Shows the dialog for a new page (page is null) or to edit page.</summary>
		public DialogResult ShowDialog(IWin32Window owner, PageContainer container, Page page)
		{
			m_container = container;
			this.page = page;
			if (page != null)
			{
				idEdit.Value = page.id;
				nameEdit.Text = page.name;
				descriptionEdit.Text = page.description;
				voiceCheck.Checked = page.voice;
			}
			else
			{
				// For an empty container max stays 0, so the first proposed ID is 1; with pages 3
				// and 7 it proposes 8.
				int max = 0;
				foreach (Page p in container)
					max = Math.Max(max, p.id);
				idEdit.Value = max + 1;
			}
			return ShowDialog(owner);
		}

		protected override bool Apply()
		{
			int id = (int)idEdit.Value;
			Page other = m_container.Find(id);
			// Finding the edited page itself is allowed, so keeping a page's own ID passes.
			if (other != null && other != page)
			{
				ShowError(string.Format("Page {0} already exists.", id));
				return false;
			}
			if (page == null)
				page = m_container.CreatePage(id);
			page.id = id;
			// An empty title or description is stored as null, not as an empty string.
			page.name = nameEdit.Text.Length > 0 ? nameEdit.Text : null;
			page.description = descriptionEdit.Text.Length > 0 ? descriptionEdit.Text : null;
			page.voice = voiceCheck.Checked;
			return true;
		}
	}
}
