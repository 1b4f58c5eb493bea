/*
 * Provides the editor view for laser type files. LoadFile reads the stream with TLaserLoader into
 * m_lasers, and whether its version is at least 50 decides the Init flags, the icon naming rule
 * and whether subtype grouping is offered. ShowObject binds fields of the current TLaser to
 * property rows. Its Projectile combo lists the bullet ids that OnCreated gathers from the bullet
 * type file, and its subtype combo maps strings through WeaponBitMask.LASER_SUBTYPE_ORDER. Create,
 * delete and paste edit m_lasers in place, and SaveFile writes that list back, so LoadFile has to
 * run before any of them. OnCreated also installs a toolbar button that opens the bullets file.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;

using GALRALIX.Text;
using GALRALIX.X2Core.HFS;
using GALRALIX.X3E;
using GALRALIX.X3E.ObjectProperties;
using GALRALIX.X3E.TObjects;

namespace GALRALIX.X3E.TFileEditor
{
    internal class LaserView : ObjectWithIconView
    {
        //
        //  add properties
        //
        private static readonly ObjectProperty PROP_SOUND =
            new ObjectProperty("Sound", ObjectPropertyType.String);
        /// <summary>
        /// Shown as a combo list whose entries come from m_bulletNames through GetPossibleValues;
        /// the static instances let GetPossibleValues recognise the property by reference.
        /// </summary>
        private static readonly ObjectProperty PROP_PROJECTILE =
            new ObjectProperty("Projectile", ObjectPropertyType.String,
            ObjectPropertyType.ComboList);

        private static readonly ObjectProperty PROP_ENERGY =
            new ObjectProperty("Energy", ObjectPropertyType.String);
        private static readonly ObjectProperty PROP_CHARGE_RATE =
            new ObjectProperty("Charge rate", ObjectPropertyType.Int);

        /// <summary>
        /// Null until LoadFile runs; every later edit and the version checks read it.
        /// </summary>
        private TObjectList<TLaser> m_lasers;

        /// <summary>
        /// Bullet ids in the order the bullet type file yields them; it stays empty when that file
        /// can't be fetched.
        /// </summary>
        List<string> m_bulletNames = new List<string>();

        #region Init
        public LaserView()
        {
            InitializeComponent();
        } 

        private void InitializeComponent()
        {
            this.mainSplitter.Panel1.SuspendLayout();
            this.mainSplitter.SuspendLayout();
            this.SuspendLayout();
            // 
            // propView
            // 
            this.propView.Anchor = AnchorStyles.Top | AnchorStyles.Bottom
                | AnchorStyles.Left | AnchorStyles.Right;
            this.propView.Dock = DockStyle.None;
            this.propView.Size = new System.Drawing.Size(526, 198);
            // 
            // LaserView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.Name = "LaserView";
            this.mainSplitter.Panel1.ResumeLayout(false);
            this.mainSplitter.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion

        protected override void OnCreated()
        {
            base.OnCreated();

            TObjectList<TBullet> bullets;
            // Any failure to fetch the bullets file falls back to an empty list, so the projectile
            // combo simply shows no entries.
            try
            {
                bullets = m_container.editor.typeFiles.GetFile<TBullet>(TObjectType.Bullet);
            }
            catch
            {
                bullets = new TObjectList<TBullet>();
            }

            foreach (TBullet bullet in bullets)
            {
                m_bulletNames.Add(bullet.id);
            }


            // The toolbar is handed to the editor, and UpdateMenu is then called so it is shown.
            ToolStrip toolbar = new ToolStrip();
            ToolStripButton buttonTBullets = new ToolStripButton();
            buttonTBullets.Image = Properties.Resources.bullet;
            buttonTBullets.TextImageRelation = TextImageRelation.ImageAboveText;
            buttonTBullets.Text = "Open TBullets";
            buttonTBullets.ImageScaling = ToolStripItemImageScaling.None;
            toolbar.Items.Add(buttonTBullets);
            buttonTBullets.Click += new EventHandler(OpenTBullets_Click);

            m_container.editor.toolbar = toolbar;
            m_container.editor.UpdateMenu();
        }

        protected override ITFileFilter OnCreateFilterControl()
        {
            LaserFilter filter = new LaserFilter();
            // The filter uses the same subtype ordering as the subtype combo, so both present
            // subtypes in one order.
            filter.Init(m_container, WeaponBitMask.LASER_SUBTYPE_ORDER);
            return filter;
        }

        #region load/save
        protected override TObjectList<TObject> LoadFile(string fileName, Stream stream)
        {
            TLaserLoader loader = new TLaserLoader();
            m_lasers = loader.Load(stream);

            // Version 50 and above is treated as the X3 format, and the same flag is passed twice;
            // for example version 48 gives Init(false, false).
            bool isX3Version = m_lasers.version >= 50;
            Init(isX3Version, isX3Version);

            // The base view displays this converted list, while creation, deletion and paste
            // change m_lasers itself.
            return m_lasers.ConvertToTObject();
        }

        protected override TObject CreateNewObject(int where)
        {
            // The new laser takes the file's version, which the paste check and the writer compare
            // against.
            TLaser laser = new TLaser(m_lasers.version);
            m_lasers.Insert(where, laser);
            return laser;
        }

        protected override void DeleteObject(TObject o)
        {
            m_lasers.Remove((TLaser)o);
        }

        /// <summary>
        /// Null is rejected. From version 50 a name only has to contain "ICON_LASER_" anywhere,
        /// while older files need it to start with "ICON_LSR_".
        /// </summary>
        protected override bool IsValidIconName(string name)
        {
            if (name == null)
            {
                return false;
            }

            if (m_lasers.version >= 50)
            {
                return name.Contains("ICON_LASER_");
            }
            else
            {
                return name.StartsWith("ICON_LSR_");
            }
        }

        protected override void ShowObject()
        {
            propView.Items.Clear();

            // first check if a global group object should be displayed
            ShowObjectBegin(currentObject);

            TLaser p = (TLaser)currentObject;

            // add the properties
            this.AddProperty(new ObjectProperty("Rate of fire", TObjectUnits.UNIT_RATE_OF_FIRE), p, "rateOfFire");
            // The third argument names the TLaser member that each row reads and writes.
            this.AddProperty(PROP_SOUND, p, "sound");
            this.AddProperty(PROP_PROJECTILE, p, "projectileIndex");
            this.AddProperty(PROP_ENERGY, p, "energy");
            this.AddProperty(PROP_CHARGE_RATE, p, "chargeRate");

            this.AddProperty(PROP_ICON, p, "icon");

            ShowObjectEnd(currentObject);

            // and the icon
            ShowIcon(p.icon);
            // Runs after all rows and the icon are in place for the current laser.
            ShowDescription();
        }

        /// <summary>
        /// Subtype and projectile get their own lists, and every other property defers to the base
        /// view.
        /// </summary>
        protected override IList<string> GetPossibleValues(ObjectProperty prop)
        {
            if (prop == PROP_SUBTYPE)
            {
                return WeaponBitMask.LASER_SUBTYPE_ORDER;
            }
            else if (prop == PROP_PROJECTILE)
            {
                return m_bulletNames;
            }
            return base.GetPossibleValues(prop);
        }

        protected override bool ConvertValueToListIndex(ObjectProperty prop, object value, ref int index)
        {
            if (prop == PROP_SUBTYPE)
            {
                // The value is matched by its string form; a string that is not in the list gives
                // -1.
                index = WeaponBitMask.LASER_SUBTYPE_ORDER.IndexOf(Convert.ToString(value));
                return true;
            }

            return base.ConvertValueToListIndex(prop, value, ref index);
        }

        protected override object ConvertListIndexToValue(ObjectProperty prop, int index)
        {
            if (prop == PROP_SUBTYPE)
            {
                return WeaponBitMask.LASER_SUBTYPE_ORDER[index];
            }

            return base.ConvertListIndexToValue(prop, index);
        }

        /// <summary>
        /// The container's starting comment is written as the file's leading text before the
        /// lasers.
        /// </summary>
        public override void SaveFile(string fileName, Stream stream)
        {
            TLaserWriter writer = new TLaserWriter();
            writer.initialText = m_container.fileStartingComment;

            writer.Write(stream, m_lasers);
        }
        #endregion

        /// <summary>
        /// Grouping by subtype is offered only for version 50 and above; older files return null.
        /// </summary>
        protected override List<GroupingInfo> GetGroupingInfo()
        {
            if (m_lasers.version >= 50)
            {
                return new List<GroupingInfo>() { new GroupingInfo("subtype", "Subtype") };
            }

            return null;
        }

        /// <summary>
        /// Only the "subtype" id is recognised, and any other id yields null.
        /// </summary>
        public override string GetObjectGroup(TObject o, string groupID)
        {
            if (groupID == "subtype")
            {
                return o.subtype;
            }

            return null;
        }

        /// <summary>
        /// Only a TLaser with the loaded file's version is accepted, so m_lasers never mixes
        /// formats.
        /// </summary>
        protected override bool OnCanPasteObject(TObject o)
        {
            return o is TLaser && o.version == m_lasers.version;
        }

        /// <summary>
        /// Inserts the pasted laser at the requested position in m_lasers and returns it for
        /// display.
        /// </summary>
        protected override TObject OnPasteObject(TObject o, int where)
        {
            TLaser laser = o as TLaser;
            m_lasers.Insert(where, laser);
            return laser;
        }

        /// <summary>
        /// Searches the editor's file system for types\TBullets; if no HfsFile is found, the click
        /// does nothing.
        /// </summary>
        private void OpenTBullets_Click(object sender, EventArgs e)
        {
            HfsFile tbulletsFile = m_container.editor.fileSystem.FindFirst(@"types\TBullets") as HfsFile;
            if (tbulletsFile != null)
            {
                m_container.editor.OpenFile(tbulletsFile.physicalName, m_container.editor.plugin.pluginID);
            }
        }
    }
}
