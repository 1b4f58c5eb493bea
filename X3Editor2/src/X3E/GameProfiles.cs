/*
 * Builds the list of game profiles from installs found in the Windows registry and in the Steam
 * library folder, then fills in any missing game executables. CreateGameProfiles is the only
 * public entry point. It runs the registry scan first and then the Steam scan, and both scans skip
 * any path that FindByPath already knows. After the scans, each profile without an executable gets
 * one derived from its version. The list is then sorted, its last entry becomes both the startup
 * and the loaded profile, and the result is saved.
 */
using System;
using System.IO;
using Microsoft.Win32;

namespace GALRALIX.X3E
{
    static class GameProfileCreator
    {
        public static void CreateGameProfiles(GameProfiles gameProfiles, bool recreate)
        {
            // Without recreate, existing profiles are kept: the scan runs only when the list holds
            // at most one entry and the loaded profile has no path.
            if (!recreate)
            {
                if (gameProfiles.Count > 1 || !string.IsNullOrEmpty(gameProfiles.loadedProfile.path))
                    return;
            }

            // The registry scan runs before the Steam scan, so where both report the same path,
            // the registry profile is the one kept.
            CreateGameProfilesNormal(gameProfiles);
            CreateGameProfilesSteam(gameProfiles);
            string gexec;
            foreach (GameProfile p in gameProfiles)
            {
                // Profiles from the X3TC registry key and from Steam arrive without an executable.
                // For example, a Steam X3 Albion Prelude profile (major X3TC, minor X3AP) gets
                // X3AP.exe under its path.
                if (string.IsNullOrEmpty(p.gameExecutable))
                {
                    gexec = null;
                    switch (p.version.major)
                    {
                        case GameVersion.MajorVersion.X2: gexec = "X2.exe"; break;
                        case GameVersion.MajorVersion.X3R: gexec = "X3.exe"; break;
                        case GameVersion.MajorVersion.X3TC: gexec = (p.version.minor == GameVersion.MinorVersion.X3AP) ? "X3AP.exe" : "X3TC.exe"; break;
                        default: break;
                    }

                    // An unknown major version, or a file that is not present on disk, leaves the
                    // executable as an empty string rather than null.
                    p.gameExecutable = (gexec == null) ? "" : Path.Combine(p.path, gexec);
                    if (!File.Exists(p.gameExecutable))
                    {
                        p.gameExecutable = "";
                    }
                }
            }

            gameProfiles.SortByVersion();
            // Both the startup and the loaded profile are set to whichever entry SortByVersion
            // leaves in the last position.
            gameProfiles.startupProfile = gameProfiles.loadedProfile = gameProfiles[gameProfiles.Count - 1];
            gameProfiles.Save();
        }

        private static void CreateGameProfilesNormal(GameProfiles gameProfiles)
        {
            string path;
            GameProfile profile;

            // Scan for an existing instance of X2 path
            RegistryKey rk = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Enlight Software\X2");
            if (rk != null)
            {
                // Each install key stores its folder under its own value name. An empty or missing
                // value, or a path already in the list, adds nothing.
                path = Convert.ToString(rk.GetValue("path"));
                rk.Close();
                if (!string.IsNullOrEmpty(path) && gameProfiles.FindByPath(path) == null)
                {
                    profile = new GameProfile("X2 The Threat");
                    profile.version = new GameVersion(GameVersion.MajorVersion.X2, GameVersion.MinorVersion.normal);
                    profile.path = path;
                    profile.gameExecutable = Path.Combine(path, "X2.exe");
                    gameProfiles.Add(profile);
                }
            }

            // Scan for an existing instance of X3R path
            rk = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\DeepSilver\X3 Reunion");
            if (rk != null)
            {
                path = Convert.ToString(rk.GetValue("INSTALL_DIR"));
                rk.Close();
                if (!string.IsNullOrEmpty(path) && gameProfiles.FindByPath(path) == null)
                {
                    profile = new GameProfile("X3 Reunion");
                    profile.version = new GameVersion(GameVersion.MajorVersion.X3R, GameVersion.MinorVersion.normal);
                    profile.path = path;
                    profile.gameExecutable = Path.Combine(path, "X3.exe");
                    gameProfiles.Add(profile);
                }
            }

            // Scan for an existing instance of X3TC path
            rk = Registry.CurrentUser.OpenSubKey(@"Software\Egosoft\X3TC");
            if (rk != null)
            {
                path = Convert.ToString(rk.GetValue("INSTALL_DIR"));
                rk.Close();
                if (!string.IsNullOrEmpty(path) && gameProfiles.FindByPath(path) == null)
                {
                    profile = new GameProfile("X3 Terran Conflict");
                    profile.version = new GameVersion(GameVersion.MajorVersion.X3TC, GameVersion.MinorVersion.normal);
                    profile.path = path;
                    // Unlike X2 and X3R, no executable is set here; the loop in CreateGameProfiles
                    // fills in X3TC.exe later, but only if that file exists.
                    gameProfiles.Add(profile);
                }
            }

            // Once at least one other profile exists, a first entry without a path is dropped.
            if (gameProfiles.Count > 1 && string.IsNullOrEmpty(gameProfiles[0].path))
                gameProfiles.RemoveAt(0);
        }

        private static void CreateGameProfilesSteam(GameProfiles gameProfiles)
        {
            string steamPath;
            RegistryKey rk = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Valve\Steam");
            if (rk == null)
                return;
            
            // Steam's folder is read from the default value of an InstallPath subkey when that
            // subkey exists, otherwise from an InstallPath value on the Steam key itself.
            RegistryKey rkSub = rk.OpenSubKey("InstallPath");
            if (rkSub != null)
            {
                steamPath = Convert.ToString(rkSub.GetValue(null));
                rkSub.Close();
            }
            else
            {
                steamPath = Convert.ToString(rk.GetValue("InstallPath"));
            }

            rk.Close();

            if (string.IsNullOrEmpty(steamPath))
                return;

            string steamPathCommon = Path.Combine(steamPath, @"SteamApps\common");

            // Each row holds the folder name under SteamApps\common, which also serves as the
            // profile name, followed by the major and minor version.
            object[,] steamGames = new object[,] { 
                { "X2 - The Threat", GameVersion.MajorVersion.X2, GameVersion.MinorVersion.normal },
                { "X3 - Reunion", GameVersion.MajorVersion.X3R, GameVersion.MinorVersion.normal },
                { "X3 Terran Conflict", GameVersion.MajorVersion.X3TC, GameVersion.MinorVersion.normal },
                { "X3 Albion Prelude", GameVersion.MajorVersion.X3TC, GameVersion.MinorVersion.X3AP } 
            };
            string path;
            GameProfile profile;

            for (int i = 0; i < steamGames.GetLength(0); ++i)
            {
                path = Path.Combine(steamPathCommon, steamGames[i, 0].ToString());
                // Games whose folder is absent under the Steam library are skipped.
                if (!Directory.Exists(path))
                    continue;

                profile = new GameProfile(steamGames[i, 0].ToString());
                profile.path = path;
                profile.version = new GameVersion((GameVersion.MajorVersion)steamGames[i, 1],
                    (GameVersion.MinorVersion)steamGames[i, 2]);

                // The profile is built before the duplicate check, so a path already in the list
                // simply discards it.
                if (gameProfiles.FindByPath(path) == null)
                {
                    gameProfiles.Add(profile);
                }
            }
        }
    }
}
