/*
 * Holds editor settings: the current user's settings key, language codes, and values derived from
 * the loaded game profile such as data path, version, compression type and mod directory.
 * currentUserRoot stays null until Init runs, so the window data methods and Close need Init
 * first. Window location, size and state are saved as invariant strings under Windows/<name>, and
 * are restored only where they look valid. The active mod lives in the game's registry key, chosen
 * by version, and setting it reloads game data.
 */
namespace GALRALIX.X3E {
    using System;
    using System.Windows.Forms;
    using System.Drawing;
    using System.IO;
    using GALRALIX.X2Core;
    using static GALRALIX.Data.XmlSettings;
    using System.ComponentModel;
    using Microsoft.Win32;

    public class Settings {
        private SettingsKey m_root;
        private LanguageCodes m_languageCodes;

        internal Settings() {
            // If languages.ini beside the executable cannot be loaded for any reason, an empty
            // LanguageCodes is used instead.
            string languageCodesPath = Path.Combine(Application.StartupPath, "languages.ini");

            try {
                m_languageCodes = LanguageCodes.Load(languageCodesPath);
            }
            catch {
                m_languageCodes = new LanguageCodes();
            }
        }

        /// <summary>
        /// Null until one of the Init overloads has run.
        /// </summary>
        public SettingsKey currentUserRoot {
            get { return m_root; }
        }

        internal void Init(Key root) {
            m_root = new SettingsKey(root);
        }

        internal void Init(SettingsKey root) {
            m_root = root;
        }

        internal void Close() {
            m_root.Close();
        }

        public LanguageCodes languageCodes {
            get { return m_languageCodes; }
        }

        public GALRALIX.X2Core.X2FD.FileType compressionType {
            // Major versions at or above X3 in the enum's order use deflate; lower ones use pck.
            get { return dataFormat.major >= GameVersion.MajorVersion.X3 ? GALRALIX.X2Core.X2FD.FileType.deflate : GALRALIX.X2Core.X2FD.FileType.pck; }
        }

        /// <summary>Full path to the X3 data directory for the current profile.</summary>
        public string dataPath {
            get {
                // An empty string, not null, when no profile is loaded; modDirectory treats it as
                // unset.
                if( Program.settings.gameProfiles.loadedProfile == null )
                    return "";

                return Program.settings.gameProfiles.loadedProfile.path;
            }
        }

        /// <summary>Returns the version of the game for the current profile.</summary>
        public GameVersion dataFormat {
            get {
                if( Program.settings.gameProfiles.loadedProfile == null )
                    return new GameVersion( );

                return Program.settings.gameProfiles.loadedProfile.version;
            }
        }

        /// <summary>Full path to the X3 Mods directory for the current profile.</summary>
        public string modDirectory {
            get {
                if( string.IsNullOrEmpty( dataPath ) )
                    return null;

                string modDir = "mods";
                // An X3TC profile with minor version X3AP keeps mods under addon; e.g. data path
                // C:\Game gives C:\Game\addon\mods, and any other version gives C:\Game\mods.
                if( dataFormat.major == GameVersion.MajorVersion.X3TC && dataFormat.minor == GameVersion.MinorVersion.X3AP )
                    modDir = Path.Combine( "addon", modDir );

                return Path.Combine( dataPath, modDir );
            }
        }

        public Size iconSizeToolbar {
            get { return new Size( 22, 22 ); }
        }

        public Size iconSizeMenu {
            get { return new Size( 16, 16 ); }
        }

        /// <summary>
        /// Values combine, e.g. location | size saves bounds but not state.
        /// </summary>
        [Flags]
        public enum WindowDataType {
            location = 1,
            size = 2,
            state = 4,
            all = location | size | state
        }

        public void SaveWindowData(string name, Form window, WindowDataType flags) {
            SettingsKey rootKey = currentUserRoot.CreateSubKey("Windows");
            SettingsKey wndKey = rootKey.CreateSubKey(name);

            FormWindowState state = window.WindowState;

            // Bounds are recorded only for a normal window, so a maximized or minimized one does
            // not overwrite the stored restored bounds.
            if (state == FormWindowState.Normal) {
                if ((flags & WindowDataType.location) > 0) {
                    PointConverter cnv = new PointConverter();
                    wndKey.SetValue("Location", cnv.ConvertToInvariantString(window.Location));
                }

                if ((flags & WindowDataType.size) > 0) {
                    SizeConverter cnv = new SizeConverter();
                    wndKey.SetValue("Size", cnv.ConvertToInvariantString(window.Size));
                }
            }

            if ((flags & WindowDataType.state) > 0) {
                // A minimized window is saved as normal so it never reopens minimized.
                if (state == FormWindowState.Minimized)
                    state = FormWindowState.Normal;

                TypeConverter cnv = TypeDescriptor.GetConverter(state);
                wndKey.SetValue("State", cnv.ConvertToInvariantString(state));
            }

            wndKey.Close();
            rootKey.Close();
        }

