/*
 * Loads and saves extension rename rules as numbered subkeys of "RenameRules", each holding a From
 * and a To value. LoadAdd and LoadExtract share one reader and differ only in the defaults used
 * when that subkey is missing. Both read the same subkey name, so the root passed in decides which
 * rule set is read. Save rewrites the whole subkey from the list.
 */
using GALRALIX.X3E;
using GALRALIX.X2Core.HFS;

namespace GALRALIX.X3E.CatManager
{
    class ExtensionRenameRulesLoader
    {
        public static FileOperations.ExtensionRenameRules LoadAdd(SettingsKey root)
        {
            var rules = Load(root);
            if (rules == null)
                rules = CreateAddDefault();

            return rules;
        }
        public static FileOperations.ExtensionRenameRules LoadExtract(SettingsKey root)
        {
            var rules = Load(root);
            if (rules == null)
                rules = CreateExtractDefault();

            return rules;
        }
        /// <summary>
        /// Returns null only when "RenameRules" is absent. A subkey with no records yields an empty
        /// list, so callers then keep zero rules rather than the defaults.
        /// </summary>
        static FileOperations.ExtensionRenameRules Load(SettingsKey root)
        {
            SettingsKey ruleRoot = root.OpenSubKey("RenameRules");           

            if (ruleRoot == null)
                return null;

            FileOperations.ExtensionRenameRules list = new FileOperations.ExtensionRenameRules();

            var subKeys = ruleRoot.GetSubKeyNames();
            // Records are taken in the order GetSubKeyNames returns them.
            foreach (string key in subKeys)
            {
                SettingsKey recordRoot = ruleRoot.OpenSubKey(key);
                FileOperations.ExtensionRenameRecord record = new FileOperations.ExtensionRenameRecord();
                record.from = recordRoot.GetStringValue("From");
                record.to = recordRoot.GetStringValue("To");
                recordRoot.Close();

                list.Add(record);
            }

            ruleRoot.Close();

            return list;
        }

        public static void Save(SettingsKey root, FileOperations.ExtensionRenameRules list)
        {
            // Removing the old subkey first drops records beyond the new count. Saving two rules
            // after three would otherwise leave record "2" behind.
            root.DeleteSubKey("RenameRules");

            int i = 0;
            SettingsKey ruleRoot = root.CreateSubKey("RenameRules");
            foreach (FileOperations.ExtensionRenameRecord record in list)
            {
                SettingsKey recordRoot = ruleRoot.CreateSubKey(i.ToString());
                recordRoot.SetValue("From", record.from);
                recordRoot.SetValue("To", record.to);
                recordRoot.Close();

                i++;
            }
            ruleRoot.Close();
        }

        // Defaults
        public static FileOperations.ExtensionRenameRules CreateAddDefault()
        {
            FileOperations.ExtensionRenameRules list = new FileOperations.ExtensionRenameRules();
            list.Add(new FileOperations.ExtensionRenameRecord("bod", "pbd"));
            list.Add(new FileOperations.ExtensionRenameRecord("bob", "pbb"));
            list.Add(new FileOperations.ExtensionRenameRecord("*", "pck"));

            return list;
        }
        /// <summary>
        /// The extract defaults map "pbd" back to "bod", while "pck" maps to "txt" rather than to
        /// any one of the extensions the add defaults turn into "pck".
        /// </summary>
        public static FileOperations.ExtensionRenameRules CreateExtractDefault()
        {
            FileOperations.ExtensionRenameRules list = new FileOperations.ExtensionRenameRules();
            list.Add(new FileOperations.ExtensionRenameRecord("pbd", "bod"));
            list.Add(new FileOperations.ExtensionRenameRecord("pck", "txt"));

            return list;
        }

    }
}
