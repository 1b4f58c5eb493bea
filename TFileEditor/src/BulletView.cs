/*
 * Edits a bullet type file. LoadFile reads the stream into m_bullets with TBulletLoader, rebuilds
 * the flag checkboxes and the list of bullet ids, and restores the last active tab; SaveFile
 * writes the same list back with TBulletWriter. ShowObject fills the General and Bullet data list
 * views for the current bullet, then syncs the flag checkboxes and greys out rows whose enabling
 * flag is clear. Edits come back through PropertyChanged for vector components and through
 * Flags_CheckedChanged for flag bits, while EditProperty blocks flag-gated rows. The file version
 * decides which rows and checkboxes exist: version 53 adds a block of rows and five flags, and
 * version 55 adds the out-of-sector damage rows.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using GALRALIX.X3E;
using GALRALIX.X3E.TObjects;
using GALRALIX.X3E.ObjectProperties;
using GALRALIX.X3E.UI;

namespace GALRALIX.X3E.TFileEditor
{
    partial class BulletView: ObjectView
    {
        /// <summary>
        /// The rapid box and color components are not bound to a named member; they are added by
        /// value in ShowObject and recognised in PropertyChanged by matching against these shared
        /// static instances.
        /// </summary>
        private static readonly ObjectProperty PROP_RAPID_W = new ObjectProperty("Rapid box - width", ObjectPropertyType.Float);
        private static readonly ObjectProperty PROP_RAPID_H = new ObjectProperty("Rapid box - height", ObjectPropertyType.Float);
        private static readonly ObjectProperty PROP_RAPID_D = new ObjectProperty("Rapid box - length", ObjectPropertyType.Float);
        private static readonly ObjectProperty PROP_COLOR_R = new ObjectProperty("Color - R", ObjectPropertyType.Integer);
        private static readonly ObjectProperty PROP_COLOR_G = new ObjectProperty("Color - G", ObjectPropertyType.Integer);
        private static readonly ObjectProperty PROP_COLOR_B = new ObjectProperty("Color - B", ObjectPropertyType.Integer);
        /// <summary>
        /// A list-type property bound to ammunitionIndex; GetPossibleValues supplies m_wareNames as
        /// its choices.
        /// </summary>
        private static readonly ObjectProperty PROP_AMMO = new ObjectProperty("Ammunition", ObjectPropertyType.Integer, ObjectPropertyType.List);
        // new x3tc properties
        private static readonly ObjectProperty PROP_REDUCE_PERCENT = new ObjectProperty("Reduce target speed - percent", ObjectPropertyType.Integer);
        /// <summary>
        /// Uses the time unit instead of a plain type, like Lifetime in ShowObject.
        /// </summary>
        private static readonly ObjectProperty PROP_REDUCE_DURATION = new ObjectProperty("Reduce target speed - duration", TObjectUnits.UNIT_TIME);
        private static readonly ObjectProperty PROP_DAM_OVER_TIME_ENERGY = new ObjectProperty("Damage over time - energy", ObjectPropertyType.Integer);
        private static readonly ObjectProperty PROP_DAM_OVER_TIME_DURATION = new ObjectProperty("Damage over time - duration", TObjectUnits.UNIT_TIME);
        private static readonly ObjectProperty PROP_TARGET_WEAPON_DRAIN = new ObjectProperty("Drain target weapon energy", ObjectPropertyType.Integer);
        private static readonly ObjectProperty PROP_CHARGED_WEAPON_ENERGY = new ObjectProperty("Charged weapon - energy amplifier", ObjectPropertyType.Integer);
        private static readonly ObjectProperty PROP_CHARGED_WEAPON_SIZE = new ObjectProperty("Charged weapon - size amplifier", ObjectPropertyType.Integer);
        /// <summary>
        /// A list-type property bound to fragmentBulletIndex; its choices are the ids in
        /// m_bulletNames.
        /// </summary>
        private static readonly ObjectProperty PROP_FRAGMENT = new ObjectProperty("Create fragment", ObjectPropertyType.Integer, ObjectPropertyType.List);
        private static readonly ObjectProperty PROP_FRAGMENT_NUM = new ObjectProperty("Number of fragments", ObjectPropertyType.Integer);

        /// <summary>
        /// Set by LoadFile. CreateNewObject, LoadFlags, ShowObject and OnCanPasteObject all read
        /// its version, so they need a loaded file.
        /// </summary>
        private TObjectList<TBullet> m_bullets;
        /// <summary>
        /// True while ShowFlags sets the checkboxes from the bullet, so Flags_CheckedChanged
        /// ignores those changes and does not mark the file dirty.
        /// </summary>
        private bool m_loadingFlags;

        private TBullet currentBullet { get { return (TBullet)currentObject; } }
        /// <summary>
        /// Holds one id per bullet in m_bullets order. It is rebuilt after every load, insert,
        /// delete and paste, so a name's position stays equal to the bullet's position.
        /// </summary>
        private List<String> m_bulletNames = new List<string>();
		/// <summary>
		/// Filled once in OnCreated with the safe names of ammunition wares only.
		/// </summary>
		private List<String> m_wareNames = new List<string>();

        public BulletView()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            // The tab index is stored under "ActiveTab" and read back in LoadFile.
            if (disposing)
            {
                // remember the active tab in the registry
                m_container.pluginKey.SetValue("ActiveTab", tabControl1.SelectedIndex);
            }

            base.Dispose(disposing);
        }

        protected override void OnCreated()
        {
            base.OnCreated();

            // If no ware file is available this is null, m_wareNames stays empty, and the
            // Ammunition row offers no choices.
            TObjectList <TWare> wares = m_container.editor.typeFiles.SafeGetFile<TWare>(TObjectType.OT_WARE);

            if (wares != null)
            {
                foreach (TWare ware in wares)
                {
                    if (ware.type == WareType.WT_AMMUNITION)
                    {
                        m_wareNames.Add(ware.safeName);
                    }
                }
            }
        }

        /// <summary>
        /// Order matters: LoadFlags and CreateBulletNameList both need m_bullets, and LoadFlags
        /// needs its version to decide how many checkboxes to create.
        /// </summary>
        protected override TObjectList<TObject> LoadFile(string fileName, Stream stream)
        {
            TBulletLoader loader = new TBulletLoader();
            m_bullets = loader.Load(stream);
            LoadFlags();
            CreateBulletNameList();
            // The current tab index is the default. The range check drops a stored index that no
            // longer fits; for example 5 is ignored when there are 2 tabs.
            int tab = m_container.pluginKey.GetIntValue("ActiveTab", tabControl1.SelectedIndex);
            if (tab >= 0 && tab < tabControl1.TabPages.Count)
            {
                tabControl1.SelectedIndex = tab;
            }
            return m_bullets.ConvertToTObject();
        }

        public override void SaveFile(string fileName, Stream stream)
        {
            TBulletWriter writer = new TBulletWriter();
            // Carries the file's starting comment into the written output.
            writer.initialText = m_container.fileStartingComment;
            writer.Write(stream, m_bullets);
        }

        protected override TObject CreateNewObject(int where)
        {
            // A new bullet takes the file's version so that its rows, flags and written format
            // match the rest of the list.
            TBullet bullet = new TBullet(m_bullets.version);
            m_bullets.Insert(where, bullet);
            CreateBulletNameList();
            return bullet;
        }

        protected override void DeleteObject(TObject o)
        {
            m_bullets.Remove((TBullet)o);
            CreateBulletNameList();
        }

        /// <summary>
        /// Both views are cleared first so that switching bullets does not leave rows from the
        /// previous one.
        /// </summary>
        protected override void ShowObject()
        {
            generalView.Items.Clear();
            dataView.Items.Clear();
            ShowObjectBegin(generalView, currentObject);
            ShowObjectEnd(generalView, currentObject);

            AddProperty(dataView, new ObjectProperty("Hull damage", ObjectPropertyType.Integer), currentBullet, "hullDamage");
            AddProperty(dataView, new ObjectProperty("Shield damage", ObjectPropertyType.Integer), currentBullet, "shieldDamage");
            // Out-of-sector damage rows only appear for version 55 and later.
            if (m_bullets.version >= 55)
            {
                AddProperty(dataView, new ObjectProperty("OOS Hull damage", ObjectPropertyType.Integer), currentBullet, "oosHullDamage");
                AddProperty(dataView, new ObjectProperty("OOS Shield damage", ObjectPropertyType.Integer), currentBullet, "oosShieldDamage");
            }

            AddProperty(dataView, new ObjectProperty("Energy used", ObjectPropertyType.Integer), currentBullet, "energyUsed");
            // For version 53 and later, these rows are added; their flag-gated entries are greyed
            // by RecolorProperties.
            if (m_bullets.version >= 53)
            {
                AddProperty(dataView, new ObjectProperty("Launch delay", ObjectPropertyType.Integer), currentBullet, "launchDelay");

                AddProperty(dataView, PROP_REDUCE_PERCENT, currentBullet, "reduceTargetSpeedPercent");
                AddProperty(dataView, PROP_REDUCE_DURATION, currentBullet, "reduceTargetSpeedDuration");
                AddProperty(dataView, PROP_DAM_OVER_TIME_ENERGY, currentBullet, "damageOverTimeEnergy");
                AddProperty(dataView, PROP_DAM_OVER_TIME_DURATION, currentBullet, "damageOverTimeDuration");
                AddProperty(dataView, PROP_CHARGED_WEAPON_ENERGY, currentBullet, "chargedEnergyAmplifier");
                AddProperty(dataView, PROP_CHARGED_WEAPON_SIZE, currentBullet, "chargedSizeAmplifier");
                AddProperty(dataView, PROP_TARGET_WEAPON_DRAIN, currentBullet, "targetWeaponDrain");
                AddProperty(dataView, PROP_FRAGMENT, currentBullet, "fragmentBulletIndex");
                AddProperty(dataView, PROP_FRAGMENT_NUM, currentBullet, "numOfFragments");
            }
            AddProperty(dataView, PROP_AMMO, currentBullet, "ammunitionIndex");

            AddProperty(dataView, new ObjectProperty("Lifetime", TObjectUnits.UNIT_TIME), currentBullet, "lifetime");
            AddProperty(dataView, new ObjectProperty("Speed", TObjectUnits.UNIT_SPEED), currentBullet, "speed");
            // Derived, display-only row: speed times lifetime, divided by distanceModifier and
            // then by 1000, shown without decimals. For example speed 1000, lifetime 2000 and
            // distanceModifier 500 give 1000*2000/500/1000 = "4 m". The cast makes the product be
            // computed in double.
            AddProperty(dataView, new ObjectProperty("Range", ObjectPropertyType.String), string.Format("{0:0} m", (double)currentBullet.speed * currentBullet.lifetime / GameProperties.X3.distanceModifier / 1000d));
            // Added by value rather than by member name; PropertyChanged writes the edited value
            // back into rapidBox.
            AddProperty(dataView, PROP_RAPID_W, currentBullet.rapidBox.x);
            AddProperty(dataView, PROP_RAPID_H, currentBullet.rapidBox.y);
            AddProperty(dataView, PROP_RAPID_D, currentBullet.rapidBox.z);

            AddProperty(dataView, new ObjectProperty("Trail effect", ObjectPropertyType.Integer), currentBullet, "effectTrail");
            AddProperty(dataView, new ObjectProperty("Impact effect", ObjectPropertyType.Integer), currentBullet, "effectImpact");
            AddProperty(dataView, new ObjectProperty("Launch effect", ObjectPropertyType.Integer), currentBullet, "effectLaunch");
            AddProperty(dataView, new ObjectProperty("Engine trail", ObjectPropertyType.Integer), currentBullet, "engineTrail");

            AddProperty(dataView, PROP_COLOR_R, currentBullet.color.x);
            AddProperty(dataView, PROP_COLOR_G, currentBullet.color.y);
            AddProperty(dataView, PROP_COLOR_B, currentBullet.color.z);

            AddProperty(dataView, new ObjectProperty("Impact sound", ObjectPropertyType.Integer), currentBullet, "soundImpact");
            AddProperty(dataView, new ObjectProperty("Ambient sound", ObjectPropertyType.Integer), currentBullet, "soundAmbient");
            AddProperty(dataView, new ObjectProperty("Sound volume - min", ObjectPropertyType.Integer), currentBullet, "soundVolumeMin");
            AddProperty(dataView, new ObjectProperty("Sound volume - max", ObjectPropertyType.Integer), currentBullet, "soundVolumeMax");

            // ShowFlags must run after the rows exist, because RecolorProperties looks them up in
            // dataView.
            ShowDescription();
            ShowFlags();
        }

        protected override IList<String> GetPossibleValues(ObjectProperty prop)
        {
            // List properties get their choices here; every other property falls through to the
            // base class.
            if (prop == PROP_AMMO)
            {
                return m_wareNames;
            }
            else if (prop == PROP_FRAGMENT)
            {
                return m_bulletNames;
            }

            return base.GetPossibleValues(prop);
        }

        protected override void PropertyChanged(ObjectValue val)
        {
            // Only the by-value vector components are written back here; every value, including
            // these, is then passed on to the base class.
            if (val == PROP_RAPID_W)
            {
                currentBullet.rapidBox.x = Convert.ToSingle(val.value);
            }
            else if (val == PROP_RAPID_H)
            {
                currentBullet.rapidBox.y = Convert.ToSingle(val.value);
            }
            else if (val == PROP_RAPID_D)
            {
                currentBullet.rapidBox.z = Convert.ToSingle(val.value);
            }
            else if (val == PROP_COLOR_R)
            {
                currentBullet.color.x = Convert.ToInt32(val.value);
            }
            else if (val == PROP_COLOR_G)
            {
                currentBullet.color.y = Convert.ToInt32(val.value);
            }
            else if (val == PROP_COLOR_B)
            {
                currentBullet.color.z = Convert.ToInt32(val.value);
            }

            base.PropertyChanged(val);
        }

        //------------------------copy and paste--------------------------
        protected override bool OnCanPasteObject(TObject o)
        {
            // Only bullets of the same version can be pasted, since the rows, flags and written
            // format depend on the version.
            return (o is TBullet) && (o.version == m_bullets.version);
        }
        protected override TObject OnPasteObject(TObject o, int where)
        {
            TBullet bullet = (o as TBullet);
            // The pasted object itself is inserted, and the id list is rebuilt so fragment choices
            // include it.
            m_bullets.Insert(where, bullet);
			CreateBulletNameList();
            return bullet;
        }

        //------------------------control events--------------------------
        private void anyPropView_ItemActivate(object sender, EventArgs e)
        {
            // Shared by both list views; each row's Tag holds its ObjectValue, and the first
            // selected row is edited.
            EditProperty((ObjectValue)((ListView)sender).SelectedItems[0].Tag);
        }

        //--------------------------flags----------------------------
        private void LoadFlags()
        {
            // Checkbox position equals bit position: the checkbox at index i stands for bit 1<<i.
            // For example "Use ammo" is at index 6, which is bit 64. Clearing first stops a reload
            // from adding duplicates.
            flagsPanel.Controls.Clear();
            EventHandler changed = new EventHandler(Flags_CheckedChanged);
            CreateCheckbox(flagsPanel, "PAC", changed);
            CreateCheckbox(flagsPanel, "Beam", changed);
            CreateCheckbox(flagsPanel, "Zig zag", changed);
            CreateCheckbox(flagsPanel, "Areal", changed);
            CreateCheckbox(flagsPanel, "Disable shields", changed);
            CreateCheckbox(flagsPanel, "Ignore shields", changed);
            CreateCheckbox(flagsPanel, "Use ammo", changed);
            CreateCheckbox(flagsPanel, "Repair", changed);
            CreateCheckbox(flagsPanel, "Flak", changed);
            // The five extra checkboxes take indices 9 to 13; for example "Reduce speed" is bit
            // 512.
            if (m_bullets.version >= 53)
            {
                CreateCheckbox(flagsPanel, "Reduce speed", changed);
                CreateCheckbox(flagsPanel, "Drain weapons", changed);
                CreateCheckbox(flagsPanel, "Damage over time", changed);
                CreateCheckbox(flagsPanel, "Fragmentation", changed);
                CreateCheckbox(flagsPanel, "Charged weapon", changed);
            }
        }

        private CheckBox CreateCheckbox(Control container, string name, EventHandler checkHandler)
        {
            CheckBox cb = new CheckBox();
            cb.Text = name;
            cb.AutoSize = true;
            cb.CheckedChanged += checkHandler;
            container.Controls.Add(cb);
            return cb;
        }

        //--------------------events--------------------------------
        private void flagGroupBox_Resize(object sender, EventArgs e)
        {
            // Runs when the auto-sized flags box grows or shrinks as checkboxes wrap. dataView
            // gets the height left above the box, and the box is then placed right under it. With
            // page height 214, top 3, box height 29 and margins of 3+3, the height is 214-3-29-6 =
            // 176 and the box Y is 3+176+3 = 182.
            dataView.SetBounds(0, 0, 0, tabPage2.Height - dataView.Top - flagGroupBox.Height - flagGroupBox.Margin.Vertical, BoundsSpecified.Height);
            flagGroupBox.SetBounds(0, dataView.Top + dataView.Height + flagGroupBox.Margin.Top, 0, 0, BoundsSpecified.Y);
        }

        // resize last (value) column
        private void view_Resize(object sender, EventArgs e)
        {
            // Stretches the last column to take the width left after the other columns, minus 25.
            // For example 512 - 171 - 25 = 316.
            ListView lv = (ListView) sender;
            int w = 0;

            for (int i = 0; i < lv.Columns.Count - 1; i++)
            {
                w += lv.Columns[i].Width;
            }

            lv.Columns[lv.Columns.Count - 1].Width = lv.Width - w - 25;
        }

        //-------------------------flags----------------------------
        private void ShowFlags()
        {
            m_loadingFlags = true;
            // n is the bit for the current checkbox. It starts at 1 and doubles per checkbox,
            // which matches the index-to-bit rule used in Flags_CheckedChanged. Bits beyond the
            // number of checkboxes are left as they are and not shown.
            int n = 1;
            foreach (CheckBox cb in flagsPanel.Controls)
            {
                cb.Checked = ((int)currentBullet.flags & n) > 0;
                n <<= 1;
            }
            m_loadingFlags = false;
            RecolorProperties();
        }

        private void Flags_CheckedChanged(object sender, EventArgs e)
        {
            if (m_loadingFlags)
            {
                return;
            }
            CheckBox sender_cb = (CheckBox)sender;
            // The checkbox's index in the panel gives the bit to set or clear, following the
            // creation order in LoadFlags.
            int i = flagsPanel.Controls.IndexOf(sender_cb);
            if (sender_cb.Checked)
            {
                currentBullet.flags |= (BulletFlags)(1 << i);
            }
            else
            {
                currentBullet.flags &= (BulletFlags)~(1 << i);
            }

            // The dependent rows are recolored at once, and the file is marked as changed.
            RecolorProperties();
            m_container.dirty = true;
        }

        /// <summary>
        /// Searches only dataView and returns null when the row is absent, as it is for flag-gated
        /// rows in versions below 53.
        /// </summary>
        private ListViewItem FindItemByProperty(ObjectProperty prop)
        {
            foreach (ListViewItem item in dataView.Items)
            {
                if ((ObjectProperty)(ObjectValue)item.Tag == prop)
                {
                    return item;
                }
            }
            return null;
        }

        private void SetItemColor(ObjectProperty prop, BulletFlags flag)
        {
            ListViewItem item = FindItemByProperty(prop);
            if (item != null)
            {
                // The row is shown normally when any bit of the flag is set, and greyed out
                // otherwise.
                item.ForeColor = (currentBullet.flags & flag) > 0 ? SystemColors.WindowText : SystemColors.GrayText;
            }
        }

        /// <summary>
        /// Pairs each flag-gated row with the flag that enables it; EditProperty uses the same
        /// pairs to block edits.
        /// </summary>
        private void RecolorProperties()
        {
            SetItemColor(PROP_REDUCE_DURATION, BulletFlags.Reduce);
            SetItemColor(PROP_REDUCE_PERCENT, BulletFlags.Reduce);
            SetItemColor(PROP_DAM_OVER_TIME_DURATION, BulletFlags.DamageOverTime);
            SetItemColor(PROP_DAM_OVER_TIME_ENERGY, BulletFlags.DamageOverTime);
            SetItemColor(PROP_CHARGED_WEAPON_ENERGY, BulletFlags.Chargable);
            SetItemColor(PROP_CHARGED_WEAPON_SIZE, BulletFlags.Chargable);
            SetItemColor(PROP_AMMO, BulletFlags.UseAmmo);
            SetItemColor(PROP_TARGET_WEAPON_DRAIN, BulletFlags.DrainWeapons);
            SetItemColor(PROP_FRAGMENT, BulletFlags.Fragmentation);
            SetItemColor(PROP_FRAGMENT_NUM, BulletFlags.Fragmentation);
        }

        protected override void EditProperty(ObjectValue val)
        {
            string flag = null;
            // flag stays null for rows that are not gated, or whose flag is set; otherwise it
            // holds the checkbox caption to show in the warning.
            if (val == PROP_CHARGED_WEAPON_SIZE || val == PROP_CHARGED_WEAPON_ENERGY)
            {
                if ((currentBullet.flags & BulletFlags.Chargable) == 0) { flag = "Charged weapon"; }
            }
            else if (val == PROP_DAM_OVER_TIME_DURATION || val == PROP_DAM_OVER_TIME_ENERGY)
            {
                if ((currentBullet.flags & BulletFlags.DamageOverTime) == 0) { flag = "Damage over time"; }
            }
            else if (val == PROP_REDUCE_DURATION || val == PROP_REDUCE_PERCENT)
            {
                if ((currentBullet.flags & BulletFlags.Reduce) == 0) { flag = "Reduce speed"; }
            }
            else if (val == PROP_AMMO)
            {
                if ((currentBullet.flags & BulletFlags.UseAmmo) == 0) { flag = "Use ammo"; }
            }
            else if (val == PROP_TARGET_WEAPON_DRAIN)
            {
                if ((currentBullet.flags & BulletFlags.DrainWeapons) == 0) { flag = "Drain weapons"; }
            }
            else if (val == PROP_FRAGMENT || val == PROP_FRAGMENT_NUM)
            {
                if ((currentBullet.flags & BulletFlags.Fragmentation) == 0) { flag = "Fragmentation"; }
            }

            // A blocked edit shows a warning with the plugin name as caption and never reaches the
            // base editor.
            if (flag != null)
            {
                flag = "Cannot edit property - flag '" + flag + "' is not set.";
                MessageBox.Show(this, flag, m_container.editor.plugin.pluginName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            base.EditProperty(val);
        }

        /// <summary>
        /// Collects ids in list order, so the position of an entry in m_bulletNames is the bullet's
        /// index in m_bullets.
        /// </summary>
        private void CreateBulletNameList()
        {
            m_bulletNames.Clear();
            foreach (TBullet bullet in m_bullets)
            {
                m_bulletNames.Add(bullet.id);
            }
        }
    }
}
