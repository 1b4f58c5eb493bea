/*
 * Edits Program.settings.gameProfiles through the SettingsPage list and rows. It tracks the loaded
 * and the startup profile, which deleting and loading keep pointing at members of the list. The
 * active mod is the game's setting rather than the profile's, so it is shown and written only for
 * the loaded profile. Closing stores the rows and saves the profiles.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace GALRALIX.X3E.Config.Pages
{
	/// <summary>Game profiles: name, data folder, game version, language and active mod of each; which one is loaded.</summary>
	internal class GameProfilesSettings : SettingsPage
	{
		/// <summary>
		/// Kept in the same order as the texts of m_version, so a combo index maps straight to a
		/// version; e.g. index 3 is X3TC with minor X3AP.
		/// </summary>
		private static readonly GameVersion[] VERSIONS = {
			new GameVersion(GameVersion.MajorVersion.X2, GameVersion.MinorVersion.normal),
			new GameVersion(GameVersion.MajorVersion.X3R, GameVersion.MinorVersion.normal),
			new GameVersion(GameVersion.MajorVersion.X3TC, GameVersion.MinorVersion.normal),
			new GameVersion(GameVersion.MajorVersion.X3TC, GameVersion.MinorVersion.X3AP)
		};
		private const string NO_MOD = "(none)";

		private Button m_delete;
		private Button m_load;
		private TextBox m_name;
		private TextBox m_path;
		private ComboBox m_version;
		private ComboBox m_language;
		private ComboBox m_mod;

		private GameProfiles profiles
		{
			get { return Program.settings.gameProfiles; }
		}

		public GameProfilesSettings()
			: base("Game profiles")
		{
			AddList();
			AddButton("Add", delegate
			{
				StoreCurrent();
				GameProfile profile = new GameProfile("New profile");
				profiles.Add(profile);
				FillList(profiles, profile);
			});
			m_delete = AddButton("Delete", delegate
			{
				profiles.Remove((GameProfile)m_list.SelectedItem);
				// Delete is enabled only with more than one profile, so profiles[0] exists here. A
				// removed loaded or startup profile falls back to it.
				if (!profiles.Contains(profiles.loadedProfile))
					profiles.loadedProfile = profiles[0];
				if (!profiles.Contains(profiles.startupProfile))
					profiles.startupProfile = profiles[0];
				FillList(profiles, profiles[0]);
			});
			AddButton("Detect games", delegate
			{
				StoreCurrent();
				Program.settings.CreateGameProfiles(true);
				FillList(profiles, profiles.loadedProfile);
			});
			m_load = AddButton("Load this profile", delegate
			{
				StoreCurrent();
				// Makes the selected profile both loaded and startup; refilling the list moves the
				// " - loaded" mark.
				profiles.startupProfile = profiles.loadedProfile = (GameProfile)m_list.SelectedItem;
				FillList(profiles, profiles.loadedProfile);
			});
			m_name = AddRow("Name:", new TextBox());
			m_path = AddPathRow("Game folder:", true);
			m_version = AddRow("Game version:", new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList });
			m_version.Items.AddRange(new object[] { "X2: The Threat", "X3: Reunion", "X3: Terran Conflict", "X3: Albion Prelude" });
			m_language = AddRow("Language:", new ComboBox { DisplayMember = "fullName", ValueMember = "code" });
			m_language.DataSource = Program.settings.languageCodes;
			m_mod = AddRow("Active mod:", new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList });
		}

		protected override string ItemText(object item)
		{
			GameProfile profile = (GameProfile)item;
			return profile == profiles.loadedProfile ? profile.name + " - loaded" : profile.name;
		}

		protected override void LoadItem(object item)
		{
			GameProfile profile = (GameProfile)item ?? new GameProfile();
			m_name.Text = profile.name;
			m_path.Text = profile.path;
			// A version missing from VERSIONS gives -1, which leaves the combo without a
			// selection; StoreItem then keeps the profile's version.
			m_version.SelectedIndex = Array.IndexOf(VERSIONS, profile.version);
			m_language.SelectedValue = profile.langCode;
			// A code not found among languageCodes is shown as its bare number.
			if (m_language.SelectedIndex < 0)
				m_language.Text = profile.langCode.ToString();
			m_language.Select(0, 0);	// Mono scrolls a text set before the page is laid out out of sight

			// the active mod is the game's own setting, known for the loaded profile only
			m_mod.Items.Clear();
			// The combo was just cleared, so when disabled it has no selection, and StoreItem then
			// leaves activeMod as it is.
			m_mod.Enabled = profile == profiles.loadedProfile && Directory.Exists(Program.settings.modDirectory);
			if (m_mod.Enabled)
			{
				m_mod.Items.Add(NO_MOD);
				foreach (string file in Directory.GetFiles(Program.settings.modDirectory, "*.cat"))
					m_mod.Items.Add(Path.GetFileNameWithoutExtension(file));
				// No active mod selects NO_MOD; otherwise the file name without ".cat" is
				// selected, e.g. a path ending in "mymod.cat" selects "mymod".
				m_mod.SelectedItem = Path.GetFileNameWithoutExtension(Program.settings.activeMod ?? NO_MOD);
			}
			m_delete.Enabled = item != null && profiles.Count > 1;
			m_load.Enabled = item != null;
		}

		protected override void StoreItem(object item)
		{
			if (m_mod.SelectedIndex >= 0)
			{
				// Index 0 is NO_MOD and clears the active mod; any other index rebuilds the .cat
				// path inside the mod folder.
				string mod = m_mod.SelectedIndex > 0 ? Path.Combine(Program.settings.modDirectory, m_mod.SelectedItem + ".cat") : null;
				if (mod != Program.settings.activeMod)
					Program.settings.activeMod = mod;
			}
			GameProfile profile = (GameProfile)item;
			profile.name = m_name.Text;
			profile.path = m_path.Text;
			if (m_version.SelectedIndex >= 0)
				profile.version = VERSIONS[m_version.SelectedIndex];
			// by the shown name: Mono's drop-down, closed with Esc, forgets the selected index but keeps the text
			int language = m_language.FindStringExact(m_language.Text);
			// A name found in the list gives its code. Other text goes through Conversion.atoi,
			// such as the bare number LoadItem shows for an unlisted code.
			profile.langCode = language >= 0 ? ((LanguageCode)m_language.Items[language]).code : Conversion.atoi(m_language.Text);

		}

		public override void OnDisplayed()
		{
			FillList(profiles, profiles.loadedProfile);
		}

		public override void OnClosing()
		{
			StoreCurrent();
			profiles.Save();
		}
	}
}
