/*
 * Recursively copies a registry key's values and subkeys into another key, and deletes a key,
 * optionally removing its subkeys depth-first before the key itself.
 */
using Microsoft.Win32;

namespace GALRALIX.Win32
{
  static class RegistryExtension {
    public static void CopyKey(RegistryKey src, RegistryKey dest) {
      foreach (string valueName in src.GetValueNames()) {
        dest.SetValue(valueName, src.GetValue(valueName));
      }

      foreach (string subKeyName in src.GetSubKeyNames()) {
        using (RegistryKey srcChild = src.OpenSubKey(subKeyName)) {
          using (RegistryKey destChild = dest.CreateSubKey(subKeyName)) {
            CopyKey(srcChild, destChild);
          }
        }
      }
    }

    public static void DeleteKey(RegistryKey parent, string keyName, bool recursive) {
      if (recursive) {
        using (RegistryKey keyToDelete = parent.OpenSubKey(keyName, true)) {
          if (keyToDelete == null) return;
          foreach (string subKey in keyToDelete.GetSubKeyNames()) {
            DeleteKey(keyToDelete, subKey, true);
          }
        }
      }
      // Passing false makes a missing key a no-op; DeleteSubKey refuses a key that still has
      // subkeys, hence the recursive pass above.
      parent.DeleteSubKey(keyName, false);
    }
  }
}