        public void LoadWindowData(string name, Form window, WindowDataType flags) {
            SettingsKey rootKey = currentUserRoot.OpenSubKey("Windows");
            if (rootKey == null)
                return;

            SettingsKey wndKey = rootKey.OpenSubKey(name);
            if (wndKey == null) {
                return;
            }

            string str;

            // (-1, -1) and Size.Empty mark values that were not loaded; an unparsable stored
            // string leaves them in place.
            Point loc = new Point(-1, -1);
            Size size = Size.Empty;

            if ((flags & WindowDataType.location) > 0) {
                PointConverter cnv = new PointConverter();
                str = wndKey.GetStringValue("Location");

                if (!string.IsNullOrEmpty(str)) {
                    try {
                        loc = (Point)cnv.ConvertFromInvariantString(str);
                    }
                    catch { }
                }
            }

            if ((flags & WindowDataType.size) > 0) {
                SizeConverter cnv = new SizeConverter();
                str = wndKey.GetStringValue("Size");

                if (!string.IsNullOrEmpty(str)) {
                    try {
                        size = (Size)cnv.ConvertFromInvariantString(str);
                    }
                    catch { }
                }
            }

            BoundsSpecified specifiedBounds = BoundsSpecified.None;
            // Only plausible parts are applied: location needs both coordinates non-negative, and
            // size needs both sides above 100. E.g. a stored size of 80, 600 is ignored, and the
            // form keeps its current size.
            if ( loc.X >= 0 && loc.Y >= 0 ) specifiedBounds |= BoundsSpecified.Location;
            if ( size.Width > 100 && size.Height > 100 ) specifiedBounds |= BoundsSpecified.Size;
            window.SetBounds( loc.X, loc.Y, size.Width, size.Height, specifiedBounds );

            if ((flags & WindowDataType.state) > 0) {
                TypeConverter cnv = TypeDescriptor.GetConverter(window.WindowState);

                try {
                    // Falls back to 'normal' when nothing is stored; a value the converter rejects
                    // leaves the state unchanged.
                    window.WindowState = (FormWindowState)cnv.ConvertFromInvariantString((string)wndKey.GetValue("state", "normal"));
                }
                catch { }
            }

            wndKey.Close();
            rootKey.Close();
        }

        /// <summary>Gets or sets the full path of the active mod file.</summary>
        public string activeMod {
            get { return GetActiveMod(); }
            set { SetActiveMod(value); }
        }

        /// <summary>
        /// Picks the game's key under HKEY_CURRENT_USER from the profile version and returns null
        /// for other major versions; writing creates the key when it is absent.
        /// </summary>
        private RegistryKey OpenGameRegistryKey(bool forWriting) {
            string path = null;

            switch (dataFormat.major) {
                case GameVersion.MajorVersion.X2: path = @"SOFTWARE\EgoSoftware\X2"; break;
                case GameVersion.MajorVersion.X3R: path = @"SOFTWARE\EGOSOFT\X3"; break;
                case GameVersion.MajorVersion.X3TC:
                    if (dataFormat.minor != GameVersion.MinorVersion.X3AP)
                        path = @"SOFTWARE\EGOSOFT\X3TC";
                    else
                        path = @"SOFTWARE\EGOSOFT\X3AP";
                    break;
            }

            if (string.IsNullOrEmpty(path)) return null;
            return forWriting ? Registry.CurrentUser.CreateSubKey(path) : Registry.CurrentUser.OpenSubKey(path);
        }

        /// <summary>
        /// Appends .cat to the ModName value inside modDirectory, e.g. ModName mymod gives
        /// &lt;modDirectory&gt;\mymod.cat. Returns null when there is no data path, the key is
        /// absent or the name is empty.
        /// </summary>
        private string GetActiveMod() {
            string modFilename = null;

            string modDir = this.modDirectory;
            if (string.IsNullOrEmpty(modDir))
                return null;

            using (RegistryKey k = OpenGameRegistryKey(false)) {
                if (k != null) {
                    string name = Convert.ToString(k.GetValue("ModName"));
                    if (!string.IsNullOrEmpty(name)) {
                        name += ".cat";
                        modFilename = Path.Combine(modDir, name);
                    }
                }
            }

            return modFilename;
        }

        /// <summary>
        /// A null or empty name clears ModName to an empty string. Otherwise the file must start
        /// with modDirectory, compared case-insensitively, and only its name without extension is
        /// stored, e.g. ...\mods\mymod.cat becomes mymod. Game data reloads after every write.
        /// </summary>
        private void SetActiveMod(string modFileName) {
            string modDir = this.modDirectory;

            if (!string.IsNullOrEmpty(modFileName)) {
                if (string.IsNullOrEmpty(modDir))
                    throw new InvalidOperationException("Data path for current profile is not set.");

                if (!modFileName.StartsWith(modDir, true, System.Globalization.CultureInfo.CurrentUICulture))
                    throw new ArgumentException("Passed file name is not inside 'Mods' directory.");
            }

            using (RegistryKey k = OpenGameRegistryKey(true)) {
                // Raised when the profile version has no registry key mapping.
                if (k == null)
                    throw new ApplicationException("Unable to open game registry key.");

                if (modFileName == null) modFileName = "";
                k.SetValue("ModName", Path.GetFileNameWithoutExtension(modFileName));
            }
            Program.LoadGameData();
        }
    }
}
