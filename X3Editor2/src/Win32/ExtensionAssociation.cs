/*
 * Registers and removes a file-type association under HKEY_CLASSES_ROOT. Associate creates the
 * class key, points the extension at it through BindToExtension, and then writes the class's
 * friendly name, icon and open command. Deassociate reverses this through UnbindFromExtension and
 * deletes the class key. The class that the extension pointed at before is kept in a named value
 * on the extension key so that unbinding can restore it. Its shell and shellex subkeys are copied
 * into the new class, so its verbs stay available. IsAssociated checks both the extension's
 * default value and the class key.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;
using GALRALIX.Win32;

namespace GALRALIX.Win32
{
    static class ExtensionAssociation
    {
        public class FileClassInfo
        {
            public string extension;
            public string className;

            public FileClassInfo(string extension, string className)
            {
                this.extension = extension;
                this.className = className;
            }
        }

        public class AssocInfo : FileClassInfo
        {
            public string classFriendlyName;
            public string icon;

            public AssocInfo(string extension, string className, string classFriendlyName, string icon)
                : base(extension, className)
            {
                this.classFriendlyName = classFriendlyName;
                this.icon = icon;
            }
        }

        /// <summary>
        /// Copies the named subkey of source into a new or existing subkey of destination; if
        /// source has no such subkey, nothing is created.
        /// </summary>
        static void CreateKeyCopyIn(RegistryKey source, RegistryKey destination, string keyName)
        {
            RegistryKey cp = source.OpenSubKey(keyName);
            if (cp != null)
            {
                RegistryKey sub = destination.CreateSubKey(keyName);
                RegistryExtension.CopyKey(cp, sub);
                cp.Close();
                sub.Close();
            }
        }

        static void BindToExtension(string extension, RegistryKey classKey, string backupValueName)
        {
            if (string.IsNullOrEmpty(extension))
                throw new ArgumentNullException("extension");
            if (classKey == null)
                throw new ArgumentNullException("classKey");
            if (string.IsNullOrEmpty(backupValueName))
                throw new ArgumentNullException("backupValueName");

            // The class name is the last path segment of the key's full name, e.g.
            // HKEY_CLASSES_ROOT\MyClass gives MyClass.
            string className = classKey.Name.Substring(classKey.Name.LastIndexOf('\\') + 1);

            using (RegistryKey reg = Registry.ClassesRoot.CreateSubKey(extension))
            {
                string prevClass = Convert.ToString(reg.GetValue(null));

                // Only a different, non-empty class (compared case-insensitively) is backed up, so
                // rebinding an extension that already points at this class leaves any existing
                // backup value untouched.
                if (!string.IsNullOrEmpty(prevClass) && string.Compare(prevClass, className, true) != 0)
                {
                    using (RegistryKey cp = Registry.ClassesRoot.OpenSubKey(prevClass))
                    {
                        if (cp != null)
                        {
                            CreateKeyCopyIn(cp, classKey, "shell");
                            CreateKeyCopyIn(cp, classKey, "shellex");
                        }
                    }
                    reg.SetValue(backupValueName, prevClass);
                }
                reg.SetValue(null, className);
            }
        }

        static void UnbindFromExtension(string extension, string fileClass, string backupValueName)
        {
            if (string.IsNullOrEmpty(extension))
                throw new ArgumentNullException("extension");
            if (string.IsNullOrEmpty(fileClass))
                throw new ArgumentNullException("fileClass");
            if (string.IsNullOrEmpty(backupValueName))
                throw new ArgumentNullException("backupValueName");

            bool deleteExtKey = false;
            using (RegistryKey reg = Registry.ClassesRoot.OpenSubKey(extension, true))
            {
                if (reg == null)
                    return;
                // Restoration happens only when the extension still points at this class;
                // otherwise the default value is left as it is and only the backup value is
                // removed.
                if (string.Compare(Convert.ToString(reg.GetValue(null)), fileClass, true) == 0)
                {
                    string prevClass = Convert.ToString(reg.GetValue(backupValueName));
                    if (!string.IsNullOrEmpty(prevClass))
                    {
                        using (RegistryKey cp = Registry.ClassesRoot.OpenSubKey(prevClass))
                        {
                            // A backup naming a class key that no longer exists counts as no
                            // backup, so the extension is cleared rather than pointed at a missing
                            // class.
                            if (cp == null)
                                prevClass = null;
                        }
                    }
                    reg.SetValue(null, prevClass ?? "");
                    deleteExtKey = string.IsNullOrEmpty(prevClass);
                }
                reg.DeleteValue(backupValueName, false);
            }
            if (deleteExtKey)
            {
                try
                {
                    // Any failure to delete the extension key, such as when it still has subkeys,
                    // is ignored; its default value has already been emptied.
                    Registry.ClassesRoot.DeleteSubKey(extension);
                }
                catch
                {
                }
            }
        }

        public static RegistryKey Associate(AssocInfo info, string backupName, string command)
        {
            RegistryKey keyClass = Registry.ClassesRoot.CreateSubKey(info.className);
            // Binding runs before the class values are written, so an open command copied from the
            // previous class's shell key is overwritten by the command set below.
            BindToExtension(info.extension, keyClass, backupName);

            keyClass.SetValue(null, info.classFriendlyName);
            if (string.IsNullOrEmpty(info.icon))
                keyClass.DeleteSubKey("DefaultIcon", false);
            else
            {
                using (RegistryKey icon = keyClass.CreateSubKey("DefaultIcon"))
                    icon.SetValue(null, info.icon);
            }

            using (RegistryKey c = keyClass.CreateSubKey("shell\\open\\command"))
                c.SetValue(null, command);

            // The class key is returned still open, and the caller is responsible for closing it.
            return keyClass;
        }

        public static void Deassociate(FileClassInfo info, string backupName)
        {
            UnbindFromExtension(info.extension, info.className, backupName);
            RegistryExtension.DeleteKey(Registry.ClassesRoot, info.className, true);
        }

        public static bool IsAssociated(FileClassInfo info)
        {
            using (RegistryKey regext = Registry.ClassesRoot.OpenSubKey(info.extension))
            {
                if (regext == null)
                    return false;

                string className = Convert.ToString(regext.GetValue(null));
                if (string.Compare(className, info.className, true) != 0)
                    return false;

                using (RegistryKey regclass = Registry.ClassesRoot.OpenSubKey(className))
                {
                    return regclass != null;
                }
            }
        }
    }
}
