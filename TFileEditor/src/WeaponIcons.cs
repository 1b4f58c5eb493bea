/*
 * Reads weapon icon rectangles from the types\IconData text file in an HFS file system. In
 * XIconLoader, an ICONTYPE_ name starts a group and is followed by a texture file name and three
 * integers. Every other entry is a name, a flag and an X, Y, width and height rectangle, which is
 * added to the current group. WeaponIconLoader keeps ICONTYPE_GUI before SwC and ICONTYPE_WEAPON
 * from SwC on, and WeaponIcons.Load uses the first kept group as its weapons group. Exceptions
 * during parsing are caught in SafeLoad and give an empty collection.
 */
using System;
using System.IO;
using System.Drawing;

using GALRALIX.Drawing;

using GALRALIX.Text;
using GALRALIX.X2Core.Text;
using GALRALIX.X2Core.HFS;
using GALRALIX.X3E.TObjects;

namespace GALRALIX.X3E.TFileEditor
{
    // Represents the weapon icons in the GUI.HFS file
    internal class WeaponIcons : IDisposable
    {
        /// <summary>
        /// Owns every loaded group; Dispose releases them.
        /// </summary>
        private XIcons m_icons;                 // icon group list

        /// <summary>
        /// Holds the first kept group, or an empty group named "" when nothing was kept; it is set
        /// on every call to Load.
        /// </summary>
        public XIconGroup weapons;              // weapons icon group

        #region Loading
        // Loads all icons from the given HFS file with the given version
        public void Load(Hfs fs, GameVersion.MajorVersion version)
        {
            WeaponIconLoader loader = new WeaponIconLoader(version);
            m_icons = loader.SafeLoad(fs);

            // The loader keeps only one group id for this version, so index 0 is that group when
            // the file has it.
            if (m_icons.Count > 0)
            {
                weapons = m_icons[0];
            }
            else
            {
                weapons = new XIconGroup("");
            }

            // from SWC version onwards icons are in a different texture
            if (version >= GameVersion.MajorVersion.SwC)
            {
                // offset X
                Rectangle bounds;
                foreach (XIcon i in weapons)
                {
                    bounds = i.layer1Rectangle;
                    // Rectangle is a struct, so layer1Rectangle is left unchanged; layer2 becomes
                    // layer1 shifted 449 pixels left, for example X 500 gives 51.
                    bounds.X -= 449;
                    i.layer2Rectangle = bounds;
                }
            }
        } 
        #endregion

        #region IDisposable Members
        public void Dispose()
        {
            if (m_icons != null)
            {
                m_icons.Dispose();
            }
            // Cleared so that a second Dispose call does nothing.
            m_icons = null;
        }
        #endregion
    }

    #region XIconLoader
    // loads the icons from the GUI.HFS file
    internal class XIconLoader : GALRALIX.X2Core.Text.TextLoader
    {
        #region PUBLIC
        public XIconLoader()
        {
            // The tokenizer is built with the SkipComments and SkipWhitespace flags before any
            // read.
            stream = new Tokenizer(Tokenizer.ParseFlags.SkipComments | Tokenizer.ParseFlags.SkipWhitespace);
        }

        /// <summary>
        /// Swallows any exception from parsing and calls Dispose in finally on both paths; a null
        /// result is replaced by an empty XIcons.
        /// </summary>
        public XIcons SafeLoad(Hfs fs)
        {
            XIcons icons = null;

            try
            {
                icons = InternalLoad(fs);
            }
            catch (Exception)
            { }
            finally
            {
                Dispose();
            }

            if (icons == null)
            {
                icons = new XIcons();
            }

            return icons;
        }
        #endregion

        #region LOAD
        private XIcons InternalLoad(Hfs fs)
        {
            XIcons gradient;


            Stream fileStream;
            try
            {
                // A missing or unopenable IconData yields an empty collection rather than an
                // error.
                fileStream = fs.OpenFile(@"types\IconData");
            }
            catch
            {
                fileStream = null;
            }

            if (fileStream == null)
            {
                gradient = new XIcons();
            }
            else
            {
                // The tokenizer reads from this stream while MoreInternalLoad runs, and both are
                // closed afterwards.
                stream.Open(fileStream);
                gradient = MoreInternalLoad(fs);
                stream.Close();

                fileStream.Close();
            }

            return gradient;
        }

