/*
 * Builds, reads and writes the list of rules that map a leading byte signature to a file
 * extension, stored as numbered subkeys under a "MimeRenameRules" settings key. Load returns the
 * built-in defaults when that key or the root is missing, and otherwise keeps only records whose
 * Bytes value parses. Save rewrites the whole key from the given list.
 */
using GALRALIX.X3E;
using GALRALIX.X2Core.HFS;

namespace GALRALIX.X3E.CatManager
{
    static class MimeRenameRulesLoader
    {
        public static FileOperations.MimeRenameRules CreateDefault()
        {
            FileOperations.MimeRenameRules list = new FileOperations.MimeRenameRules();

            // Both xml signatures are kept: the first is the second with three extra leading
            // bytes.
            list.Add(new FileOperations.MimeRenameRecord("xml", new byte[] { 0xEF, 0xBB, 0xBF, 0x3C, 0x3F, 0x78, 0x6D, 0x6C }));
            list.Add(new FileOperations.MimeRenameRecord("xml", new byte[] { 0x3C, 0x3F, 0x78, 0x6D, 0x6C }));

            list.Add(new FileOperations.MimeRenameRecord("bob", new byte[] { 0x42, 0x4F, 0x42, 0x31 }));
            list.Add(new FileOperations.MimeRenameRecord("bob", new byte[] { 0x43, 0x55, 0x54, 0x31 }));

            list.Add(new FileOperations.MimeRenameRecord("dds", new byte[] { 0x44, 0x44, 0x53 }));

            return list;
        }

        public static FileOperations.MimeRenameRules Load(SettingsKey root)
        {
            FileOperations.MimeRenameRules list = new FileOperations.MimeRenameRules();

            // A null root is treated like a missing key, so both fall through to the defaults.
            SettingsKey mimeRoot = (root != null) ? root.OpenSubKey("MimeRenameRules") : null;

            // An existing key with no usable records yields an empty list, not the defaults.
            if (mimeRoot == null)
                return CreateDefault();

            var subKeys = mimeRoot.GetSubKeyNames();
            foreach (string key in subKeys)
            {
                SettingsKey recordRoot = mimeRoot.OpenSubKey(key);
                FileOperations.MimeRenameRecord record = new FileOperations.MimeRenameRecord();
                // Any exception from reading or parsing Bytes is swallowed, so one bad record is
                // skipped instead of aborting the load.
                try
                {
                    record.bytes = FileOperations.MimeRenameRecord.ParseBytes(recordRoot.GetStringValue("Bytes"));
                }
                catch
                {
                    record.bytes = null;
                }

                if (record.bytes != null)
                {
                    record.extension = recordRoot.GetStringValue("Extension");
                    list.Add(record);
                }

                recordRoot.Close();
            }

            mimeRoot.Close();

            return list;
        }

        public static void Save(SettingsKey root, FileOperations.MimeRenameRules list)
        {
            // Deleting first clears stale records: saving 3 rules after 5 would otherwise leave
            // subkeys "3" and "4" behind.
            root.DeleteSubKey("MimeRenameRules");
            SettingsKey mimeRoot = root.CreateSubKey("MimeRenameRules");

            int i = 0;
            foreach (FileOperations.MimeRenameRecord record in list)
            {
                SettingsKey recordRoot = mimeRoot.CreateSubKey(i.ToString());

                recordRoot.SetValue("Bytes", FileOperations.MimeRenameRecord.BytesToString(record.bytes));
                recordRoot.SetValue("Extension", record.extension);

                recordRoot.Close();

                i++;
            }

            mimeRoot.Close();
        }
    }
}
