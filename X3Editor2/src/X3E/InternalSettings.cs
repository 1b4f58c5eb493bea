/*
 * Loads and saves the editor's persistent settings in three XML settings hives: one in the user's
 * application data folder, a machine-wide one (the local application data folder on Unix), and one
 * beside the executable. Open must run first: it creates or opens each hive's settings.xml, takes
 * the ROOT_NAME subkey of each as a root, and then loads game profiles, custom tools and sessions.
 * Recent files, sessions and appearance options go through currentUserRoot, update state through
 * the application-instance root, and file associations through the machine root. Close releases
 * the roots before the hives.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using GALRALIX.Data;
using GALRALIX.X2Core;
using GALRALIX.X3E.Config;
using GALRALIX.X3E.Runtime;
using GALRALIX.X3E.InternetUpdate;

namespace GALRALIX.X3E
{
	internal class InternalSettings : Settings, IDisposable
	{
		/// <summary>
		/// Name of the subkey used as the root in each of the three hives.
		/// </summary>
		private const string ROOT_NAME = "X Sharp Editor";

		/// <summary>
		/// One storage object per hive; InitHives sets them and Close closes them, so they are null
		/// until Open runs.
		/// </summary>
		private XmlSettings	m_xmlCurrentUserStorage;
		private XmlSettings m_xmlLocalAppStorage;
		private XmlSettings m_xmlLocalMachineStorage;

		public GameProfiles gameProfiles;

		public SessionList sessions;

		public SettingsKey currentAppInstanceRoot { get; set; }

		public SettingsKey localMachineRoot { get; set; }

		public CustomTools customTools;
		
		/// <summary>
		/// Adds an Allow FullControl rule for the account name users to the file; any exception is
		/// swallowed and reported as false, and CreateHive ignores the result.
		/// </summary>
		private bool TryAlterFileSecurity(string fileName)
		{
			try
			{
				FileInfo file = new FileInfo(fileName);
				var sec = file.GetAccessControl();
				var key = "users";
				sec.AddAccessRule(new System.Security.AccessControl.FileSystemAccessRule(key,
					System.Security.AccessControl.FileSystemRights.FullControl, System.Security.AccessControl.AccessControlType.Allow));

				file.SetAccessControl(sec);
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}

		/// <summary>
		/// Ensures the folder exists and holds a settings.xml, then opens it. A folder that cannot
		/// be created aborts with an ApplicationException, but a file that fails to open is only
		/// logged, and the unopened XmlSettings is still returned.
		/// </summary>
		private XmlSettings CreateHive(string path)
		{
			var s = new XmlSettings();
			try
			{
				Directory.CreateDirectory(path);
			}
			catch (Exception e)
			{
				throw new ApplicationException(String.Format("Error creating dir {0}:\n\n{1}", path, e.Message));
			}
			string fileName = Path.Combine(path, "settings.xml");
			if (!File.Exists(fileName))
			{
				// File.Create returns an open stream, which is closed at once so the new empty
				// file is not held open when the file security is changed and Open reads it.
				File.Create(fileName).Close();
				//We should make sure users can write to this file.
				TryAlterFileSecurity(fileName);
			}
			try
			{
				s.Open(fileName);
			}
			catch(Exception e)
			{
				Program.log.Write("settings", "Error opening {0}:\n\n{1}", fileName, e.Message);
			}
			return s;
		}

		/// <summary>
		/// Every hive is created before any root key is taken from it, and the roots must exist
		/// before LoadData reads through currentUserRoot.
		/// </summary>
		private void InitHives()
		{
			//1. current user settings
			string fld = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), Application.ProductName);
			m_xmlCurrentUserStorage = CreateHive(fld);
			//2. local machine settings
			fld = Path.Combine(Environment.GetFolderPath(Environment.OSVersion.Platform == PlatformID.Unix ? Environment.SpecialFolder.LocalApplicationData : Environment.SpecialFolder.CommonApplicationData), Application.ProductName);
			m_xmlLocalMachineStorage = CreateHive(fld);
			//3. application instance
			fld = Application.StartupPath;
			m_xmlLocalAppStorage = CreateHive(fld);

			//Init Roots
			Init(m_xmlCurrentUserStorage.root.CreateSubKey(ROOT_NAME));
			currentAppInstanceRoot = new SettingsKey(m_xmlLocalAppStorage.root.CreateSubKey(ROOT_NAME));
			localMachineRoot = new SettingsKey(m_xmlLocalMachineStorage.root.CreateSubKey(ROOT_NAME));
		}

		/// <summary>
		/// Must be called before any property or load or save method, because they all go through
		/// the roots and hives that InitHives sets.
		/// </summary>
		public void Open()
		{
			InitHives();
			LoadData();
		}

		/// <summary>
		/// Profiles are loaded first because CreateGameProfiles at the end adds missing ones to
		/// them. A custom tools failure is only logged and leaves the new instance in place, while
		/// failures from profiles or sessions propagate to Open's caller.
		/// </summary>
		private void LoadData()
		{
			//1. Load Game Profiles
			gameProfiles = new GameProfiles(this);
			gameProfiles.Load();
			//2. Custom tools
			customTools = new CustomTools();
			try
			{
				customTools.Load();
			}
			catch (Exception e)
			{
				Program.log.Write("settings", "Error loading custom tools:\n\n{0}", e.Message);
			}
			//3. Load sessions.
			sessions = LoadSessions();
			//4. Create non-existent profiles for registered games
			CreateGameProfiles();
		}

		/// <summary>
		/// Each root key is closed before its hive; Dispose also lands here.
		/// </summary>
		public void Close()
		{
			currentUserRoot.Close();
			currentAppInstanceRoot.Close();
			localMachineRoot.Close();

			m_xmlCurrentUserStorage.Close();
			m_xmlLocalAppStorage.Close();
			m_xmlLocalMachineStorage.Close();
		}

		public void Flush()
		{
			m_xmlCurrentUserStorage.Flush();
			m_xmlLocalMachineStorage.Flush();
			m_xmlLocalAppStorage.Flush();
		}

		/// <summary>
		/// Reads Recent/MaxEntries with a default of 5 and caps it at 20, so a stored 50 reads back
		/// as 20; the setter stores its value uncapped.
		/// </summary>
		public int recentEntriesCount
		{
			get
			{
				int v = 5;
				SettingsKey k = currentUserRoot.OpenSubKey("Recent");
				if(k!=null)
				{
					v = Math.Min(k.GetIntValue("MaxEntries", 5), 20);
					k.Close();
				}
				return v;
			}
			set
			{
				SettingsKey k = currentUserRoot.CreateSubKey("Recent");
				k.SetValue("MaxEntries", value);
				k.Close();
			}
		}

		/// <summary>
		/// Stored as 1 or 0 under Appearance; a missing key reads as false, and any nonzero stored
		/// value reads as true.
		/// </summary>
		public bool displayGameProfilesInWindowTitle
		{
			get
			{
				bool display = false;
				SettingsKey k = currentUserRoot.OpenSubKey("Appearance");
				if (k != null)
				{
					display = k.GetIntValue("DisplayGameProfilesInWindowTitle")!=0;
					k.Close();
				}
				return display;
			}
			set
			{
				SettingsKey k = currentUserRoot.CreateSubKey("Appearance");
				k.SetValue("DisplayGameProfilesInWindowTitle", value? 1 : 0);
				k.Close();
			}
		}

		/// <summary>
		/// Stored as the enum member's name; a missing key or an unparsable name falls back to
		/// System, because the parse exception is swallowed.
		/// </summary>
		public ToolStripManagerRenderMode managerRenderMode
		{
			get
			{
				ToolStripManagerRenderMode res = ToolStripManagerRenderMode.System;
				string val = res.ToString();
				SettingsKey k = currentUserRoot.OpenSubKey("Appearance");
				if (k != null)
				{
					val = k.GetStringValue("ManagerRenderMode", val);
					k.Close();
				}
				try
				{
					res = (ToolStripManagerRenderMode)Enum.Parse(typeof(ToolStripManagerRenderMode), val);
				}
				catch
				{ }
				return res;
			}
			set
			{
				SettingsKey k = currentUserRoot.CreateSubKey("Appearance");
				k.SetValue("ManagerRenderMode", value.ToString());
				k.Close();
			}
		}

		/// <summary>
		/// Kept in the application-instance hive; clearing it deletes the value rather than storing
		/// false.
		/// </summary>
		public bool updatesReadyForInstall
		{
			get
			{
				return currentAppInstanceRoot.GetIntValue("UpdatesReadyForInstall")!=0;
			}
			set
			{
				if (value)
					currentAppInstanceRoot.SetValue("UpdatesReadyForInstall", value);
				else currentAppInstanceRoot.DeleteValue("UpdatesReadyForInstall");
			}
		}

		/// <summary>
		/// Each numerically named subkey of Recent becomes one entry, in the order GetSubKeyNames
		/// returns them; other subkeys are skipped, and a missing Recent key yields an empty list.
		/// </summary>
		public List<RecentFile> LoadRecent()
		{
			List<RecentFile> recent = new List<RecentFile>();
			SettingsKey k = currentUserRoot.OpenSubKey("Recent");
			if (k == null)
				return recent;
			string[] valNames = k.GetSubKeyNames();
			foreach (string v in valNames)
			{
				if (Conversion.IsInteger(v))
				{
					SettingsKey e = k.OpenSubKey(v);
					RecentFile rf = new RecentFile(e.GetStringValue("file"), e.GetStringValue("plugin"));
					recent.Add(rf);
					e.Close();
				}
			}
			k.Close();
			return recent;
		}

		/// <summary>
		/// Only numerically named subkeys are deleted, so other subkeys under Recent survive; the
		/// list is then written as subkeys 0, 1, 2 and so on, which LoadRecent recognises as
		/// entries.
		/// </summary>
		public void SaveRecent(IEnumerable<RecentFile> list)
		{
			SettingsKey k = currentUserRoot.CreateSubKey("Recent");
			//remove old recent
			string[] valNames = k.GetSubKeyNames();
			foreach (string v in valNames)
			{
				if (Conversion.IsInteger(v))
					k.DeleteSubKey(v);
			}
			//save current
			int index = 0;
			foreach (var rf in list)
			{
				SettingsKey e = k.CreateSubKey(index.ToString());
				e.SetValue("File", rf.fileName);
				e.SetValue("Plugin", rf.pluginID);
				++index;
			}
			k.Close();
		}

		/// <summary>
		/// Persists the sessions that Open loaded.
		/// </summary>
		public void SaveSessions()
		{
			SaveSessions(sessions);
		}

		/// <summary>
		/// Every subkey under Sessions is replaced. The auto-saved session is written first,
		/// because LoadSessions maps the first subkey it reads to that session. The key's default
		/// value records the active session's name, or null when no session is active.
		/// </summary>
		private void SaveSessions(SessionList sessions)
		{
			SettingsKey k = currentUserRoot.CreateSubKey("Sessions");
			//remove old sessions
			string[] valNames = k.GetSubKeyNames();
			foreach (string v in valNames)
			{
				k.DeleteSubKey(v);
			}
			//save current
			SaveSession(k, sessions.autoSavedSession);
			foreach (Session i in sessions)
				SaveSession(k, i);
			Session ses = sessions.activeSession;
			k.SetValue(null, ses != null ? ses.name : null);
			k.Close();
		}

		/// <summary>
		/// Writes a subkey named after the session, holding ActiveTab and one numbered subkey per
		/// file. A null or empty file name is left out, but the plugin ID is always written. Two
		/// sessions with the same name write into the same subkey.
		/// </summary>
		private void SaveSession(SettingsKey root, Session ses)
		{
			SettingsKey k = root.CreateSubKey(ses.name);
			k.SetValue("ActiveTab", ses.activeTab);
			//save current
			int index = 0;
			foreach (var rf in ses)
			{
				SettingsKey e = k.CreateSubKey(index.ToString());
				if (!String.IsNullOrEmpty(rf.fileName))
					e.SetValue("File", rf.fileName);
				e.SetValue("Plugin", rf.pluginID);
				e.Close();
				++index;
			}
			k.Close();
		}

		/// <summary>
		/// With no Sessions key, the auto-saved session becomes active and no other sessions are
		/// added. Otherwise each subkey becomes a session, and the key's default value, falling
		/// back to the auto-saved session's name, picks the one marked isDefault by
		/// case-insensitive name comparison.
		/// </summary>
		private SessionList LoadSessions()
		{
			SessionList sessions = new SessionList();
			SettingsKey k = currentUserRoot.OpenSubKey("Sessions");
			if (k == null)
			{
				sessions.activeSession = sessions.autoSavedSession;
				return sessions;
			}
			string defaultName = k.GetStringValue(null, sessions.autoSavedSession.name);

			string[] valNames = k.GetSubKeyNames();
			for (int i = 0; i < valNames.Length; ++i)
			{
				string v = valNames[i];
				SettingsKey e = k.OpenSubKey(v);
				Session ses;
				// The first subkey fills the auto-saved session, which keeps its own name; the
				// subkey's name is not applied to it.
				if (i == 0)
				{
					ses = sessions.autoSavedSession;
				}
				else
				{
					ses = new Session();
					sessions.Add(ses);
					ses.name = v;
				}
				ses.isDefault = String.Compare(ses.name, defaultName, true) == 0;
				// A missing ActiveTab reads as -1.
				ses.activeTab = e.GetIntValue("ActiveTab", -1);

				string[] valNames2 = e.GetSubKeyNames();
				foreach (string v2 in valNames2)
				{
					SettingsKey e2 = e.OpenSubKey(v2);
					RecentFile rf = new RecentFile(e2.GetStringValue("file"), e2.GetStringValue("plugin"));
					ses.Add(rf);
					e2.Close();
				}
				e.Close();
			}
			k.Close();
			return sessions;
		}

		void IDisposable.Dispose()
		{
			Close();
		}

		/// <summary>
		/// The bool overload passes its recreate flag straight to GameProfileCreator; this one
		/// passes false.
		/// </summary>
		public void CreateGameProfiles()
		{
			CreateGameProfiles(false);
		}

		public void CreateGameProfiles(bool recreate)
		{
			GameProfileCreator.CreateGameProfiles(gameProfiles, recreate);
		}

		/// <summary>
		/// Clears every value under FileAssociations in the machine hive, then stores one value per
		/// entry, with the extension as the name and the plugin ID as the data; a repeated
		/// extension ends with the last plugin ID written.
		/// </summary>
		public void SaveAssociatedExtensions(IEnumerable<PluginFileClassInfo> assocList)
		{
			using (SettingsKey key = localMachineRoot.CreateSubKey("FileAssociations"))
			{
				foreach (string val in key.GetValueNames())
				{
					key.DeleteValue(val);
				}
				foreach (var fcp in assocList)
				{
					key.SetValue(fcp.extension, fcp.pluginID);
				}
			}
		}

		/// <summary>
		/// Rebuilds one entry per stored value, passing the plugin ID first and the extension
		/// second. When the key is missing the using block gets null and the list stays empty.
		/// </summary>
		public List<PluginFileClassInfo> LoadAssociatedExtensions()
		{
			List<PluginFileClassInfo> assocList = new List<PluginFileClassInfo>();
			using (SettingsKey key = localMachineRoot.OpenSubKey("FileAssociations"))
			{
				if (key != null)
				{
					string[] valNames = key.GetValueNames();
					foreach (var ext in valNames)
					{
						assocList.Add(new PluginFileClassInfo(Convert.ToString(key.GetValue(ext)), ext));
					}
				}
			}
			return assocList;
		}
	}
}
