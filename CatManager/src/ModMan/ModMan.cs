/*
 * Lists the .cat catalogue files in the configured mod directory and lets the user activate, open,
 * create or delete them through a context menu, a double-click or the Delete key. Init stores the
 * catalogue manager and subscribes to its create, delete and game-data events, and the Dispose
 * override unsubscribes those same three handlers. Create and delete requests go through the
 * catalogue manager, whose events then update the list. The active mod lives in the editor
 * settings and is shown in bold.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using System.Drawing;
using GALRALIX;


namespace GALRALIX.X3E.CatManager.ModMan
{
	internal partial class ModMan : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// Null until Init runs; the handlers that act on mods all dereference it, so Init must be
		/// called before the control is used.
		/// </summary>
		private IX3CatManager m_catMan;

		#region Construction

        public ModMan()
		{
			InitializeComponent();

			// The traits render each item from its file path, showing only the file name without
			// extension.
			modView.traits = new ModTraits();
		}

        public void Init(IX3CatManager catMan)
        {
            m_catMan = catMan;
			catMan.catalogCreated += OnCatalogCreated;
            catMan.catalogDeleted += OnCatalogDeleted;
			catMan.editor.GameDataChanged += OnGameDataChanged;

			// Fills the list straight away so the control reflects the mod directory without
			// waiting for an event.
			Refresh();
        }
		#endregion

		#region Implementation
		/// <summary>
		/// Full path of the first selected catalogue, taken from the item's Tag, or null when
		/// nothing is selected.
		/// </summary>
		public string selectedMod
		{
			get { return modView.SelectedItems.Count > 0 ? (string)modView.SelectedItems[0].Tag : null; }
		}

        private void modView_Resize(object sender, System.EventArgs e)
		{
			// Keeps the single header-less column 20 pixels narrower than the list itself.
			modView.Columns[0].Width = modView.Width-20;
		}

		private void ShowMods(string path)
		{
            // Read once before the list is rebuilt, so each file is compared against the same
            // active mod.
            string activeMod = m_catMan.editor.settings.activeMod;

			modView.Items.Clear();

			// A null or missing directory leaves the list empty, because Directory.Exists returns
			// false for both.
			if (Directory.Exists(path))
			{
				foreach (string catFile in Directory.GetFiles(path, "*.cat"))
				{
					// Add the catalogue to the list
					ListViewItem item = modView.Items.Add(catFile);

					// If this is the active catalogue then make it bold
					if (String.Compare(catFile, activeMod, true) == 0)
						item.Font = new Font(modView.Font, FontStyle.Bold);
				}
			}

            // Selecting and focusing the first entry lets the keyboard and context menu act on a
            // mod right after a refresh.
            if (modView.Items.Count > 0)
            {
                modView.Items[0].Selected = true;
                modView.Items[0].Focused = true;
            }
		}

		private void activateToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			ToggleActivate();
		}

		private void openToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			OpenMod();
		}

		private void newToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            NewMod();
		}

        private void deleteToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			DeleteMod();
		}

		private void ToggleActivate()
		{
			string mod = selectedMod;

			if (mod != null)
			{
                // Case-insensitive, so "A.cat" and "a.CAT" count as the same mod; selecting the
                // active mod clears it, any other mod replaces it.
                bool setInactive = String.Compare(m_catMan.editor.settings.activeMod, mod, true) == 0;
                try
                {
                    if (setInactive)
                        m_catMan.editor.settings.activeMod = null;
                    else
                        m_catMan.editor.settings.activeMod = mod;
                }
                catch (Exception ex)
                {
                    MessageBox.Show(this, String.Format("Error setting active mod:\n\n{0}", ex.Message), m_catMan.editor.plugin.pluginName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    // On a failed settings change the list is left untouched.
                    return;
                }

				modView.Reload();

                // After the reload the item is found again by path so its font and selection can
                // be set to match the new state.
                int selIndex = modView.Items.IndexOf(mod);
                if (selIndex != -1)
                {
				    ListViewItem item = modView.Items[selIndex];

				    item.Font = new Font(modView.Font, setInactive ? FontStyle.Regular : FontStyle.Bold);

				    item.Focused = true;
				    item.Selected = true;
                }
			}
		}

		private void OpenMod()
		{
			if (selectedMod != null)
                m_catMan.editor.OpenFile(selectedMod, m_catMan.editor.plugin.pluginID);
		}

		private void NewMod()
        {
            // Ask the user for the name of the mod to create
            NameDialog checker = new NameDialog();
            // The delegate validates the typed name: empty names and names with characters not
            // allowed in file names raise an exception.
            if (checker.ShowDialog(this, "Enter new mod name", "Mod name", "", delegate(string name)
                {
                    if (String.IsNullOrEmpty(name))
                        throw new ApplicationException("You must enter a name.");

                    if (name.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
                        throw new ApplicationException("Name contains invalid characters - it must be a valid file name.");
                }) != DialogResult.OK)
                return;

            string newExtractorBaseFileName = Path.Combine(m_catMan.editor.settings.modDirectory, checker.value);
            // Adds .cat only when missing, checked case-insensitively: "Mod1" becomes "Mod1.cat",
            // while "Mod1.CAT" stays as typed.
            if (String.Compare(Path.GetExtension(newExtractorBaseFileName), ".cat", true) != 0)
                newExtractorBaseFileName += ".cat";

            // Create the mod directory if it doesn't exist
            try
            {
                Directory.CreateDirectory(m_catMan.editor.settings.modDirectory);
            }
            catch (Exception exc)
            {
                MessageBox.Show(this, String.Format("Error creating directory '{0}':\n\n{1}", m_catMan.editor.settings.modDirectory, exc.Message), m_catMan.editor.plugin.pluginName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // Create the base mod file
            try
            {
                // The returned name replaces the requested one, so the file that is opened is the
                // one the manager reports creating.
                newExtractorBaseFileName = m_catMan.CreateCatalog(newExtractorBaseFileName);
            }
            catch (Exception exc)
            {
                MessageBox.Show(this, String.Format("Error creating catalog:\n\n{0}", exc.Message), m_catMan.editor.plugin.pluginName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // Open the base mod file
            m_catMan.editor.OpenFile(newExtractorBaseFileName, m_catMan.editor.plugin.pluginID);
		}

		private void DeleteMod()
		{
			string mod = selectedMod;
			if (mod == null)
				return;

            // Confirm deletion with user
            if (MessageBox.Show(String.Format("Are you sure you want to delete mod '{0}'?", mod), m_catMan.editor.plugin.pluginName, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                return;

            // Delete it
            try
            {
                // The list is not changed here; the item disappears when the manager raises
                // catalogDeleted and OnCatalogDeleted removes it.
                m_catMan.DeleteCatalog(mod);
            }
            catch (Exception exc)
            {
                MessageBox.Show(this, String.Format("Error deleting catalog '{0}':\n{1}", mod, exc.Message), m_catMan.editor.plugin.pluginName, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
		}

		private void contextMenu_Opening(object sender, System.ComponentModel.CancelEventArgs e)
		{
			string mod = selectedMod;

			// With nothing selected and no active mod both values are null and compare equal, so
			// the text reads "Deactivate" while the item stays disabled.
			bool setInactive = String.Compare(mod, m_catMan.editor.settings.activeMod, true) == 0;

			activateToolStripMenuItem.Text = setInactive ? "Deactivate" : "Set as active";
			activateToolStripMenuItem.Enabled = mod != null;
			deleteToolStripMenuItem.Enabled = activateToolStripMenuItem.Enabled;
			openToolStripMenuItem.Enabled = activateToolStripMenuItem.Enabled;
			// Creating a mod needs a target directory, so New is unavailable when none is
			// configured.
			newToolStripMenuItem.Enabled = m_catMan.editor.settings.modDirectory != null;
		}

		private void modView_ItemActivate(object sender, System.EventArgs e)
		{
			OpenMod();
		}

		private void modView_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			// Only a bare Delete key deletes; combinations with Shift, Ctrl or Alt are ignored.
			if (e.Modifiers == Keys.None && e.KeyCode == Keys.Delete)
				DeleteMod();
		}

		private void OnCatalogCreated(string fileName)
		{
			// Ignore when a catalog is created that isn't a mod
			if (String.IsNullOrEmpty(fileName) || m_catMan.editor.settings.modDirectory == null)
				return;

			// Only catalogues whose path starts with the mod directory, ignoring case, trigger a
			// full rebuild of the list.
			if (! fileName.StartsWith(m_catMan.editor.settings.modDirectory, StringComparison.CurrentCultureIgnoreCase))
				return;

			// Refresh the display to show the new mod
			Refresh();
        }

		/// <summary>
		/// Removes the entry by path without checking the mod directory, so deletions elsewhere
		/// simply find nothing to remove.
		/// </summary>
		private void OnCatalogDeleted(string fileName)
		{
			// Ignore when a catalog is deleted that isn't a mod
			if (String.IsNullOrEmpty(fileName))
				return;

			// Delete the file from the view
			modView.Items.Remove(fileName);
		}

		private void OnGameDataChanged()
		{
			Refresh();
		}

		/// <summary>
		/// Rebuilds the whole list from disk.
		/// </summary>
		private void Refresh()
		{
			ShowMods(m_catMan.editor.settings.modDirectory);
		}
		#endregion

		#region ModTraits  
		private class ModTraits : GALRALIX.UI.ObjectListViewTraits<string>
		{
			public override void UpdateListItem(ListViewItem item, string o)
			{
				item.Text = Path.GetFileNameWithoutExtension(o);
			}
		}
		#endregion		
	}
}