        /// <summary>
        /// Tries the exact path first and then the same file name under dds\, so "gui\icons.dds"
        /// falls back to "dds\icons.dds". It returns null when neither path opens.
        /// </summary>
        private Bitmap OpenTextureFile(Hfs fs, string name)
        {
            Stream fileStream;
            try
            {
                fileStream = fs.OpenFile(name);
            }
            catch
            {
                fileStream = null;
            }

            if (fileStream == null)
            {
                try
                {
                    fileStream = fs.OpenFile(@"dds\" + Path.GetFileName(name));
                }
                catch
                {
                    fileStream = null;
                }
            }

            Bitmap b;
            using (fileStream)
            {
                b = fileStream == null ? null : DevIL.LoadBitmap(fileStream);
            }
            return b;

        }

        private XIcons MoreInternalLoad(Hfs fs)
        {
            XIcons icons = new XIcons();

            XIconGroup currentIconGroup = null;

            // Set after an ICONTYPE_ header so that the next pass reads that group's texture name
            // and three integers before reading another entry.
            bool imageFileLoaded = false;
            while (!eof)
            {
                if (imageFileLoaded)
                {
                    string textureFile = LoadIdent("image file");
                    // The texture name is read even for rejected groups so the token stream stays
                    // aligned, but only kept groups open the image.
                    if (currentIconGroup != null)
                    {
                        currentIconGroup.image = OpenTextureFile(fs, textureFile);
                    }

                    // The three integers after the texture name are read and discarded.
                    for (int j = 0; j < 3; j++)
                    {
                        LoadIntVal("image file size");
                    }

                    imageFileLoaded = false;
                }

                // load icon name
                string name = LoadIdent("Group or name");

                // check for new icon group
                if (name.StartsWith("ICONTYPE_"))
                {
                    // OnGroupBegin decides whether the entries up to the next header are kept; a
                    // rejected group sets currentIconGroup to null.
                    if (OnGroupBegin(name))
                    {
                        currentIconGroup = new XIconGroup(name);
                        icons.Add(currentIconGroup);
                    }
                    else
                    {
                        currentIconGroup = null;
                    }

                    imageFileLoaded = true;
                    continue;
                }

                // load icon flag
                LoadIdent("flags");

                // load icon values
                Rectangle bounds = new Rectangle(LoadIntVal("X"), LoadIntVal("Y"),
                    LoadIntVal("Width"), LoadIntVal("Height"));

                // add the icon
                if (currentIconGroup != null)
                {
                    // Entries inside rejected groups are still parsed, but they are dropped here.
                    currentIconGroup.Add(new XIcon(name, bounds));
                }
            }

            return icons;
        }

        /// <summary>
        /// The base loader accepts every group.
        /// </summary>
        protected virtual bool OnGroupBegin(string groupID)
        {
            return true;
        } 
        #endregion
    }

    // derived loader class to only load ICONTYPE_GUI or ICONTYPE_WEAPON
    // section depending on the game version
    internal class WeaponIconLoader : XIconLoader
    {
        private GameVersion.MajorVersion m_version;

        public WeaponIconLoader(GameVersion.MajorVersion version)
        {
            m_version = version;
        }

        /// <summary>
        /// Before SwC only ICONTYPE_GUI is kept, and from SwC on only ICONTYPE_WEAPON; all other
        /// groups are rejected.
        /// </summary>
        protected override bool OnGroupBegin(string groupID)
        {
            if (m_version < GameVersion.MajorVersion.SwC)
            {
                return groupID == "ICONTYPE_GUI";
            }
            else
            {
                return groupID == "ICONTYPE_WEAPON";
            }
        }
    }
    #endregion
}
