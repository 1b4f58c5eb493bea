/*
 * Reads and writes the extension filter list under a "CompressionFilter" settings subkey, as a
 * "Type" value holding the enum name and an "Extensions" subkey with one value per entry. Load
 * falls back to a built-in four-entry whitelist when that subkey is absent, and LoadEnum turns
 * stored text back into an enum value, with a default on failure.
 */
using System;
using GALRALIX.X3E;
using GALRALIX.X2Core.HFS;

namespace GALRALIX.X3E.CatManager
{
    static class EnumLoader
    {
        /// <summary>
        /// Returns defaultValue when key is null or when Enum.Parse rejects the stored text. For
        /// example, a stored "whitelist" parses, while a stored "foo" falls back to the default.
        /// </summary>
        public static T LoadEnum<T>(SettingsKey key, string valueName, T defaultValue)
        {
            string value;
            if (key != null)
                value = key.GetStringValue(valueName, defaultValue.ToString());
            else
                value = defaultValue.ToString();

            try
            {
                return (T)Enum.Parse(typeof(T), value);
            }
            catch
            {
                return defaultValue;
            }
        }
    }

    static class ExtensionListLoader
    {
        public static void Write(SettingsKey root, FileOperations.ExtensionList list)
        {
            // Values are named by position, so deleting first clears entries left over from a
            // longer earlier list.
            root.DeleteSubKey("CompressionFilter");

            SettingsKey fileTypeRoot = root.CreateSubKey("CompressionFilter");

            fileTypeRoot.SetValue("Type", list.type.ToString());            

            SettingsKey extensionsRoot = fileTypeRoot.CreateSubKey("Extensions");

            int index = 0;
            foreach (string item in list)
            {
                // Entries are stored as values named "0", "1", "2" and so on, in list order.
                extensionsRoot.SetValue(index.ToString(), item);
                index++;
            }

            extensionsRoot.Close();

            fileTypeRoot.Close();
        }
        public static FileOperations.ExtensionList Load(SettingsKey root)
        {
            SettingsKey fileTypeRoot = root.OpenSubKey("CompressionFilter");

            if (fileTypeRoot == null)
                return CreateDefaultList();

            FileOperations.ExtensionList list = new FileOperations.ExtensionList();
            list.type = EnumLoader.LoadEnum(fileTypeRoot, 
                "Type", FileOperations.ExtensionList.Type.whitelist);

            var extensionsRoot = fileTypeRoot.OpenSubKey("Extensions");

            var sortedValueNames = extensionsRoot.GetValueNames();

            // Entries are added in the order GetValueNames returns them; the numeric names
            // themselves are not parsed or sorted here.
            foreach (string valueName in sortedValueNames)
            {
                list.Add(extensionsRoot.GetStringValue(valueName));
            }

            extensionsRoot.Close();

            fileTypeRoot.Close();

            return list;
        }

        // Defaults
        public static FileOperations.ExtensionList CreateDefaultList()
        {
            FileOperations.ExtensionList list = new FileOperations.ExtensionList();
            list.type          = FileOperations.ExtensionList.Type.whitelist;

            list.Add("*.txt");

            list.Add("*.bod");
            list.Add("*.xml");

            list.Add("*.dds");

            return list;
        }
    }
}
