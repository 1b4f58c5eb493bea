/*
 * Finds Windows shell icons for catalog entries from registry file associations, kept in
 * case-insensitive maps shared by every instance. Load and Unload keep a static reference count:
 * the first Load fills the extension map from the user's per-extension ProgIDs, then the class
 * root, then SystemFileAssociations, with earlier sources winning. The last Unload disposes the
 * cached icons and clears both maps. GetFileIcon picks a folder, per-executable, per-extension or
 * generic icon, and each IconStruct loads its small and large icons on first request.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Drawing;
using Microsoft.Win32;
using GALRALIX.X2Core.HFS;
using GALRALIX.Drawing;
using GALRALIX.Data;

namespace GALRALIX.X3E.CatManager
{
	class FileIconRetriever : IDisposable
	{
		static Dictionary<string, IconStruct> m_extensionMap;
		static Dictionary<string, IconStruct> m_fileMap;

		/// <summary>
		/// These two shared entries are never disposed by Unload, so their cached icons last as
		/// long as the process.
		/// </summary>
		static readonly IconStruct ICO_FOLDER = new IconStruct("shell32.dll", 3);
		static readonly IconStruct ICO_FILE = new IconStruct("shell32.dll", 0);

		class IconStruct : IDisposable
		{
			Icon m_smallIcon;
			Icon m_largeIcon;

			public string fileName;
			public int index;

			public IconStruct()
			{
			}

			public IconStruct(string fileName, int index)
			{
				this.fileName = fileName;
				this.index = index;
			}

			public void ClearCache()
			{
				if(m_smallIcon != null)
					m_smallIcon.Dispose();
				m_smallIcon = null;
				if(m_largeIcon != null)
					m_largeIcon.Dispose();
				m_largeIcon = null;
			}

			public void Dispose()
			{
				ClearCache();
			}

			public Icon GetIcon(bool large)
			{
				var icon = large ? m_largeIcon : m_smallIcon;
				// A cached icon whose handle became zero is loaded again rather than returned.
				if(icon != null && icon.Handle != IntPtr.Zero)
					return icon;

				icon = ImageExtractor.LoadIcon(fileName, index, large);
				if(large)
					m_largeIcon = icon;
				else
					m_smallIcon = icon;

				return icon;
			}
		}

		class CaseInsensitiveStringComparer : IEqualityComparer<string>
		{
			public bool Equals(string x, string y)
			{
				return string.Compare(x, y, true) == 0;
			}

			public int GetHashCode(string obj)
			{
				// Hashes the lower-cased text so strings equal under the case-insensitive compare
				// share a hash.
				return obj.ToLower().GetHashCode();
			}
		}

		static int m_refCount;

		public bool isLoaded
		{
			get { return m_refCount > 0; }
		}

		public int Load()
		{
			// Only the first call builds the maps; later calls just count, and the return value is
			// the new count, e.g. 1 after the first Load.
			if(m_refCount++ > 0)
				return m_refCount;

			m_extensionMap = new Dictionary<string, IconStruct>(1000, new CaseInsensitiveStringComparer());
			m_fileMap = new Dictionary<string, IconStruct>(100, new CaseInsensitiveStringComparer());

			LoadUserExtensions();
			LoadGlobalExtensions();
			LoadSystemExtensions();

			return m_refCount;
		}

		public int Unload()
		{
			// A call without a matching Load leaves the count at zero and does nothing.
			if(m_refCount > 0 && --m_refCount == 0)
			{
				foreach(var icon in m_extensionMap.Values)
					icon.Dispose();
				m_extensionMap.Clear();
				foreach(var icon in m_fileMap.Values)
					icon.Dispose();
				m_fileMap.Clear();
			}

			return m_refCount;
		}

		void LoadGlobalExtensions()
		{
			var regKeys = Registry.ClassesRoot.GetSubKeyNames();
			foreach(var key in regKeys)
			{
				// Runs after LoadUserExtensions, so an extension already mapped from the user's
				// choice keeps it; a key with no DefaultIcon has its default value followed once
				// to its ProgID.
				if(key.StartsWith(".") && !m_extensionMap.ContainsKey(key))
				{
					var icon = GetIconForFileEntry(key);
					if(icon != null)
						m_extensionMap.Add(key, icon);
				}
			}
		}

		void LoadUserExtensions()
		{
			const string RES = @"Software\Microsoft\Windows\CurrentVersion\Explorer\FileExts";

			RegistryKey root = Registry.CurrentUser.OpenSubKey(RES);
			if(root == null)
				return;

			var keys = root.GetSubKeyNames();
			foreach(var key in keys)
			{
				if(key[0] == '.')
				{
					var keyValue = root.OpenSubKey(key);
					string progID = Convert.ToString(keyValue.GetValue("ProgID"));
					if(!string.IsNullOrEmpty(progID))
					{
						var icon = GetIconForFileEntry(progID, true);
						if(icon != null)
							m_extensionMap.Add(key, icon);
					}
				}
			}
			root.Close();
		}

		
		void LoadSystemExtensions()
		{
			var root = Registry.ClassesRoot.OpenSubKey("SystemFileAssociations");
			if(root == null)
				return;
			var keys = root.GetSubKeyNames();
			foreach(var key in keys)
			{
				if(key[0] == '.' && !m_extensionMap.ContainsKey(key))
				{
					var icon = GetIconForFileEntry(root, key, true);
					if(icon != null)
						m_extensionMap.Add(key, icon);
				}
			}
		}

		void IDisposable.Dispose()
		{
			Unload();
		}

		IconStruct GetIconForFileEntry(string keyName)
		{
			return GetIconForFileEntry(keyName, false);
		}

		IconStruct GetIconForFileEntry(string keyName, bool noRecursion)
		{
			return GetIconForFileEntry(Registry.ClassesRoot, keyName, noRecursion);
		}

		IconStruct GetIconForFileEntry(RegistryKey root, string keyName, bool noRecursion)
		{
			IconStruct iconStruct = null;

			RegistryKey entry = root.OpenSubKey(keyName);
			if(entry == null) { return null; }

			RegistryKey icon = entry.OpenSubKey("DefaultIcon");
			if(icon != null)
			{
				string sIcon = Convert.ToString(icon.GetValue(null));
				icon.Close();
				if(sIcon == null)
					return null;
				// Splits at the last comma: "C:\lib\a.dll,-5" gives file "C:\lib\a.dll" and index
				// -5; with no comma the whole string is the file and the index stays 0.
				int i = sIcon.LastIndexOf(',');
				if(i == -1)
					i = sIcon.Length;

				iconStruct = new IconStruct();
				iconStruct.fileName = sIcon.Substring(0, i);
				if(i < sIcon.Length)
					iconStruct.index = Conversion.atoi(sIcon.Substring(i + 1));
			}
			else if(!noRecursion)
				iconStruct = GetIconForFileEntry(root, Convert.ToString(entry.GetValue(null)), true);

			entry.Close();

			return iconStruct;
		}

		public Icon GetFileIcon(HfsNode node)
		{
			return GetFileIcon(node, false);
		}

		/// <summary>
		/// Needs a prior Load, since both maps are created there.
		/// </summary>
		public Icon GetFileIcon(HfsNode node, bool large)
		{
			if(node.type == HfsNodeType.folder)
				return ICO_FOLDER.GetIcon(large);

			string extension;

			var file = (HfsFile)node;
			string name = file.physicalName;
			// An extension exists only if the last dot has no colon or backslash after it:
			// "data.v2\readme" gets the generic icon, "a\b.txt" yields ".txt".
			int index = name.LastIndexOfAny(new char[]{'.', ':', '\\'});
			if(index == -1 || name[index] != '.')
				return ICO_FILE.GetIcon(large);
			extension = name.Substring(index);

			// Each executable is cached by its full physical name in m_fileMap, using icon index 0
			// of that file.
			if(string.Compare(extension, ".exe", true) == 0)
			{
				IconStruct icon;
				if(!m_fileMap.TryGetValue(name, out icon))
				{
					icon = new IconStruct(name, 0);
					m_fileMap.Add(name, icon);
				}

				return icon.GetIcon(large);
			}

			return AssignIconFromExtension(extension, large);
		}

		Icon AssignIconFromExtension(string ext, bool large)
		{
			IconStruct icon;

			if(m_extensionMap.TryGetValue(ext, out icon))
				return icon.GetIcon(large);

			return ICO_FILE.GetIcon(large);
		}

		string GuessExtensionFileData(HfsFile file)
		{
			using(var s = file.OpenRead())
			{
				if(s.Length < 10) 
					return null;

				byte[] signature = new byte[10];
				s.Read(signature, 0, 10);

				int sddMagic = FourCC.Create(" SDD");
				if(sddMagic == BitConverter.ToInt32(signature, 0))
					return ".jpg";
			}

			return null;
		}
	}
}
