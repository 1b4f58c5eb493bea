/*
 * Reads and writes the catalog manager's per-user options under the editor's current-user settings
 * root, in the subkeys Interface, Adding and Extracting. Flags are stored as integers where
 * nonzero means true, and missing Interface or Extracting preset values fall back to defaults. The
 * load methods combine the Preset subkey with the editor-wide compression type and with rule lists
 * loaded from the parent subkey.
 */
using System.Windows.Forms;

namespace GALRALIX.X3E.CatManager.Settings
{
	class Settings
	{
		SettingsKey m_root;
		GALRALIX.X3E.Settings m_settings;

		public Settings(IX3Editor editor)
		{
			m_root = editor.settings.currentUserRoot;
			m_settings = editor.settings;
		}

		public bool showDetailedFileInfo
		{
			// A missing Interface key reads as false.
			get { using(var key = m_root.OpenSubKey("Interface")) return key != null ? key.GetIntValue("ShowDetailedFileInfo") != 0 : false; }
		}

		public bool modPanelVisible
		{
			get { using(var key = m_root.OpenSubKey("Interface")) return key != null ? key.GetIntValue("ModPanelVisible") != 0 : false; }
			set { using(var key = m_root.CreateSubKey("Interface")) key.SetValue("ModPanelVisible", value); }
		}

		public FileOperations.AddFilesPreset LoadAddFilesPreset()
		{
			var p = new FileOperations.AddFilesPreset();
			// CreateSubKey makes sure Adding exists for the rule loaders, while Preset may be
			// absent and key then null; each LoadEnum call still receives a default value.
			var addingKey = m_root.CreateSubKey("Adding");
			var key = addingKey.OpenSubKey("Preset");

			p.compressionMethod		= EnumLoader.LoadEnum<FileOperations.CompressionMethod>(key, "CompressionMethod", FileOperations.CompressionMethod.auto);
			p.compressionPolicy		= EnumLoader.LoadEnum<FileOperations.CompressionPolicy>(key, "CompressionPolicy", FileOperations.CompressionPolicy.auto);
			p.overwritePolicy		= EnumLoader.LoadEnum(key, "OverwritePolicy", FileOperations.OverwritePolicy.ask);
			if(key != null)
				key.Close();

			p.defaultCompressionMethod = m_settings.compressionType;
			p.compressionFilter = new FileOperations.CompressionFilter(ExtensionListLoader.Load(addingKey));
			p.renameRules = ExtensionRenameRulesLoader.LoadAdd(addingKey);

			addingKey.Close();
			return p;
		}

		public void SaveAddFilesPreset(FileOperations.AddFilesPreset preset)
		{
			var key = m_root.CreateSubKey("Adding\\Preset");
			// Enums are saved by name with ToString.
			key.SetValue("CompressionMethod",	preset.compressionMethod.ToString());
			key.SetValue("CompressionPolicy",	preset.compressionPolicy.ToString());
			key.SetValue("OverwritePolicy",		preset.overwritePolicy.ToString());
			key.Close();
		}

		public FileOperations.ExtractFilesPreset LoadExtractFilesPreset()
		{
			var p = new FileOperations.ExtractFilesPreset();
			var extKey = m_root.CreateSubKey("Extracting");
			var key = extKey.OpenSubKey("Preset");
			if(key != null)
			{
				p.directory = key.GetStringValue("LastDirectory");
				// Decompress defaults to on and QueueBobFiles to off when their values are
				// missing.
				p.decompress = key.GetIntValue("Decompress", 1) != 0;
				p.queueBobFiles = key.GetIntValue("QueueBobFiles", 0) != 0;
			}

			// Runs outside the null check, passing key even when it is null, along with the ask
			// default.
			p.overwritePolicy = EnumLoader.LoadEnum(key, "OverwritePolicy", FileOperations.OverwritePolicy.ask);
			if(key != null)
				key.Close();

			p.mimeRenameRules = MimeRenameRulesLoader.Load(extKey);
			p.extensionRenameRules = ExtensionRenameRulesLoader.LoadExtract(extKey);

			extKey.Close();
			return p;
		}

		public void SaveExtractFilesPreset(FileOperations.ExtractFilesPreset preset)
		{
			// Creates Extracting and Preset if needed before writing.
			var key = m_root.CreateSubKey("Extracting\\Preset");
			key.SetValue("LastDirectory", preset.directory);
			key.SetValue("Decompress", preset.decompress);
			key.SetValue("OverwritePolicy", preset.overwritePolicy);
			key.SetValue("QueueBobFiles", preset.queueBobFiles);
			key.Close();
		}
	}
}
