using System;
using System.IO;
using System.Collections.Generic;

namespace GALRALIX.X3E
{
    /// <summary>
    /// Provides information about game profile. Profile consists of 
    /// a name, a path to game directory, game version and language.
    /// </summary>
    internal class GameProfile : ICloneable
    {
        /// <summary>
        /// Key identifier in configuration source.
        /// </summary>
        public int keyID;

        /// <summary>
        /// Path to game files.
        /// </summary>
        public string path;

        /// <summary>
        /// Name of the profile.
        /// </summary>
        public string name;

        /// <summary>
        /// Version of game.
        /// </summary>
        public GameVersion version;

        /// <summary>
        /// Language currently set in the game.
        /// </summary>
        public int langCode;

        /// <summary>
        /// File name of game executable.
        /// </summary>
        public string gameExecutable;

        /// <summary>
        /// Creates a new instance of GameProfile class.
        /// </summary>
        public GameProfile()
        {
            // 44 is the default language code here, in GameProfile(string) and in LoadProfile;
            // keep them in step.
            langCode = 44;
        }

        /// <summary>
        /// Creates a new instance of GameProfile class.
        /// </summary>
        public GameProfile(string name)
        {
            this.name = name;
            this.langCode = 44;
        }

        /// <summary>
        /// Creates a copy.
        /// </summary>
        /// <returns>A new instance of GameProfile class.</returns>
        object ICloneable.Clone()
        {
            return this.Clone();
        }

        /// <summary>
        /// Creates a copy of this instance.
        /// </summary>
        /// <returns>A new instance of GameProfile class.</returns>
        public GameProfile Clone()
        {
            // Copies keyID too, so the clone maps to the same configuration subkey when saved.
            return new GameProfile
            {
                keyID = this.keyID,
                path = this.path,
                name = this.name,
                version = this.version,
                langCode = this.langCode,
                gameExecutable = this.gameExecutable
            };
        }
    }



    /// <summary>
    /// Contains a collection of game profiles and provides 
    /// methods to interact with settings source.
    /// </summary>
    internal class GameProfiles : List<GameProfile>
    {
        private GameProfile m_startupProfile;
        private GameProfile m_loadedProfile;
        private Settings m_settings;

        public GameProfiles(Settings s)
        {
            m_settings = s;
        }




        /// <summary>
        /// Gets or sets profile that will be automatically loaded, when game start.
        /// </summary>
        public GameProfile startupProfile
        {
            get { return m_startupProfile; }
            set
            {
                // IndexOf compares by reference, so a cloned profile is not found and the setter
                // leaves everything unchanged.
                int idx = IndexOf(value);
                if (idx == -1) return;  //  Not found

                m_startupProfile = value;
                // Unlike other profile changes, this writes the list position straight to the
                // settings. The stored index goes stale if the list is reordered before Save
                // recomputes it.
                SettingsKey key = m_settings.currentUserRoot.CreateSubKey("Profiles");
                key.SetValue("CurrentProfile", idx);
                key.Close();
            }
        }



        /// <summary>
        /// Gets or sets profile that is currently loaded in X3E.
        /// </summary>
        public GameProfile loadedProfile
        {
            get { return m_loadedProfile; }
            set { m_loadedProfile = value; }
        }



        /// <summary>
        /// Finds a profile by name.
        /// </summary>
        /// <param name="name">Profile name.</param>
        /// <returns>Loaded profile instance ref or null.</returns>
        public GameProfile Find(string name)
        {
            return Find(
                delegate(GameProfile p)
                {
                    // Case-insensitive; the first matching profile is returned.
                    return String.Compare(p.name, name, true) == 0;
                });
        }

        /// <summary>
        /// Finds a profile by game path.
        /// </summary>
        /// <param name="gamePath">Profile game path.</param>
        /// <returns>Loaded profile instance ref or null.</returns>
        public GameProfile FindByPath(string gamePath)
        {
            return Find(
                delegate(GameProfile p)
                {
                    // Compared as text only, so different spellings of the same directory do not
                    // match.
                    return String.Compare(p.path, gamePath, true) == 0;
                });
        }



        /// <summary>
        /// Loads profiles and sets up startup profile.
        /// </summary>
        public void Load()
        {
            SettingsKey key = m_settings.currentUserRoot.CreateSubKey("Profiles");
            if (key == null) return;    //  Something is terribly wrong.

            // Load all profiles
            GameProfile p;
            string[] subkeys = key.GetSubKeyNames();
            foreach (string sk in subkeys)
            {
                // Subkeys whose names are not integers are ignored here, but Save deletes them.
                if (Conversion.IsInteger(sk))
                {
                    SettingsKey pkey = key.OpenSubKey(sk);
                    p = LoadProfile(pkey);
                    // keyID comes from the subkey name so that SaveProfile(GameProfile) writes
                    // back to the same subkey.
                    p.keyID = Conversion.atoi(sk);
                    pkey.Close();
                    this.Add(p);
                }
            }

            //  Configuration should have at least one profile
            if (this.Count == 0)
            {
                // This fallback keeps keyID 0 and is only persisted when Save runs.
                this.Add(new GameProfile("default"));
            }


            // Set up startup profile
            int iProfile = key.GetIntValue("CurrentProfile");

            // A stored index that is out of range, for example after profiles were removed, falls
            // back to the first profile.
            if (iProfile >= 0 && iProfile < this.Count)
                m_startupProfile = this[iProfile];
            else
                m_startupProfile = this[0]; //  Force set to default


            //  Set loaded profile to be the same that will be loaded at startup
            m_loadedProfile = m_startupProfile;


            //  Close config
            key.Close();
        }

        /// <summary>
        /// Loads profile from configuration source.
        /// </summary>
        /// <param name="key">Configuration key.</param>
        /// <returns>Loaded profile.</returns>
        GameProfile LoadProfile(SettingsKey key)
        {
            GameProfile p = new GameProfile();
            p.name = key.GetStringValue(null);
            p.path = key.GetStringValue("DataPath");
            p.version.value = key.GetIntValue("DataFormat");
            p.langCode = key.GetIntValue("GameLanguage", 44);
            p.gameExecutable = key.GetStringValue("GameExe");
            return p;
        }

        /// <summary>
        /// Saves profiles to configuration source.
        /// </summary>
        public void Save()
        {
            SettingsKey key = Program.settings.currentUserRoot.CreateSubKey("Profiles");
            if (key == null) return;    //  Something is terribly wrong.

            //  Delete all existing profiles
            string[] subkeys = key.GetSubKeyNames();
            // Every old subkey is removed first, so profiles deleted from the list leave nothing
            // behind.
            foreach (string sk in subkeys)
                key.DeleteSubKey(sk);

            //  Save startup profile index
            int idx = 0;
            // Finds the startup profile's list position by reference, matching what the
            // startupProfile setter stores.
            foreach (GameProfile p in this)
            {
                if (p == startupProfile) break;
                ++idx;
            }
            if (idx > this.Count) idx = 0;
            key.SetValue("CurrentProfile", idx);

            //  Save new profiles
            for (int i = 0; i < this.Count; ++i)
            {
                // IDs are renumbered to list positions, so subkey names and CurrentProfile agree
                // after Save. For example, profiles with keyIDs 3 and 7 are written as subkeys 0
                // and 1.
                this[i].keyID = i;  //  Reset IDs
                SettingsKey pkey = key.CreateSubKey(this[i].keyID.ToString());
                SaveProfile(pkey, this[i]);
                pkey.Close();
            }

            key.Close();
        }

        void SaveProfile(SettingsKey key, GameProfile profile)
        {
            key.SetValue(null, profile.name);
            // A null path is stored as an empty string.
            key.SetValue("DataPath", profile.path == null ? String.Empty : profile.path);
            key.SetValue("DataFormat", profile.version.value);
            key.SetValue("GameLanguage", profile.langCode);
            key.SetValue("GameExe", profile.gameExecutable);
        }

        /// <summary>
        /// Saves/updates changes to specified profile.
        /// </summary>
        /// <param name="p">Profile to save.</param>
        public void SaveProfile(GameProfile p)
        {
            // Only this profile's subkey is written, under its keyID. A profile that was never
            // loaded or saved still has keyID 0 and overwrites subkey "0".
            SettingsKey key = Program.settings.currentUserRoot.CreateSubKey("Profiles");
            SettingsKey pkey = key.CreateSubKey(p.keyID.ToString());
            SaveProfile(pkey, p);
            pkey.Close();
            key.Close();
        }

        /// <summary>
        /// Sorts game profiles by version.
        /// </summary>
        public void SortByVersion()
        {
            Sort(
                delegate(GameProfile a, GameProfile b)
                {
                    // Sorts ascending by major version only. List.Sort is not stable, so profiles
                    // with the same major version may swap places. Any stored startup index must
                    // be saved again afterwards.
                    return a.version.major - b.version.major;
                });
        }
    }
}
