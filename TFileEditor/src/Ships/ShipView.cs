/*
 * Presents one ship record from a loaded ship type file in a tabbed editor control and writes the
 * user's edits back into that record. The host calls OnCreated first, which loads the shield,
 * cockpit, laser, missile and ware type files, the ware lists and the class-name strings;
 * LoadFile, SaveFile, creation, deletion and pasting then work on the ship list m_ships. Each
 * selection stores the ship in selectedShip and rebuilds every page from it: three property lists,
 * seven turret slots with their guns, the laser and missile bit masks, and the ship's wares.
 * Property rows carry ObjectValue tags that PropertyEditDialog edits with this control as
 * IPropertyResolver, which turns raw values into display text and back, and edits set the host's
 * dirty flag. Files with a version below 50 store class and subtype as numbers and key weapon
 * masks by object index, while later versions use identifier text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Text;
using System.Windows.Forms;
using GALRALIX.UI;
using GALRALIX.X2Core;
using GALRALIX.X2Core.HFS;
using GALRALIX.X3E;
using GALRALIX.X3E.ObjectProperties;
using GALRALIX.X3E.TObjects;

namespace GALRALIX.X3E.TFileEditor.Ships
{
	/// <summary>
	/// View of a single ship.
	/// </summary>
	class ShipView : UserControl, ITFileViewInstance, IPropertyResolver
	{
		// Member objects -----
		private static readonly List<string> SHIP_SUBTYPES = new List<string>(){ "SG_SH_TL", "SG_SH_TS", "SG_SH_M0", "SG_SH_M1", "SG_SH_M2", "SG_SH_M3", "SG_SH_M4", "SG_SH_M5", "SG_SH_TL_P", "SG_SH_TS_P", "SG_SH_GO", "SG_SH_M6", "SG_SH_TP", "SG_SH_M7", "SG_SH_TM", "SG_SH_M8" };
		
		/// <summary>
		/// The resolver methods and PropertyChanged choose their behaviour by comparing the passed
		/// property with these shared fields, so rows meant to get list lookups, unit conversions
		/// or write-back must be built from these instances.
		/// </summary>
		private static readonly ObjectProperty PROP_CLASS = new ObjectProperty("Class", ObjectPropertyType.PrivateString, ObjectPropertyType.StringList);
		private static readonly ObjectProperty PROP_SUBTYPE = new ObjectProperty("Subtype", ObjectPropertyType.PrivateString, ObjectPropertyType.StringList);
		private static readonly ObjectProperty PROP_MAX_CARGO = new ObjectProperty("Max cargo size", ObjectPropertyType.Int, ObjectPropertyType.StringList);
		private static readonly ObjectProperty PROP_SIZE = new ObjectProperty("Size", ObjectPropertyType.Int, ObjectPropertyType.StringList);
		private static readonly ObjectProperty PROP_NAME_ID = new ObjectProperty("Name ID", ObjectPropertyType.Int);
		private static readonly ObjectProperty PROP_NAME = new ObjectProperty("Name", ObjectPropertyType.String);
		private static readonly ObjectProperty PROP_ROT_X = new ObjectProperty("Yaw", TObjectUnits.UNIT_ANGULAR_ROTATION);
		private static readonly ObjectProperty PROP_ROT_Y = new ObjectProperty("Pitch", TObjectUnits.UNIT_ANGULAR_ROTATION);
		private static readonly ObjectProperty PROP_ROT_Z = new ObjectProperty("Roll", TObjectUnits.UNIT_ANGULAR_ROTATION);
		/// <summary>
		/// Speed and acceleration are stored scaled by GameProperties.X3.distanceModifier; the
		/// resolver divides by it for display and multiplies by it when saving.
		/// </summary>
		private static readonly ObjectProperty PROP_SPEED = new ObjectProperty("Speed (base)", TObjectUnits.UNIT_SPEED);
		/// <summary>
		/// String-typed rows such as this computed maximum speed are refused by EditProperty as
		/// read-only.
		/// </summary>
		private static readonly ObjectProperty PROP_SPEED_MAX = new ObjectProperty("Max speed", ObjectPropertyType.String);
		private static readonly ObjectProperty PROP_ACCELERATION = new ObjectProperty("Acceleration", ObjectPropertyType.Int, ObjectPropertyType.Single, "m/s");
		private static readonly ObjectProperty PROP_SHIELD = new ObjectProperty("Shield", ObjectPropertyType.Int, ObjectPropertyType.StringList);
		private static readonly ObjectProperty PROP_SHIELD_COUNT = new ObjectProperty("Max shield count", ObjectPropertyType.Int);
		private static readonly ObjectProperty PROP_WPN_ENERGY = new ObjectProperty("Weapons energy", ObjectPropertyType.Int, ObjectPropertyType.Int, "kW");
		/// <summary>
		/// Stored as a fraction of laserEnergy; the resolver shows it in kW/s by multiplying with
		/// the ship's current laserEnergy, so changing the energy changes the shown rate.
		/// </summary>
		private static readonly ObjectProperty PROP_WPN_RECHARGE = new ObjectProperty("Weapons recharge rate", ObjectPropertyType.Single, ObjectPropertyType.Single, "kW/s");
		private static readonly ObjectProperty PROP_WARE_ID = new ObjectProperty("Ware list ID", ObjectPropertyType.Int);

		/// <summary>
		/// Assigned in OnCreated; nearly every other member, Dispose included, dereferences it for
		/// editor services, file version, settings key and the dirty flag.
		/// </summary>
		private ITFileViewHost m_container;
		/// <summary>
		/// The ship shown on every page; replaced on each selection and edited in place by the page
		/// handlers.
		/// </summary>
		private TShip selectedShip;
		/// <summary>
		/// Ship records of the open file; its version is given to new ships and is required of
		/// pasted ones.
		/// </summary>
		private TObjectList<TShip> m_ships;
		private TObjectList<TShield> m_shields;
		private TObjectList<TCockpit> m_cockpits;
		private TObjectList<TLaser> m_lasers;
		private TObjectList<TMissile> m_missiles;
		/// <summary>
		/// Wares from the ware type file followed by all shields, missiles and lasers, so ware-list
		/// entries naming any of these kinds can be matched by id in LoadShipWares.
		/// </summary>
		private TObjectList<GALRALIX.X3E.TObjects.TObject> m_wares;
		/// <summary>
		/// Indexed directly by a ship's wareListID; empty when the file is absent or fails to load.
		/// </summary>
		private List<WareList> m_wareLists;
		/// <summary>
		/// Kept as a field so OnCreated can hand it the cockpit list after the constructor has
		/// attached it to turretView.
		/// </summary>
		private TurretTraits m_turretTraits;
		private CommonValues m_commonValues;
		/// <summary>
		/// Created in LoadStrings during OnCreated; LoadFile then stores the file version in it, so
		/// OnCreated must run before LoadFile.
		/// </summary>
		private ClassNames m_classNames;
		/// <summary>
		/// Same order as m_shields, so a ship's shieldType index selects its display name.
		/// </summary>
		private List<string> m_shieldNames;

		// Controls -----
		private System.ComponentModel.IContainer components = null;
		private TabControl tabControl1;
		private TabPage tabPage1;
		private TabPage tabPage2;
		private TabPage tabPage3;
		private TabPage tabPage5;
		private TabPage tabPage4;
		private TabPage tabPage6;
		private TabPage tabPage7;
		private ListView generalView;
		private ColumnHeader columnHeader1;
		private ColumnHeader columnHeader2;
		private ListView performanceView;
		private ColumnHeader columnHeader3;
		private ColumnHeader columnHeader4;
		private ListView modelView;
		private ColumnHeader columnHeader5;
		private ColumnHeader columnHeader6;
		private SplitContainer turretSplitter;
		private ObjectListView turretView;
		private ColumnHeader columnHeader7;
		private ColumnHeader columnHeader8;
		private ColumnHeader columnHeader9;
		private ColumnHeader columnHeader10;
		private ObjectListView turretWeaponView;
		private ColumnHeader columnHeader12;
		private ColumnHeader columnHeader13;
		private ColumnHeader columnHeader14;
		private ToolStrip weaponToolbar;
		private ToolStripButton toolStripButtonAddGun;
		private ToolStripButton toolStripButtonDelGun;
		private ColumnHeader columnHeader15;
		private ColumnHeader columnHeader16;
		private ToolStripLabel toolStripLabelGuns;
		private ColumnHeader columnHeader17;
		private ToolStrip turretToolbar;
		private ToolStripLabel toolStripLabel1;
		private ToolStripButton toolStripButtonAddTurret;
		private ToolStripButton toolStripButtonDelTurret;
		private WeaponsMount missileMount;
		private WeaponsMount gunMount;
		private ObjectListView wareView;
		private ColumnHeader columnHeader11;
		private LinkLabel lblWareListID;
		private BetterLinkLabel tcokcpitsLink;
		private BetterLinkLabel turretLink;
		private CheckBox chkSpecialTurret;
		private SplitContainer generalSplitter;
		private TextBox descEdit;
		private ToolStripButton toolStripButton1;
		private ToolStripButton toolStripButton2;
		private ToolStripButton toolStripButton3;
		private ToolStripButton toolStripButton4;
		private BetterLinkLabel tlasersLink;
		private BetterLinkLabel tmissilesLink;
		
		/// <summary>
		/// Represents a single slot in which turrets can ship.
		/// </summary>
		private class TurretSlot
		{
			/// <summary>
			/// Zero-based row number; the turret list shows it plus one.
			/// </summary>
			public int index;
			/// <summary>
			/// Null while the slot is empty.
			/// </summary>
			public TShip.Turret turret;
		}

		/// <summary>
		/// Represents ship wares.
		/// </summary>
		private class WareTraits : ObjectListViewTraits<TObject>
		{
			public override void UpdateListItem(ListViewItem item, TObject o)
			{
				item.Text = o.safeName;
			}
		}
		
		
		/// <summary>
		/// Represents ship turret slots.
		/// </summary>
		class TurretTraits : ObjectListViewTraits<TurretSlot>
		{
			/// <summary>
			/// Assigned in OnCreated; turns a turret's cockpitIndex into the cockpit id shown in
			/// the Viewport column.
			/// </summary>
			public TObjectList<TCockpit> cockpits;
			
			/// <summary>
			/// Clears the sub-items first so rendering an existing item again does not append
			/// duplicate columns; an empty slot keeps only its number and leaves the other columns
			/// blank.
			/// </summary>
			public override void UpdateListItem(ListViewItem item, TurretSlot o)
			{
				// clear
				item.SubItems.Clear();
				
				// index
				item.Text = (o.index + 1).ToString();
				
				if(o.turret != null)
				{
					// position
					item.SubItems.Add(o.turret.position.ToString());
					// viewport
					TCockpit c = (o.turret.cockpitIndex >= 0 && o.turret.cockpitIndex < cockpits.Count) ? cockpits[o.turret.cockpitIndex] : null;
					// An index outside the cockpit list, such as the -1 given to new turrets, is
					// shown as the raw number instead of a cockpit id.
					item.SubItems.Add(c != null ? c.id : o.turret.cockpitIndex.ToString());
					// model
					item.SubItems.Add(o.turret.modelFile);
					// ordinal
					item.SubItems.Add(o.turret.sceneNodeIndex.ToString());
				}
			}
		}

		/// <summary>
		/// Represents turret weapons.
		/// </summary>
		class WeaponTraits : ObjectListViewTraits<TShip.Weapon>
		{
			/// <summary>
			/// Columns are the gun count, then the model and scene-node ordinal for each of the two
			/// model slots; NewWeapon gives the second ordinal -1 by default.
			/// </summary>
			public override void UpdateListItem(ListViewItem item, TShip.Weapon w)
			{
				item.SubItems.Clear();
				item.Text = w.numLasers.ToString();
				item.SubItems.Add(w.modelName1);
				item.SubItems.Add(w.sceneNode1.ToString());
				item.SubItems.Add(w.modelName2);
				item.SubItems.Add(w.sceneNode2.ToString());
			}
		}

		// Public class ------------
		
		/// <summary>
		/// Gets class names.
		/// </summary>
		public class ClassNames
		{
			/// <summary>
			/// Display names parallel to CLASS_IDS and CLASS_STRING_IDS; one index refers to the
			/// same class in all three lists.
			/// </summary>
			public List<string> names;
			/// <summary>
			/// From version 50 on, classes are stored as CLASS_IDS text; older files store the
			/// number from CLASS_STRING_IDS at the same index.
			/// </summary>
			public int fileVersion;
			
			//						   0          1        2        3        4        5        6        7        8        9         10         11         12           13            14            15        16      17        18           19           20        21                 22                 23           24           25           26
			public static readonly List<string> CLASS_IDS = new List<string>(){ "OBJ_SHIP_M0", "OBJ_SHIP_M1", "OBJ_SHIP_M2", "OBJ_SHIP_M3", "OBJ_SHIP_M4", "OBJ_SHIP_M5", "OBJ_SHIP_M6", "OBJ_SHIP_M7", "OBJ_SHIP_M8", "OBJ_SHIP_TP", "OBJ_SHIP_TS", "OBJ_SHIP_TM", "OBJ_SHIP_TL", "OBJ_SHIP_TS_PIRATE", "OBJ_SHIP_TL_PIRATE", "OBJ_SHIP_GONER", "OBJ_SHIP_UFO", "OBJ_SHIP_ASTRONAUT", "OBJ_SATELLITE", "OBJ_SATELLITE2", "OBJ_BEACON", "OBJ_MINE", "OBJ_ORBITALLASER", "OBJ_FIGHTDRONE", "OBJ_FREIGHTDRONE", "OBJ_SPACEFLY", "OBJ_SHIP_KHAAKCLUSTER" };
			/// <summary>
			/// Must keep the length and order of CLASS_IDS: both have 27 entries, so for example
			/// index 3 pairs OBJ_SHIP_M3 with 2023.
			/// </summary>
			public static readonly List<int> CLASS_STRING_IDS = new List<int>(){ 2020, 2021, 2022, 2023, 2024, 2025, 2026, 2027, 2142, 2030, 2031, 2141, 2032, 2035, 2036, 2039, 2068, 2064, 2065, 2080, 2060, 2066, 2011, 2067, 2092, 2070, 2131 };
			
			/// <summary>
			/// Loads class names.
			/// </summary>
			public void Init(GALRALIX.X2Core.StringResources.Resources strings)
			{
				// Builds names in list order, looking each id up with page argument 2006; a string
				// that is not found falls back to the identifier at the same index, e.g. index 0
				// gives OBJ_SHIP_M0.
				names = new List<string>(CLASS_STRING_IDS.Count);
				
				int i = 0;
				foreach(int sid in CLASS_STRING_IDS)
				{
					GALRALIX.X2Core.StringResources.String s = strings.GetString(2006, sid);

					// Add the string ID if translation doesn't exist
					names.Add(s.isValid ? s.text : CLASS_IDS[i]);

					++i;
				}
			}

			/// <summary>
			/// Gets a string name from its raw class value.
			/// </summary>
			public string GetNameFromRawValue(string val)
			{
				int index;
				
				// From version 50 the raw value is matched as text, e.g. "OBJ_SHIP_M3" gives index
				// 3; older files hold the number, e.g. "2023" also gives index 3. Values not found
				// come back unchanged.
				if (fileVersion >= 50)
				{
					index = CLASS_IDS.IndexOf(val);
				}
				else
				{
					index = CLASS_STRING_IDS.IndexOf(Convert.ToInt32(val));
				}
				
				return (index != -1) ? names[index] : val;
			}

			/// <summary>
			/// Gets a data raw value from its index in string array.
			/// </summary>
			public string GetRawValueFromIndex(int index)
			{
				// Inverse of GetIndexFromRawValue; the index must lie within 0 to 26.
				return (fileVersion >= 50) ? CLASS_IDS[index] : CLASS_STRING_IDS[index].ToString();
			}

			/// <summary>
			/// Gets index from specified raw value.
			/// </summary>
			public int GetIndexFromRawValue(object rawValue)
			{
				// Returns -1 when the value is not in the list that matches this version.
				return (fileVersion >= 50) ? CLASS_IDS.IndexOf(Convert.ToString(rawValue)) : CLASS_STRING_IDS.IndexOf(Convert.ToInt32(rawValue));
			}
		}

		// Methods -----------
		
		/// <summary>
		/// Initializes a new instance.
		/// </summary>
		public ShipView()
		{
			// The designer controls must exist before the traits and images below are attached to
			// them.
			InitializeComponent();
			
			// set color properly
			foreach(TabPage tp in tabControl1.TabPages)
				tp.BackColor = SystemColors.Control; 
			
			// ObjectListView traits decide how each row is rendered; the turret traits receive
			// their cockpit list later, in OnCreated.
			m_turretTraits = new TurretTraits();
			turretView.traits = m_turretTraits;
			turretWeaponView.traits = new WeaponTraits();
			
			// trick to show images on toolbars in designer
			SetupStupidToolbars();
			
			// Set the wanted removal color.
			toolStripButtonDelTurret.Image = Drawing.ImageOperations.ImageFromIcon(TFileEditor.Properties.Resources.delete, 16, 16);
			// Both remove buttons get the same 16x16 image built from the delete icon.
			toolStripButtonDelGun.Image = Drawing.ImageOperations.ImageFromIcon(TFileEditor.Properties.Resources.delete, 16, 16);
			
			wareView.traits = new WareTraits();
		}
		
		/// <summary>
		/// Name of the plugin.
		/// </summary>
		private string pluginName
		{
			get
			{
				// Caption for this view's message boxes; requires m_container.
				return ((IX3ComponentInfo)m_container.editor.plugin).pluginName;
			}
		}

		/// <summary>
		/// Disposes the object.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
				
				// save settings
				m_container.pluginKey.SetValue("ActiveTab", tabControl1.SelectedIndex);
				m_container.pluginKey.SetValue("TurretSplitterDistance", turretSplitter.SplitterDistance);
				m_container.pluginKey.SetValue("DescriptionSplitterDistance", generalSplitter.SplitterDistance);
			}
			
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		/// <summary>
		/// Creates and lays out the controls of the view.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ShipView));
			this.tabControl1 = new TabControl();
			this.tabPage1 = new TabPage();
			this.generalSplitter = new SplitContainer();
			this.generalView = new ListView();
			this.columnHeader1 = new ColumnHeader();
			this.columnHeader2 = new ColumnHeader();
			this.descEdit = new TextBox();
			this.tabPage2 = new TabPage();
			this.performanceView = new ListView();
			this.columnHeader3 = new ColumnHeader();
			this.columnHeader4 = new ColumnHeader();
			this.tabPage3 = new TabPage();
			this.modelView = new ListView();
			this.columnHeader5 = new ColumnHeader();
			this.columnHeader6 = new ColumnHeader();
			this.tabPage5 = new TabPage();
			this.turretSplitter = new SplitContainer();
			this.turretView = new ObjectListView();
			this.columnHeader7 = new ColumnHeader();
			this.columnHeader8 = new ColumnHeader();
			this.columnHeader17 = new ColumnHeader();
			this.columnHeader9 = new ColumnHeader();
			this.columnHeader10 = new ColumnHeader();
			this.turretToolbar = new ToolStrip();
			this.toolStripLabel1 = new ToolStripLabel();
			this.toolStripButtonAddTurret = new ToolStripButton();
			this.toolStripButtonDelTurret = new ToolStripButton();
			this.chkSpecialTurret = new CheckBox();
			this.turretLink = new BetterLinkLabel();
			this.turretWeaponView = new ObjectListView();
			this.columnHeader12 = new ColumnHeader();
			this.columnHeader13 = new ColumnHeader();
			this.columnHeader14 = new ColumnHeader();
			this.columnHeader15 = new ColumnHeader();
			this.columnHeader16 = new ColumnHeader();
			this.weaponToolbar = new ToolStrip();
			this.toolStripLabelGuns = new ToolStripLabel();
			this.toolStripButtonAddGun = new ToolStripButton();
			this.toolStripButtonDelGun = new ToolStripButton();
			this.tabPage4 = new TabPage();
			this.gunMount = new WeaponsMount();
			this.tlasersLink = new BetterLinkLabel();
			this.tcokcpitsLink = new BetterLinkLabel();
			this.tabPage6 = new TabPage();
			this.missileMount = new WeaponsMount();
			this.tmissilesLink = new BetterLinkLabel();
			this.tabPage7 = new TabPage();
			this.wareView = new ObjectListView();
			this.columnHeader11 = new ColumnHeader();
			this.lblWareListID = new LinkLabel();
			this.toolStripButton1 = new ToolStripButton();
			this.toolStripButton2 = new ToolStripButton();
			this.toolStripButton3 = new ToolStripButton();
			this.toolStripButton4 = new ToolStripButton();
			this.tabControl1.SuspendLayout();
			this.tabPage1.SuspendLayout();
			this.generalSplitter.Panel1.SuspendLayout();
			this.generalSplitter.Panel2.SuspendLayout();
			this.generalSplitter.SuspendLayout();
			this.tabPage2.SuspendLayout();
			this.tabPage3.SuspendLayout();
			this.tabPage5.SuspendLayout();
			this.turretSplitter.Panel1.SuspendLayout();
			this.turretSplitter.Panel2.SuspendLayout();
			this.turretSplitter.SuspendLayout();
			this.turretToolbar.SuspendLayout();
			this.weaponToolbar.SuspendLayout();
			this.tabPage4.SuspendLayout();
			this.tabPage6.SuspendLayout();
			this.tabPage7.SuspendLayout();
			this.SuspendLayout();
			// 
			// tabControl1
			// 
			this.tabControl1.Controls.Add(this.tabPage1);
			this.tabControl1.Controls.Add(this.tabPage2);
			this.tabControl1.Controls.Add(this.tabPage3);
			this.tabControl1.Controls.Add(this.tabPage5);
			this.tabControl1.Controls.Add(this.tabPage4);
			this.tabControl1.Controls.Add(this.tabPage6);
			this.tabControl1.Controls.Add(this.tabPage7);
			this.tabControl1.Dock = DockStyle.Fill;
			this.tabControl1.Location = new Point(0, 0);
			this.tabControl1.Name = "tabControl1";
			this.tabControl1.SelectedIndex = 0;
			this.tabControl1.Size = new Size(625, 409);
			this.tabControl1.TabIndex = 0;
			// 
			// tabPage1
			// 
			this.tabPage1.BackColor = SystemColors.Control;
			this.tabPage1.Controls.Add(this.generalSplitter);
			this.tabPage1.Location = new Point(4, 22);
			this.tabPage1.Name = "tabPage1";
			this.tabPage1.Padding = new Padding(3);
			this.tabPage1.Size = new Size(617, 383);
			this.tabPage1.TabIndex = 0;
			this.tabPage1.Text = "General";
			// 
			// generalSplitter
			// 
			this.generalSplitter.Dock = DockStyle.Fill;
			this.generalSplitter.FixedPanel = FixedPanel.Panel2;
			this.generalSplitter.Location = new Point(3, 3);
			this.generalSplitter.Name = "generalSplitter";
			this.generalSplitter.Orientation = Orientation.Horizontal;
			this.generalSplitter.Panel1.Controls.Add(this.generalView);
			this.generalSplitter.Panel2.Controls.Add(this.descEdit);
			this.generalSplitter.Size = new Size(611, 377);
			this.generalSplitter.SplitterDistance = 263;
			this.generalSplitter.TabIndex = 1;
			// 
			// generalView
			// 
			this.generalView.Columns.AddRange(new ColumnHeader[] { this.columnHeader1, this.columnHeader2 });
			this.generalView.Dock = DockStyle.Fill;
			this.generalView.FullRowSelect = true;
			this.generalView.Location = new Point(0, 0);
			this.generalView.MultiSelect = false;
			this.generalView.Name = "generalView";
			this.generalView.Size = new Size(611, 263);
			this.generalView.TabIndex = 0;
			this.generalView.UseCompatibleStateImageBehavior = false;
			this.generalView.View = View.Details;
			this.generalView.ItemActivate += new EventHandler(this.ItemActivated);
			this.generalView.Resize += new EventHandler(this.ListViewResize);
			// 
			// columnHeader1
			// 
			this.columnHeader1.Text = "Property";
			this.columnHeader1.Width = 182;
			// 
			// columnHeader2
			// 
			this.columnHeader2.Text = "Value";
			this.columnHeader2.Width = 245;
			// 
			// descEdit
			// 
			this.descEdit.Dock = DockStyle.Fill;
			this.descEdit.Location = new Point(0, 0);
			this.descEdit.Multiline = true;
			this.descEdit.Name = "descEdit";
			this.descEdit.ReadOnly = true;
			this.descEdit.ScrollBars = ScrollBars.Vertical;
			this.descEdit.Size = new Size(611, 110);
			this.descEdit.TabIndex = 1;
			// 
			// tabPage2
			// 
			this.tabPage2.Controls.Add(this.performanceView);
			this.tabPage2.Location = new Point(4, 22);
			this.tabPage2.Name = "tabPage2";
			this.tabPage2.Padding = new Padding(3);
			this.tabPage2.Size = new Size(617, 383);
			this.tabPage2.TabIndex = 1;
			this.tabPage2.Text = "Performance";
			this.tabPage2.UseVisualStyleBackColor = true;
			// 
			// performanceView
			// 
			this.performanceView.Columns.AddRange(new ColumnHeader[] { this.columnHeader3, this.columnHeader4 });
			this.performanceView.Dock = DockStyle.Fill;
			this.performanceView.FullRowSelect = true;
			this.performanceView.Location = new Point(3, 3);
			this.performanceView.MultiSelect = false;
			this.performanceView.Name = "performanceView";
			this.performanceView.Size = new Size(611, 377);
			this.performanceView.TabIndex = 1;
			this.performanceView.UseCompatibleStateImageBehavior = false;
			this.performanceView.View = View.Details;
			this.performanceView.ItemActivate += new EventHandler(this.ItemActivated);
			this.performanceView.Resize += new EventHandler(this.ListViewResize);
			// 
			// columnHeader3
			// 
			this.columnHeader3.Text = "Property";
			this.columnHeader3.Width = 182;
			// 
			// columnHeader4
			// 
			this.columnHeader4.Text = "Value";
			this.columnHeader4.Width = 245;
			// 
			// tabPage3
			// 
			this.tabPage3.Controls.Add(this.modelView);
			this.tabPage3.Location = new Point(4, 22);
			this.tabPage3.Name = "tabPage3";
			this.tabPage3.Padding = new Padding(3);
			this.tabPage3.Size = new Size(617, 383);
			this.tabPage3.TabIndex = 2;
			this.tabPage3.Text = "Model";
			this.tabPage3.UseVisualStyleBackColor = true;
			// 
			// modelView
			// 
			this.modelView.Columns.AddRange(new ColumnHeader[] { this.columnHeader5, this.columnHeader6 });
			this.modelView.Dock = DockStyle.Fill;
			this.modelView.FullRowSelect = true;
			this.modelView.Location = new Point(3, 3);
			this.modelView.MultiSelect = false;
			this.modelView.Name = "modelView";
			this.modelView.Size = new Size(611, 377);
			this.modelView.TabIndex = 1;
			this.modelView.UseCompatibleStateImageBehavior = false;
			this.modelView.View = View.Details;
			this.modelView.ItemActivate += new EventHandler(this.ItemActivated);
			this.modelView.Resize += new EventHandler(this.ListViewResize);
			// 
			// columnHeader5
			// 
			this.columnHeader5.Text = "Property";
			this.columnHeader5.Width = 182;
			// 
			// columnHeader6
			// 
			this.columnHeader6.Text = "Value";
			this.columnHeader6.Width = 245;
			// 
			// tabPage5
			// 
			this.tabPage5.Controls.Add(this.turretSplitter);
			this.tabPage5.Location = new Point(4, 22);
			this.tabPage5.Name = "tabPage5";
			this.tabPage5.Padding = new Padding(3);
			this.tabPage5.Size = new Size(617, 383);
			this.tabPage5.TabIndex = 4;
			this.tabPage5.Text = "Turrets";
			this.tabPage5.UseVisualStyleBackColor = true;
			// 
			// turretSplitter
			// 
			this.turretSplitter.BackColor = SystemColors.Control;
			this.turretSplitter.Dock = DockStyle.Fill;
			this.turretSplitter.FixedPanel = FixedPanel.Panel1;
			this.turretSplitter.Location = new Point(3, 3);
			this.turretSplitter.Name = "turretSplitter";
			this.turretSplitter.Orientation = Orientation.Horizontal;
			this.turretSplitter.Panel1.Controls.Add(this.turretView);
			this.turretSplitter.Panel1.Controls.Add(this.turretToolbar);
			this.turretSplitter.Panel1.Controls.Add(this.chkSpecialTurret);
			this.turretSplitter.Panel1.Controls.Add(this.turretLink);
			this.turretSplitter.Panel2.Controls.Add(this.turretWeaponView);
			this.turretSplitter.Panel2.Controls.Add(this.weaponToolbar);
			this.turretSplitter.Size = new Size(611, 377);
			this.turretSplitter.SplitterDistance = 190;
			this.turretSplitter.TabIndex = 0;
			this.turretSplitter.TabStop = false;
			// 
			// turretView
			// 
			this.turretView.Columns.AddRange(new ColumnHeader[] { this.columnHeader7, this.columnHeader8, this.columnHeader17, this.columnHeader9, this.columnHeader10 });
			this.turretView.Dock = DockStyle.Fill;
			this.turretView.FullRowSelect = true;
			this.turretView.HideSelection = false;
			this.turretView.Location = new Point(0, 65);
			this.turretView.Name = "turretView";
			this.turretView.Size = new Size(611, 125);
			this.turretView.TabIndex = 0;
			this.turretView.UseCompatibleStateImageBehavior = false;
			this.turretView.View = View.Details;
			this.turretView.ItemActivate += new EventHandler(this.turretView_ItemActivate);
			this.turretView.Resize += new EventHandler(this.turretView_Resize);
			this.turretView.SelectedIndexChanged += new EventHandler(this.turretView_SelectedIndexChanged);
			this.turretView.KeyDown += new KeyEventHandler(this.turretView_KeyDown);
			// 
			// columnHeader7
			// 
			this.columnHeader7.Text = "";
			this.columnHeader7.Width = 36;
			// 
			// columnHeader8
			// 
			this.columnHeader8.Text = "Position";
			this.columnHeader8.Width = 73;
			// 
			// columnHeader17
			// 
			this.columnHeader17.Text = "Viewport";
			this.columnHeader17.Width = 162;
			// 
			// columnHeader9
			// 
			this.columnHeader9.Text = "Model";
			this.columnHeader9.Width = 274;
			// 
			// columnHeader10
			// 
			this.columnHeader10.Text = "Ordinal";
			this.columnHeader10.Width = 53;
			// 
			// turretToolbar
			// 
			this.turretToolbar.BackColor = SystemColors.Control;
			this.turretToolbar.GripStyle = ToolStripGripStyle.Hidden;
			this.turretToolbar.Items.AddRange(new ToolStripItem[] { this.toolStripLabel1, this.toolStripButtonAddTurret, this.toolStripButtonDelTurret });
			this.turretToolbar.Location = new Point(0, 40);
			this.turretToolbar.Name = "turretToolbar";
			this.turretToolbar.Size = new Size(611, 25);
			this.turretToolbar.TabIndex = 1;
			this.turretToolbar.Text = "toolStrip1";
			// 
			// toolStripLabel1
			// 
			this.toolStripLabel1.Name = "toolStripLabel1";
			this.toolStripLabel1.Size = new Size(42, 22);
			this.toolStripLabel1.Text = "Turrets";
			// 
			// toolStripButtonAddTurret
			// 
			this.toolStripButtonAddTurret.DisplayStyle = ToolStripItemDisplayStyle.Image;
			this.toolStripButtonAddTurret.Image = ((Image)(resources.GetObject("toolStripButtonAddTurret.Image")));
			this.toolStripButtonAddTurret.ImageTransparentColor = Color.Magenta;
			this.toolStripButtonAddTurret.Name = "toolStripButtonAddTurret";
			this.toolStripButtonAddTurret.Size = new Size(23, 22);
			this.toolStripButtonAddTurret.Text = "Add";
			this.toolStripButtonAddTurret.ToolTipText = "Add turret";
			this.toolStripButtonAddTurret.Click += new EventHandler(this.toolStripButtonAddTurret_Click);
			// 
			// toolStripButtonDelTurret
			// 
			this.toolStripButtonDelTurret.DisplayStyle = ToolStripItemDisplayStyle.Image;
			this.toolStripButtonDelTurret.ImageTransparentColor = Color.Magenta;
			this.toolStripButtonDelTurret.Name = "toolStripButtonDelTurret";
			this.toolStripButtonDelTurret.Size = new Size(23, 22);
			this.toolStripButtonDelTurret.Text = "Remove";
			this.toolStripButtonDelTurret.ToolTipText = "Remove turret";
			this.toolStripButtonDelTurret.Click += new EventHandler(this.toolStripButtonDelTurret_Click);
			// 
			// chkSpecialTurret
			// 
			this.chkSpecialTurret.AutoSize = true;
			this.chkSpecialTurret.Dock = DockStyle.Top;
			this.chkSpecialTurret.Location = new Point(0, 20);
			this.chkSpecialTurret.Name = "chkSpecialTurret";
			this.chkSpecialTurret.Padding = new Padding(5, 0, 0, 3);
			this.chkSpecialTurret.Size = new Size(611, 20);
			this.chkSpecialTurret.TabIndex = 4;
			this.chkSpecialTurret.Text = "Special turret record";
			this.chkSpecialTurret.UseVisualStyleBackColor = true;
			this.chkSpecialTurret.CheckedChanged += new EventHandler(this.chkSpecialTurret_CheckedChanged);
			// 
			// turretLink
			// 
			this.turretLink.Dock = DockStyle.Top;
			this.turretLink.LinkArea = new LinkArea(78, 5);
			this.turretLink.LinkColor = Color.MediumBlue;
			this.turretLink.Location = new Point(0, 0);
			this.turretLink.Name = "turretLink";
			this.turretLink.Padding = new Padding(0, 1, 2, 5);
			this.turretLink.Size = new Size(611, 20);
			this.turretLink.TabIndex = 3;
			this.turretLink.TabStop = true;
			this.turretLink.Text = "Modifying these values won't add new weapon visuals. You must modify the ship scene file.";
			this.turretLink.UseCompatibleTextRendering = true;
			this.turretLink.LinkClicked += new LinkLabelLinkClickedEventHandler(this.turretLink_LinkClicked);
			// 
			// turretWeaponView
			// 
			this.turretWeaponView.Columns.AddRange(new ColumnHeader[] { this.columnHeader12, this.columnHeader13, this.columnHeader14, this.columnHeader15, this.columnHeader16 });
			this.turretWeaponView.Dock = DockStyle.Fill;
			this.turretWeaponView.FullRowSelect = true;
			this.turretWeaponView.HideSelection = false;
			this.turretWeaponView.Location = new Point(0, 25);
			this.turretWeaponView.Name = "turretWeaponView";
			this.turretWeaponView.Size = new Size(611, 158);
			this.turretWeaponView.TabIndex = 3;
			this.turretWeaponView.UseCompatibleStateImageBehavior = false;
			this.turretWeaponView.View = View.Details;
			this.turretWeaponView.ItemActivate += new EventHandler(this.turretWeaponView_ItemActivate);
			this.turretWeaponView.Resize += new EventHandler(this.turretWeaponView_Resize);
			this.turretWeaponView.KeyDown += new KeyEventHandler(this.turretWeaponView_KeyDown);
			// 
			// columnHeader12
			// 
			this.columnHeader12.Text = "Count";
			this.columnHeader12.Width = 54;
			// 
			// columnHeader13
			// 
			this.columnHeader13.Text = "Model/Scene (1)";
			this.columnHeader13.Width = 201;
			// 
			// columnHeader14
			// 
			this.columnHeader14.Text = "Ordinal (1)";
			this.columnHeader14.Width = 64;
			// 
			// columnHeader15
			// 
			this.columnHeader15.Text = "Model/Scene (2)";
			this.columnHeader15.Width = 194;
			// 
			// columnHeader16
			// 
			this.columnHeader16.Text = "Ordinal (2)";
			this.columnHeader16.Width = 64;
			// 
			// weaponToolbar
			// 
			this.weaponToolbar.BackColor = SystemColors.Control;
			this.weaponToolbar.GripStyle = ToolStripGripStyle.Hidden;
			this.weaponToolbar.Items.AddRange(new ToolStripItem[] { this.toolStripLabelGuns, this.toolStripButtonAddGun, this.toolStripButtonDelGun });
			this.weaponToolbar.Location = new Point(0, 0);
			this.weaponToolbar.Name = "weaponToolbar";
			this.weaponToolbar.Size = new Size(611, 25);
			this.weaponToolbar.TabIndex = 2;
			this.weaponToolbar.Text = "toolStrip2";
			// 
			// toolStripLabelGuns
			// 
			this.toolStripLabelGuns.Name = "toolStripLabelGuns";
			this.toolStripLabelGuns.Size = new Size(73, 22);
			this.toolStripLabelGuns.Text = "Guns in turret";
			// 
			// toolStripButtonAddGun
			// 
			this.toolStripButtonAddGun.DisplayStyle = ToolStripItemDisplayStyle.Image;
			this.toolStripButtonAddGun.Image = ((Image)(resources.GetObject("toolStripButtonAddGun.Image")));
			this.toolStripButtonAddGun.ImageTransparentColor = Color.Magenta;
			this.toolStripButtonAddGun.Name = "toolStripButtonAddGun";
			this.toolStripButtonAddGun.Size = new Size(23, 22);
			this.toolStripButtonAddGun.Text = "Add";
			this.toolStripButtonAddGun.ToolTipText = "Add weapon";
			this.toolStripButtonAddGun.Click += new EventHandler(this.toolStripButtonAddGun_Click);
			// 
			// toolStripButtonDelGun
			// 
			this.toolStripButtonDelGun.DisplayStyle = ToolStripItemDisplayStyle.Image;
			this.toolStripButtonDelGun.ImageTransparentColor = Color.Magenta;
			this.toolStripButtonDelGun.Name = "toolStripButtonDelGun";
			this.toolStripButtonDelGun.Size = new Size(23, 22);
			this.toolStripButtonDelGun.Text = "Remove";
			this.toolStripButtonDelGun.ToolTipText = "Remove weapon";
			this.toolStripButtonDelGun.Click += new EventHandler(this.toolStripButtonDelGun_Click);
			// 
			// tabPage4
			// 
			this.tabPage4.BackColor = SystemColors.Control;
			this.tabPage4.Controls.Add(this.gunMount);
			this.tabPage4.Controls.Add(this.tlasersLink);
			this.tabPage4.Controls.Add(this.tcokcpitsLink);
			this.tabPage4.Location = new Point(4, 22);
			this.tabPage4.Name = "tabPage4";
			this.tabPage4.Size = new Size(617, 383);
			this.tabPage4.TabIndex = 3;
			this.tabPage4.Text = "Compatible guns";
			// 
			// gunMount
			// 
			this.gunMount.availableWeaponsText = "Available guns";
			this.gunMount.compatibleWeaponsText = "Compatible guns";
			this.gunMount.Dock = DockStyle.Fill;
			this.gunMount.Location = new Point(0, 46);
			this.gunMount.Name = "gunMount";
			this.gunMount.Padding = new Padding(3);
			this.gunMount.Size = new Size(617, 337);
			this.gunMount.TabIndex = 0;
			this.gunMount.WeaponRemoved += new GroupListBox.ItemHandler(this.gunMount_WeaponRemoved);
			this.gunMount.WeaponAdded += new GroupListBox.ItemHandler(this.gunMount_WeaponAdded);
			// 
			// tlasersLink
			// 
			this.tlasersLink.Dock = DockStyle.Top;
			this.tlasersLink.LinkArea = new LinkArea(5, 6);
			this.tlasersLink.LinkColor = Color.MediumBlue;
			this.tlasersLink.Location = new Point(0, 23);
			this.tlasersLink.Name = "tlasersLink";
			this.tlasersLink.Padding = new Padding(2, 4, 2, 5);
			this.tlasersLink.Size = new Size(617, 23);
			this.tlasersLink.TabIndex = 3;
			this.tlasersLink.TabStop = true;
			this.tlasersLink.Text = "Open TLaser file.";
			this.tlasersLink.UseCompatibleTextRendering = true;
			this.tlasersLink.LinkClicked += new LinkLabelLinkClickedEventHandler(this.tlasersLink_LinkClicked);
			// 
			// tcokcpitsLink
			// 
			this.tcokcpitsLink.Dock = DockStyle.Top;
			this.tcokcpitsLink.LinkArea = new LinkArea(106, 9);
			this.tcokcpitsLink.LinkColor = Color.MediumBlue;
			this.tcokcpitsLink.Location = new Point(0, 0);
			this.tcokcpitsLink.Name = "tcokcpitsLink";
			this.tcokcpitsLink.Padding = new Padding(2, 4, 2, 5);
			this.tcokcpitsLink.Size = new Size(617, 23);
			this.tcokcpitsLink.TabIndex = 2;
			this.tcokcpitsLink.TabStop = true;
			this.tcokcpitsLink.Text = "This screen lists weapons that can be mounted on the ship itself. If you want to change the turrets, open TCockpits file.";
			this.tcokcpitsLink.UseCompatibleTextRendering = true;
			this.tcokcpitsLink.LinkClicked += new LinkLabelLinkClickedEventHandler(this.laserLink_LinkClicked);
			// 
			// tabPage6
			// 
			this.tabPage6.BackColor = SystemColors.Control;
			this.tabPage6.Controls.Add(this.missileMount);
			this.tabPage6.Controls.Add(this.tmissilesLink);
			this.tabPage6.Location = new Point(4, 22);
			this.tabPage6.Name = "tabPage6";
			this.tabPage6.Size = new Size(617, 383);
			this.tabPage6.TabIndex = 5;
			this.tabPage6.Text = "Compatible missiles";
			// 
			// missileMount
			// 
			this.missileMount.availableWeaponsText = "Available missiles";
			this.missileMount.compatibleWeaponsText = "Compatible missiles";
			this.missileMount.Dock = DockStyle.Fill;
			this.missileMount.Location = new Point(0, 23);
			this.missileMount.Name = "missileMount";
			this.missileMount.Padding = new Padding(3);
			this.missileMount.Size = new Size(617, 360);
			this.missileMount.TabIndex = 0;
			this.missileMount.WeaponRemoved += new GroupListBox.ItemHandler(this.missileMount_WeaponRemoved);
			this.missileMount.WeaponAdded += new GroupListBox.ItemHandler(this.missileMount_WeaponAdded);
			// 
			// tmissilesLink
			// 
			this.tmissilesLink.Dock = DockStyle.Top;
			this.tmissilesLink.LinkArea = new LinkArea(5, 9);
			this.tmissilesLink.LinkColor = Color.MediumBlue;
			this.tmissilesLink.Location = new Point(0, 0);
			this.tmissilesLink.Name = "tmissilesLink";
			this.tmissilesLink.Padding = new Padding(2, 4, 2, 5);
			this.tmissilesLink.Size = new Size(617, 23);
			this.tmissilesLink.TabIndex = 4;
			this.tmissilesLink.TabStop = true;
			this.tmissilesLink.Text = "Open TMissiles file.";
			this.tmissilesLink.UseCompatibleTextRendering = true;
			this.tmissilesLink.LinkClicked += new LinkLabelLinkClickedEventHandler(this.tmissilesLink_LinkClicked);
			// 
			// tabPage7
			// 
			this.tabPage7.BackColor = SystemColors.Control;
			this.tabPage7.Controls.Add(this.wareView);
			this.tabPage7.Controls.Add(this.lblWareListID);
			this.tabPage7.Location = new Point(4, 22);
			this.tabPage7.Name = "tabPage7";
			this.tabPage7.Padding = new Padding(3);
			this.tabPage7.Size = new Size(617, 383);
			this.tabPage7.TabIndex = 6;
			this.tabPage7.Text = "Wares";
			// 
			// wareView
			// 
			this.wareView.Columns.AddRange(new ColumnHeader[] { this.columnHeader11 });
			this.wareView.Dock = DockStyle.Fill;
			this.wareView.Location = new Point(3, 21);
			this.wareView.Name = "wareView";
			this.wareView.Size = new Size(611, 359);
			this.wareView.TabIndex = 0;
			this.wareView.UseCompatibleStateImageBehavior = false;
			this.wareView.View = View.Details;
			this.wareView.Resize += new EventHandler(this.ListViewResize);
			// 
			// columnHeader11
			// 
			this.columnHeader11.Text = "Ware";
			this.columnHeader11.Width = 395;
			// 
			// lblWareListID
			// 
			this.lblWareListID.Dock = DockStyle.Top;
			this.lblWareListID.LinkColor = Color.MediumBlue;
			this.lblWareListID.Location = new Point(3, 3);
			this.lblWareListID.Margin = new Padding(3, 3, 3, 0);
			this.lblWareListID.Name = "lblWareListID";
			this.lblWareListID.Padding = new Padding(0, 0, 0, 5);
			this.lblWareListID.Size = new Size(611, 18);
			this.lblWareListID.TabIndex = 1;
			this.lblWareListID.TabStop = true;
			this.lblWareListID.Text = "Ware list ID:";
			this.lblWareListID.LinkClicked += new LinkLabelLinkClickedEventHandler(this.lblWareListID_LinkClicked);
			// 
			// toolStripButton1
			// 
			this.toolStripButton1.DisplayStyle = ToolStripItemDisplayStyle.Image;
			this.toolStripButton1.Image = ((Image)(resources.GetObject("toolStripButton1.Image")));
			this.toolStripButton1.ImageTransparentColor = Color.Magenta;
			this.toolStripButton1.Name = "toolStripButton1";
			this.toolStripButton1.Size = new Size(23, 22);
			this.toolStripButton1.Text = "toolStripButton1";
			this.toolStripButton1.Click += new EventHandler(this.toolStripButtonAddTurret_Click);
			// 
			// toolStripButton2
			// 
			this.toolStripButton2.DisplayStyle = ToolStripItemDisplayStyle.Image;
			this.toolStripButton2.Image = ((Image)(resources.GetObject("toolStripButton2.Image")));
			this.toolStripButton2.ImageTransparentColor = Color.Magenta;
			this.toolStripButton2.Name = "toolStripButton2";
			this.toolStripButton2.Size = new Size(23, 22);
			this.toolStripButton2.Text = "toolStripButton2";
			// 
			// toolStripButton3
			// 
			this.toolStripButton3.DisplayStyle = ToolStripItemDisplayStyle.Image;
			this.toolStripButton3.Image = ((Image)(resources.GetObject("toolStripButton3.Image")));
			this.toolStripButton3.ImageTransparentColor = Color.Magenta;
			this.toolStripButton3.Name = "toolStripButton3";
			this.toolStripButton3.Size = new Size(23, 22);
			this.toolStripButton3.Text = "toolStripButton3";
			// 
			// toolStripButton4
			// 
			this.toolStripButton4.DisplayStyle = ToolStripItemDisplayStyle.Image;
			this.toolStripButton4.Image = ((Image)(resources.GetObject("toolStripButton4.Image")));
			this.toolStripButton4.ImageTransparentColor = Color.Magenta;
			this.toolStripButton4.Name = "toolStripButton4";
			this.toolStripButton4.Size = new Size(23, 22);
			this.toolStripButton4.Text = "toolStripButton4";
			// 
			// ShipView
			// 
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.Controls.Add(this.tabControl1);
			this.Name = "ShipView";
			this.Size = new Size(625, 409);
			this.tabControl1.ResumeLayout(false);
			this.tabPage1.ResumeLayout(false);
			this.generalSplitter.Panel1.ResumeLayout(false);
			this.generalSplitter.Panel2.ResumeLayout(false);
			this.generalSplitter.Panel2.PerformLayout();
			this.generalSplitter.ResumeLayout(false);
			this.tabPage2.ResumeLayout(false);
			this.tabPage3.ResumeLayout(false);
			this.tabPage5.ResumeLayout(false);
			this.turretSplitter.Panel1.ResumeLayout(false);
			this.turretSplitter.Panel1.PerformLayout();
			this.turretSplitter.Panel2.ResumeLayout(false);
			this.turretSplitter.Panel2.PerformLayout();
			this.turretSplitter.ResumeLayout(false);
			this.turretToolbar.ResumeLayout(false);
			this.turretToolbar.PerformLayout();
			this.weaponToolbar.ResumeLayout(false);
			this.weaponToolbar.PerformLayout();
			this.tabPage4.ResumeLayout(false);
			this.tabPage6.ResumeLayout(false);
			this.tabPage7.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		#endregion

		/// <summary>
		/// Loads TShips.txt.
		/// </summary>
		TObjectList<TObject> ITFileViewInstance.LoadFile(string fileName, Stream stream)
		{
			// m_classNames is created in OnCreated, so the host must call OnCreated before
			// LoadFile or the version assignment below has no object to write to.
			TShipLoader loader = new TShipLoader();
			m_ships = loader.Load(stream);
			// The loader is only needed for the read and is disposed right after it.
			loader.Dispose();
				
			// file version
			m_classNames.fileVersion = m_ships.version;

			// return the TObjectList
			return m_ships.ConvertToTObject();
		}

		/// <summary>
		/// Saves TShips.txt.
		/// </summary>
		void ITFileViewInstance.SaveFile(string name, Stream stream)
		{
			// The host's starting comment is handed to the writer before m_ships is written to the
			// stream.
			TShipWriter writer = new TShipWriter();
			writer.initialText = m_container.fileStartingComment;
			writer.Write(stream, m_ships);
		}
		
		/// <summary>
		/// Loads a TFile.
		/// </summary>
		private TObjectList<T> LoadTFile<T>(TObjectType type) where T:TObject
		{
			try
			{
				// Any failure is shown in a message box and replaced by an empty list, so
				// OnCreated carries on and the lists built from these results are never null.
				return m_container.editor.typeFiles.GetFile<T>(type);
			}
			catch(Exception e)
			{
				MessageBox.Show(this, e.Message, (m_container.editor.plugin as IX3ComponentInfo).pluginName, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return new TObjectList<T>();
			}
		}

		/// <summary>
		/// The view has been created.
		/// </summary>
		void ITFileViewInstance.OnCreated(ITFileViewHost host)
		{
			// Must come first: every later step, LoadTFile included, reaches the editor through
			// m_container.
			m_container = host;
			m_commonValues = new CommonValues(host.editor.stringResources);
			
			// get shields
			m_shields = LoadTFile<TShield>(TObjectType.Shield);
			m_cockpits = LoadTFile<TCockpit>(TObjectType.Cockpit);
			m_lasers = LoadTFile<TLaser>(TObjectType.Laser);
			m_missiles = LoadTFile<TMissile>(TObjectType.Missile);
			
			// get wares
			m_wares = LoadTFile<TObject>(TObjectType.Ware);
			// Shields, missiles and lasers are appended so ware lists naming them resolve as well;
			// this relies on the loads above having returned lists, even empty ones.
			m_wares.AddRange(m_shields.ConvertToTObject());
			m_wares.AddRange(m_missiles.ConvertToTObject());
			m_wares.AddRange(m_lasers.ConvertToTObject());
			
			// get ware lists
			string wareListPath = @"types\WareLists";
			try
			{
				Stream s = host.editor.fileSystem.OpenFile(wareListPath);
				// A null stream means the file is absent and gives an empty list, the same as a
				// load error.
				m_wareLists = (s != null) ? WareListLoader.Load(s) : new List<WareList>();
			}
			catch(Exception e)
			{
				m_wareLists = new List<WareList>();
				MessageBox.Show(this, String.Format("Error loading file '{0}':\n\n{1}", wareListPath, e.Message), (m_container.editor.plugin as IX3ComponentInfo).pluginName, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			
			// Turret rows need the cockpits to name their viewports.
			m_turretTraits.cockpits = m_cockpits;
			
			// load strings
			LoadStrings();

			// load registry keys
			int activeTab = host.pluginKey.GetIntValue("ActiveTab", tabControl1.SelectedIndex);
			// A stored tab index outside the current tab count is ignored and the designer's tab
			// stays selected.
			if(activeTab >= 0 && activeTab < tabControl1.TabPages.Count)
				tabControl1.SelectedIndex = activeTab;
			
			// Splitter distances fall back to the designer values when no setting is stored.
			turretSplitter.SplitterDistance = host.pluginKey.GetIntValue("TurretSplitterDistance", turretSplitter.SplitterDistance);
			generalSplitter.SplitterDistance = host.pluginKey.GetIntValue("DescriptionSplitterDistance", generalSplitter.SplitterDistance);

			// filter
			Filter filter = new Filter();
			// The filter gets m_classNames, which LoadStrings created above, so that call must
			// stay before this one.
			filter.Init(host, m_classNames);
			host.RegisterFilter(filter);
		}
		
		/// <summary>
		/// The user has selected an object.
		/// </summary>
		void ITFileViewInstance.OnObjectSelected(GALRALIX.X3E.TObjects.TObject o)
		{
			// Only TShip objects are expected; the cast throws for anything else. Every page is
			// then rebuilt from the new ship.
			selectedShip = (GALRALIX.X3E.TObjects.TShip)o;

			LoadView(generalView);
			ShowDescription();
			LoadView(performanceView);
			LoadView(modelView);
			LoadTurrets();
			LoadCompatibleLasers();
			LoadCompatibleMissiles();
			LoadShipWares();
		}
		
		/// <summary>
		/// Gets the name of the object as it should appear in editor's caption.
		/// </summary>
		string ITFileViewInstance.GetObjectName(GALRALIX.X3E.TObjects.TObject o)
		{
			return ((GALRALIX.X3E.TObjects.TShip)o).shipName;
		}

		/// <summary>
		/// Shows the 3DViewer.
		/// </summary>
		private void ShowModel()
		{
			try
			{
				// Opens the ship's modelScene in a newly created viewer plugin; any exception only
				// shows its message.
				var viewer = m_container.editor.CreatePlugin("3dviewer");
				viewer.DoCommand("open scene", selectedShip.modelScene);
			}
			catch(Exception e)
			{
				MessageBox.Show(e.Message);
			}
		}

		/// <summary>
		/// Creates a new object.
		/// </summary>
		GALRALIX.X3E.TObjects.TObject ITFileViewInstance.CreateNewObject(int where)
		{
			// New ships take the version of the loaded file, which is also what CanPasteObject and
			// PasteObject require of pasted ships.
			TShip ship = new TShip(m_ships.version);
			m_ships.Insert(where, ship);
			return ship;
		}

		/// <summary>
		/// Deletes the selected object.
		/// </summary>
		void ITFileViewInstance.DeleteObject(GALRALIX.X3E.TObjects.TObject o)
		{
			m_ships.Remove((TShip)o);
		}
		
		/// <summary>
		/// Stretches the listview contents to fit the testview.
		/// </summary>
		private void ListViewResize(object sender, EventArgs a)
		{
			// Gives the last column whatever width the others leave, minus 25; e.g. columns of 182
			// and 245 in a 611-wide view: w is 182 and the last column becomes 611 - 182 - 25 =
			// 404. Shared by the three property views and the ware view.
			ListView lv = (ListView)sender;
			
			// Get width of all other columns. We exclude the last column because for that we'll need the missing width
			int w = 0, l = lv.Columns.Count - 1;
			for(int i = 0; i < l; ++i)
			{
				w += lv.Columns[i].Width;
			}
			
			lv.Columns[l].Width = lv.Width - w - 25;
		}

		/// <summary>
		/// Loads the view for the selected ship.
		/// </summary>
		private void LoadView(ListView view)
		{
			// Remembers the focused row, rebuilds the rows, then reselects the same position; with
			// no focused row, as on the first load, nothing is selected.
			int index = view.FocusedItem != null ? view.FocusedItem.Index : -1;
			
			view.Items.Clear();
			
			// Dispatch is by control identity; any other ListView is only cleared.
			if(view == generalView)
				LoadGeneralView();
			else if(view == performanceView)
				LoadPerformanceView();
			else if(view == modelView)
				LoadModelView();
			
			if(index >= 0)
			{
				view.Items[index].Focused = true;
				view.Items[index].Selected = true;
			}
		}

		/// <summary>
		/// Loads the general information view.
		/// </summary>
		private void LoadGeneralView()
		{
			// The member-name overload binds a row to that ship member, so a confirmed edit
			// changes the ship directly.
			AddProperty(generalView, new ObjectProperty("ID", ObjectPropertyType.PrivateString), selectedShip, "id");
			AddProperty(generalView, PROP_SUBTYPE, selectedShip, "subtype");
			AddProperty(generalView, PROP_CLASS, selectedShip, "shipClass");
			// Name ID and name text are passed as values, not bound; PropertyChanged reloads the
			// name when the ID changes, and the String-typed name row is read-only.
			AddProperty(generalView, PROP_NAME_ID, selectedShip.name.id);
			AddProperty(generalView, new ObjectProperty("Name", ObjectPropertyType.String), selectedShip.name.text);
			AddProperty(generalView, ObjectView.PROP_RACE, selectedShip, "race");
			AddProperty(generalView, PROP_MAX_CARGO, selectedShip, "maxCargoSize");
			AddProperty(generalView, new ObjectProperty("Cargo min (buy)", ObjectPropertyType.Int), selectedShip, "cargoMin");
			AddProperty(generalView, new ObjectProperty("Cargo max", ObjectPropertyType.Int), selectedShip, "cargoMax");
			AddProperty(generalView, new ObjectProperty("Docking slots", ObjectPropertyType.Int), selectedShip, "numDockingSlots");
			AddProperty(generalView, new ObjectProperty("Variation index", ObjectPropertyType.Int), selectedShip, "variantIndex");
			AddProperty(generalView, new ObjectProperty("Volume", ObjectPropertyType.Int), selectedShip, "volume");
			AddProperty(generalView, new ObjectProperty("Production rel. value (NPC)", ObjectPropertyType.Int), selectedShip, "relativeValue");
			AddProperty(generalView, new ObjectProperty("Price modifier (1)", ObjectPropertyType.Int), selectedShip, "priceModifier1");
			AddProperty(generalView, new ObjectProperty("Price modifier (2)", ObjectPropertyType.Int), selectedShip, "priceModifier2");

			AddProperty(generalView, PROP_SIZE, selectedShip, "size");
			AddProperty(generalView, new ObjectProperty("Production rel. value (player)", ObjectPropertyType.Int), selectedShip, "relativeValuePlayer");
			AddProperty(generalView, new ObjectProperty("Minimum notoriety", ObjectPropertyType.Int), selectedShip, "minimumNotoriety");
			AddProperty(generalView, new ObjectProperty("Video ID", ObjectPropertyType.Int), selectedShip, "videoID");
			AddProperty(generalView, new ObjectProperty("Skin index", ObjectPropertyType.Int), selectedShip, "skinIndex");
		}

		/// <summary>
		/// Loads the performance view.
		/// </summary>
		private void LoadPerformanceView()
		{
			// Rotation components are passed by value; PropertyChanged copies an edited value back
			// into selectedShip.rotation.
			AddProperty(performanceView, PROP_ROT_X, selectedShip.rotation.x);
			AddProperty(performanceView, PROP_ROT_Y, selectedShip.rotation.y);
			AddProperty(performanceView, PROP_ROT_Z, selectedShip.rotation.z);
			AddProperty(performanceView, PROP_SPEED, selectedShip, "speed");
			// Maximum speed and, further down, shield recharge time are computed text rows and
			// cannot be edited.
			AddProperty(performanceView, PROP_SPEED_MAX, GetMaxSpeed());
			AddProperty(performanceView, PROP_ACCELERATION, selectedShip, "acceleration");
			AddProperty(performanceView, new ObjectProperty("Angular acceleration", ObjectPropertyType.Int), selectedShip, "rotationAcceleration");
			AddProperty(performanceView, new ObjectProperty("Speed extensions", ObjectPropertyType.Int), selectedShip, "extensionsSpeed");
			AddProperty(performanceView, new ObjectProperty("Steering extensions", ObjectPropertyType.Int), selectedShip, "extensionsSteering");
			AddProperty(performanceView, new ObjectProperty("Power", ObjectPropertyType.Int), selectedShip, "power");
			AddProperty(performanceView, new ObjectProperty("Hull strength", ObjectPropertyType.Int), selectedShip, "hullStrength");
			AddProperty(performanceView, new ObjectProperty("Average reaction delay", ObjectPropertyType.Int), selectedShip, "averageReactionDelay");
			AddProperty(performanceView, PROP_SHIELD, selectedShip, "shieldType");
			AddProperty(performanceView, PROP_SHIELD_COUNT, selectedShip, "maxNumOfShileds");
			AddProperty(performanceView, new ObjectProperty("Shield recharge time", ObjectPropertyType.String), GetShieldRechargeTime());
			
			AddProperty(performanceView, PROP_WPN_ENERGY, selectedShip, "laserEnergy");
			AddProperty(performanceView, PROP_WPN_RECHARGE, selectedShip, "laserRechargeRate");
		}

		/// <summary>
		/// Loads the model-related view.
		/// </summary>
		private void LoadModelView()
		{
			AddProperty(modelView, new ObjectProperty("Ship scene", ObjectPropertyType.PrivateString), selectedShip, "modelScene");
			AddProperty(modelView, new ObjectProperty("Cockpit scene", ObjectPropertyType.PrivateString), selectedShip, "cockpitScene");
			AddProperty(modelView, new ObjectProperty("Engine effect (color)", ObjectPropertyType.Int), selectedShip, "engineEffect");
			AddProperty(modelView, new ObjectProperty("Engine glow effect", ObjectPropertyType.Int), selectedShip, "engineGlowEffect");
			AddProperty(modelView, new ObjectProperty("Engine sound", ObjectPropertyType.Int), selectedShip, "engineSound");
			AddProperty(modelView, new ObjectProperty("Sound volume (min)", ObjectPropertyType.Int), selectedShip, "soundVolumeMin");
			AddProperty(modelView, new ObjectProperty("Sound volume (max)", ObjectPropertyType.Int), selectedShip, "soundVolumeMax");
			AddProperty(modelView, new ObjectProperty("Explosion effect", ObjectPropertyType.Int), selectedShip, "explosionDefinition");
			AddProperty(modelView, new ObjectProperty("Body explosion effect", ObjectPropertyType.Int), selectedShip, "explosionBodyDefinition");
			AddProperty(modelView, new ObjectProperty("Particle emmiter", ObjectPropertyType.Int), selectedShip, "particleEmitter");
			AddProperty(modelView, ObjectView.PROP_PICTUREID, selectedShip, "pictureID");
			AddProperty(modelView, ObjectView.PROP_MODELFILE, selectedShip, "bodyFile");
		}
		
		/// <summary>
		/// Gets the string repesentation of shield regeneration matching current
		/// setup.
		/// </summary>
		private object GetShieldRechargeTime()
		{
			// shieldType indexes m_shields; an out-of-range type returns null, which AddProperty
			// shows as an empty value.
			TShield shield = (selectedShip.shieldType >= 0 && selectedShip.shieldType < m_shields.Count) ? m_shields[selectedShip.shieldType] : null;
			
			if(shield == null)
				return null;
			
			// Each pass recharges a batch of shields the ship's power can feed at once and adds
			// that batch's time f. No input changes between passes, so every f is equal and t is f
			// times the number of batches. Example: power 50, powerInput 30, three shields gives 1
			// shield per batch, 30 reserved and three passes; power 100 with two shields gives 3
			// capped to 2, 60 reserved and one pass. A ship with zero shields skips the loop and
			// reports 0 s.
			int maxShieldsOut, powerReserved;
			int sn = shield.capacity;
			float t = 0.0f;

			// if ship has multiple shields, we need
			// to compute the whole recharge time in steps
			for(int i = selectedShip.maxNumOfShileds; i > 0;)
			{
				// count how many shields will be fully regenerated with current
				// power (at no cost to other shields)
				maxShieldsOut = selectedShip.power / shield.powerInput;

				// Can't recharge even 1...
				if(maxShieldsOut == 0)
					maxShieldsOut = 1;
				
				// Caps a batch at the ship's total shield count rather than the shields still
				// remaining, so the last batch can take i below zero, which also ends the loop.
				maxShieldsOut = Math.Min(selectedShip.maxNumOfShileds, maxShieldsOut);
				
				// power required for above operation
				powerReserved = shield.powerInput * maxShieldsOut;

				// can't use more than we've got...
				powerReserved = Math.Min(powerReserved, selectedShip.power);

				// time required for above to recharge
				float f = (maxShieldsOut * shield.capacity) / (powerReserved * shield.efficiency);

				int surplus = selectedShip.power - powerReserved;
				sn = shield.capacity;

				if(surplus > 0)
				{
					try
					{
						// check for surplus power granting a faster recharge

						sn -= System.Convert.ToInt32(Math.Round((surplus * shield.efficiency * f)));

					}
					catch
					{
						// Almost infinite shield regen...
						// 1 second in final time
						sn = 0;
					}
				}

				t += f;
				i -= maxShieldsOut;
			}
			
			// Formatted as count x shield name = seconds, with no decimals.
			return String.Format("{0} x {1} = {2:0} s", selectedShip.maxNumOfShileds, shield.safeName, t);
		}

		/// <summary>
		/// Returns the maximum speed for the ship in m/s.
		/// </summary>
		private object GetMaxSpeed()
		{
			// Max speed is speed + (speedBase * extensionsSpeed)
			float speed = selectedShip.speed / GameProperties.X3.distanceModifier;
			// Each extension adds speed / extensionBonus; e.g. with a base of 100 m/s, an
			// extension bonus of 10 and 5 extensions, ext is 50 and the result is "150.0 m/s".
			float ext = (speed / GameProperties.X3.extensionBonus) * selectedShip.extensionsSpeed;

			return String.Format("{0:0.0} m/s", (speed + ext));
		}

		/// <summary>
		/// Edits property on the selected item.
		/// </summary>
		private void ItemActivated(object sender, EventArgs e)
		{
			// Shared by the three property views; the activated row's Tag holds the ObjectValue
			// that AddProperty stored.
			EditProperty(((ListView)sender).FocusedItem);
		}

		/// <summary>
		/// An item has been activated; show editor for it.
		/// </summary>
		private void EditProperty(ListViewItem item)
		{
			ObjectValue val = (ObjectValue)item.Tag;
				
			// Read-only property?
			if(val.type == ObjectPropertyType.String)
			{
				// String is the type of the computed rows and of the name text, so none of them
				// open the edit dialog.
				MessageBox.Show(this, "Property is read-only.", null, MessageBoxButtons.OK, MessageBoxIcon.Information);
				return;
			}
				
			// old value
			object olval = val.value;
				
			// edit
			PropertyEditDialog dlgEdit = new PropertyEditDialog();

			// edit
			if(dlgEdit.EditValue(this, this, val) != DialogResult.OK)
				return;
			
			// value unchanged?
			if(object.Equals(val.value, olval))
				return;
			
			// Reached only when the dialog was confirmed and the value differs from the one saved
			// before editing; cancelling leaves the file clean.
			PropertyChanged(val);
		}
		
		/// <summary>
		/// Returns the possible groupings for objects in file.
		/// </summary>
		List<GroupingInfo> ITFileViewInstance.GetGroupingInfo()
		{
			// These ids must match the cases in GetObjectGroup.
			return new List<GroupingInfo>() { new GroupingInfo("subtype", "Subtype"), new GroupingInfo("race", "Race", true), new GroupingInfo("class", "Class") };
		}
		
		/// <summary>
		/// Returns the group of an object.
		/// </summary>
		string ITFileViewInstance.GetObjectGroup(GALRALIX.X3E.TObjects.TObject o, string groupID)
		{
			TShip ship = (TShip)o;
			
			switch(groupID)
			{
				case "race":
					return m_commonValues.raceNames.GetRaceFromID(ship.race);
				
				case "class":
				{
					// get index of class
					int I = (m_container.fileVersion >= 50) ? ClassNames.CLASS_IDS.IndexOf(ship.shipClass) : ClassNames.CLASS_STRING_IDS.IndexOf(Conversion.atoi(ship.shipClass));
					// Uses the host's file version to choose the lookup list; a class found in
					// neither list groups under its raw text.
					return (I >= 0) ? m_classNames.names[I] : ship.shipClass;
				}
				
				case "subtype":
				{
					// Older files store the subtype as an index into SHIP_SUBTYPES, e.g. "3"
					// groups under SG_SH_M1, and out-of-range numbers keep the raw text; newer
					// files store the identifier itself.
					if(m_container.fileVersion < 50)
					{
						// get index
						int i = Conversion.atoi(ship.subtype);
						return (i >= 0 && i < SHIP_SUBTYPES.Count) ? SHIP_SUBTYPES[i] : ship.subtype;
					}
					else
						return ship.subtype;
				}
				
				default:
					// Unknown group ids give null.
					return null;
			}
		}

		/// <summary>
		/// Edits the selected turret.
		/// </summary>
		private void turretView_ItemActivate(object sender, EventArgs e)
		{
			EditTurret(selectedTurretSlot);
		}

		/// <summary>
		/// Deletes the selected turret.
		/// </summary>
		private void toolStripButtonDelTurret_Click(object sender, EventArgs e)
		{
			DeleteTurret();
		}

		/// <summary>
		/// Deletes the selected turret.
		/// </summary>
		private void turretView_KeyDown(object sender, KeyEventArgs e)
		{
			// Delete removes the selected turret after confirmation; Handled stops further
			// processing of the key.
			if(e.KeyCode == Keys.Delete)
			{
				DeleteTurret();
				e.Handled = true;
			}
		}

		/// <summary>
		/// Shows the selected turret.
		/// </summary>
		private void turretView_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Selection changes, including those made by LoadTurrets, refresh the weapon list
			// below.
			ShowTurret(selectedTurretSlot);
		}

		/// <summary>
		/// Resizes turret view.
		/// </summary>
		private void turretView_Resize(object sender, EventArgs e)
		{
			int w = 0;
			foreach(ColumnHeader ch in turretView.Columns)
			{
				w += ch.Width;
			}
			
			// Only the Model column absorbs the change: it grows by the view width minus the total
			// column width minus 20. With the designer widths summing to 598 in a 611-wide view,
			// it shrinks by 7 to 267.
			turretView.Columns[3].Width += turretView.Width - w - 20;
		}

		/// <summary>
		/// Resizes weapon view.
		/// </summary>
		private void turretWeaponView_Resize(object sender, EventArgs e)
		{
			int w = 0;
			foreach(ColumnHeader ch in turretWeaponView.Columns)
			{
				w += ch.Width;
			}
			
			// Columns 1 and 3, the two model columns, split the leftover width evenly: designer
			// widths total 577 and the other three 182, so a 611-wide view gives (611 - 182 - 20)
			// / 2 = 204 each, by integer division.
			w -= turretWeaponView.Columns[1].Width + turretWeaponView.Columns[3].Width;
			int cw = (turretWeaponView.Width - w - 20) / 2;
			turretWeaponView.Columns[1].Width = cw;
			turretWeaponView.Columns[3].Width = cw;
		}

		/// <summary>
		/// Adds new turret.
		/// </summary>
		private void toolStripButtonAddTurret_Click(object sender, EventArgs e)
		{
			NewTurret();
		}

		/// <summary>
		/// Adds new gun.
		/// </summary>
		private void toolStripButtonAddGun_Click(object sender, EventArgs e)
		{
			NewWeapon();
		}

		/// <summary>
		/// Removes the selected gun.
		/// </summary>
		private void toolStripButtonDelGun_Click(object sender, EventArgs e)
		{
			DeleteWeapon();
		}

		/// <summary>
		/// Edits the selected weapon.
		/// </summary>
		private void turretWeaponView_ItemActivate(object sender, EventArgs e)
		{
			EditWeapon(selectedTurretWeapon);
		}

		/// <summary>
		/// Deletes selected weapon.
		/// </summary>
		private void turretWeaponView_KeyDown(object sender, KeyEventArgs e)
		{
			if(e.KeyCode == Keys.Delete)
			{
				DeleteWeapon();
				e.Handled = true;
			}
		}

		/// <summary>
		/// A new laser has been added.
		/// </summary>
		private void gunMount_WeaponAdded(GroupListBox.Item item)
		{
			// AddLaser moves the item between the mount's lists and sets the matching bit in
			// laserMask; the missile handlers below do the same with missileMask.
			AddLaser(item);
		}
		
		/// <summary>
		/// A new missile has been added.
		/// </summary>
		private void missileMount_WeaponAdded(GroupListBox.Item item)
		{
			AddMissile(item);
		}
		
		/// <summary>
		/// A missile has been removed.
		/// </summary>
		private void missileMount_WeaponRemoved(GroupListBox.Item item)
		{
			RemoveMissile(item);
		}

		/// <summary>
		/// A gun has been removed.
		/// </summary>
		private void gunMount_WeaponRemoved(GroupListBox.Item item)
		{
			RemoveLaser(item);
		}
		
		/// <summary>
		/// A ware list has been clicked.
		/// </summary>
		private void lblWareListID_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			// The value is bound to selectedShip.wareListID, so a confirmed dialog has already
			// changed the ship; comparing with the old id decides whether to mark the file dirty.
			// No resolver is passed, so the id is edited as a plain number.
			PropertyEditDialog dlg = new PropertyEditDialog();
			int oldID = selectedShip.wareListID;
			ObjectValue v = new ObjectValue(PROP_WARE_ID, selectedShip, "wareListID");
			
			if(dlg.EditValue(this, null, v) == DialogResult.OK)
			{
				if(oldID != selectedShip.wareListID)
				{
					m_container.dirty = true;
					m_container.ObjectChanged();
				}
			}
		}
		
		/// <summary>
		/// Loads ship wares.
		/// </summary>
		private void LoadShipWares()
		{
			// Only the first 13 characters, "Ware list ID:", act as the link; the number after
			// them is plain text.
			lblWareListID.Text = String.Format("Ware list ID: {0}", selectedShip.wareListID);
			lblWareListID.LinkArea = new LinkArea(0, 13);
			
			// wareListID indexes m_wareLists directly; out-of-range ids, negatives included, leave
			// the ware list empty.
			WareList list = (selectedShip.wareListID >= 0 && selectedShip.wareListID <  m_wareLists.Count) ? m_wareLists[selectedShip.wareListID] : null;
			
			wareView.BeginUpdate();
			wareView.Items.Clear();
			
			if(list != null)
			{
				// Rows follow m_wares order, not the ware list's order; a ware is shown when the
				// list contains its id.
				foreach(TObject o in m_wares)
				{
					if(list.Contains(o.id))
						wareView.Items.Add(o);
				}
			}
			
			wareView.EndUpdate();
		}
		
		/// <summary>
		/// User wants to see TShipModels.
		/// </summary>
		private void turretLink_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			// The link opens the ship scene in the viewer plugin.
			ShowModel();
		}

		/// <summary>
		/// User wants to see TCockpits.txt.
		/// </summary>
		private void laserLink_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			// Opens the first matching cockpit type file in this same plugin; nothing happens when
			// no file is found.
			HfsFile target = m_container.editor.fileSystem.FindFirst("types\\TCockpits") as HfsFile;
			
			if(target != null)
			{
				m_container.editor.OpenFile(target.physicalName, ((IX3ComponentInfo)m_container.editor.plugin).pluginID);
			}
		}

		/// <summary>
		/// Adds or removes special turret property.
		/// </summary>
		private void chkSpecialTurret_CheckedChanged(object sender, EventArgs e)
		{
			// first turret must exist
			if(chkSpecialTurret.Checked && selectedShip.turrets.Count != 1)
			{
				// Special mode needs exactly one turret; otherwise the box is unchecked again,
				// which raises this handler a second time with Checked false.
				MessageBox.Show(this, "To use this, the ship must have single turret.", pluginName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				chkSpecialTurret.Checked = false;
			}
			
			// disable corresponding toolbar buttons in the turret view
			for(int i = 1; i < turretToolbar.Items.Count; ++i)
			{
				// Index 0 is the label, so only the add and remove buttons are toggled.
				turretToolbar.Items[i].Enabled = !chkSpecialTurret.Checked;
			}
			
			// setting special
			// Unable to add/delete turrets in addition to this
			if(selectedShip.turrets.Count > 0 && selectedShip.turrets[0].special != chkSpecialTurret.Checked)
			{
				// The flag lives on the first turret; only a real change marks the file dirty.
				selectedShip.turrets[0].special = chkSpecialTurret.Checked;
				m_container.dirty = true;
			}

			// update turrets
			LoadTurrets(true);
		}

		/// <summary>
		/// Tests pasting clipboard object.
		/// </summary>
		bool ITFileViewInstance.CanPasteObject(TObject o)
		{
			// Only ships with the same version as the open file can be pasted.
			return (o is TShip) && ((TShip)o).version == m_ships.version;
		}

		/// <summary>
		/// Pastes the object.
		/// </summary>
		TObject ITFileViewInstance.PasteObject(TObject o, int where)
		{
			TShip ship = o as TShip;
			
			// Repeats the CanPasteObject test so a bad paste throws instead of mixing versions in
			// one list.
			if(ship == null || ship.version != m_ships.version)
				throw new InvalidOperationException("Attempting to paste wrong object or version.");

			// paste
			m_ships.Insert(where, ship);
			
			return ship;
		}

		/// <summary>
		/// Shows the description of the ship taken from page #17 in Strings.
		/// </summary>
		private void ShowDescription()
		{
			// The description is read from string page 17 at the id after the name's id, e.g. name
			// id 1000 reads id 1001; a ship with an empty name reads id 0.
			int strId = selectedShip.name.isEmpty ? 0 : selectedShip.name.id + 1;
			GALRALIX.X2Core.StringResources.String s = m_container.editor.stringResources.GetString(17, strId);
			
			// A description that is not found clears the box.
			descEdit.Text = s.isEmpty ? null : s.text;
		}

		/// <summary>
		/// Fixes toolbars so that the images appear on visual on toolbars. This is done in C# code
		/// because it doesn't show in designer.
		/// </summary>
		private void SetupStupidToolbars()
		{
			// add stuff to toolbars so that the designer shows the buttons
			if(weaponToolbar.Items.Count == 0)
				weaponToolbar.Items.AddRange(new ToolStripItem[]{ toolStripLabelGuns, toolStripButtonAddGun, toolStripButtonDelGun });
			
			// Items are added only to empty toolbars, so buttons already placed by
			// InitializeComponent are not added twice.
			if(turretToolbar.Items.Count == 0)
				turretToolbar.Items.AddRange(new ToolStripItem[]{ toolStripLabel1, toolStripButtonAddTurret, toolStripButtonDelTurret });
			
			// make everything visible
			turretToolbar.Visible = true;
			weaponToolbar.Visible = true;
		}

		/// <summary>
		/// User has clicked on TLaser link.
		/// </summary>
		private void tlasersLink_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			// Find TLaser
			HfsFile target = m_container.editor.fileSystem.FindFirst("types\\TLaser", HfsNodeKind.file) as HfsFile;
			
			if(target != null)
			{
				m_container.editor.OpenFile(target.physicalName, ((IX3ComponentInfo)m_container.editor.plugin).pluginID);
			}
		}

		/// <summary>
		/// User has clicked on TMissiles link.
		/// </summary>
		private void tmissilesLink_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			// Find TMissiles
			HfsFile target = m_container.editor.fileSystem.FindFirst("types\\TMissiles", HfsNodeKind.file) as HfsFile;
			
			if(target != null)
			{
				m_container.editor.OpenFile(target.physicalName, ((IX3ComponentInfo)m_container.editor.plugin).pluginID);
			}
		}
		
		/// <summary>
		/// Gets the selected turret slot on turrets page.
		/// </summary>
		private TurretSlot selectedTurretSlot
		{
			get
			{
				// The first selected row's slot, or null with no selection.
				return turretView.SelectedItems.Count > 0 ? (TurretSlot)turretView.SelectedItems[0].Tag : null;
			}
		}

		/// <summary>
		/// Gets the selected turret weapon on turrets page.
		/// </summary>
		private TShip.Weapon selectedTurretWeapon
		{
			get
			{
				return turretWeaponView.SelectedItems.Count > 0 ? (TShip.Weapon)turretWeaponView.SelectedItems[0].Tag : null;
			}
		}

		/// <summary>
		/// Gets whether the current ship has special turret.
		/// </summary>
		private bool hasSpecialTurret
		{
			get
			{
				// The special flag is read from the first turret only.
				return selectedShip.turrets.Count > 0 && selectedShip.turrets[0].special;
			}
		}
		
		/// <summary>
		/// Loads turrets of the ship.
		/// </summary>
		private void LoadTurrets()
		{
			LoadTurrets(false);
		}
		
		/// <summary>
		/// Loads turrets of the ship.
		/// </summary>
		private void LoadTurrets(bool keepSelection)
		{
			// Setting the box can raise chkSpecialTurret_CheckedChanged, which calls
			// LoadTurrets(true) again; that inner call finds the box already matching and raises
			// nothing more.
			chkSpecialTurret.Checked = hasSpecialTurret;
			
			// The previous row index is kept only when keepSelection is true; otherwise the first
			// slot is selected.
			int lastSelectedIndex = turretView.SelectedItems.Count > 0 ? turretView.SelectedItems[0].Index : 0;
			
			turretView.Items.Clear();
			
			// Always exactly seven rows: slot i holds turret i, and with at most seven turrets the
			// slots after the last turret are empty. The first empty slot's index then equals the
			// turret count, so the turret NewTurret appends lands in that slot.
			for(int i = 0; i < 7; ++i)
			{
				TurretSlot slot = new TurretSlot();
				
				if(i < selectedShip.turrets.Count)
					slot.turret = selectedShip.turrets[i];
				
				slot.index = i;
				turretView.Items.Add(slot);
			}
			
			if(!keepSelection)
				lastSelectedIndex = 0;

			// Clamped to the last of the seven rows; selecting fires SelectedIndexChanged, which
			// loads that slot's weapons.
			lastSelectedIndex = Math.Min(lastSelectedIndex, turretView.Items.Count - 1);
			if (lastSelectedIndex < turretView.Items.Count)
			{
				turretView.Items[lastSelectedIndex].Selected = true;
				turretView.Items[lastSelectedIndex].Focused = true;
			}
		}
		
		/// <summary>
		/// Creates a new turret.
		/// </summary>
		private void NewTurret()
		{
			// find empty slot
			TurretSlot emptySlot = null;
			
			// The first row with no turret receives the new one; with all seven filled the user is
			// told the limit instead.
			foreach(TurretSlot slot in turretView.objects)
			{
				if(slot.turret == null)
				{
					emptySlot = slot;
					break;
				}
			}
			
			if(emptySlot == null)
			{
				MessageBox.Show(this, String.Format("Ship cannot have more than {0} turrets.", 7), pluginName, MessageBoxButtons.OK, MessageBoxIcon.Information);
				return;
			}
			
			// edit
			EditTurret(emptySlot, true);
		}
		
		/// <summary>
		/// Shows a turret edit dialog for the specified turret.
		/// </summary>
		private void EditTurret(TurretSlot slot)
		{
			EditTurret(slot, false);
		}
		
		/// <summary>
		/// Shows a turret edit dialog for the specified slot, creating a new turret in an empty slot if requested.
		/// </summary>
		private void EditTurret(TurretSlot slot, bool newTurret)
		{
			if(slot == null)
				return;
			
			var t = slot.turret;
			
			if(t == null && !newTurret)
				return;
			
			if(t == null)
			{
				// A new turret starts with cockpitIndex -1, which the turret list shows as "-1"
				// because no cockpit has that index; a turret added after the first one starts at
				// position None.
				t = new TShip.Turret();
				t.cockpitIndex = -1;
				
				if(selectedShip.turrets.Count > 0)
					t.position = TShip.TurretPosition.None;
			}
			
			TurretEdit e = new TurretEdit();
			
			if(e.ShowDialog(this, m_container.editor, selectedShip, t) != DialogResult.OK)
				return;
			
			// Slot and ship change only after OK, so cancelling a new turret leaves the slot
			// empty; the Contains test keeps an edited existing turret from being added twice.
			slot.turret = t;
			
			// add the turret if necessary
			if(!selectedShip.turrets.Contains(t))
				selectedShip.turrets.Add(t);
			
			// update the list
			turretView.Items.Update(slot);
			m_container.dirty = true;
		}
		
		/// <summary>
		/// Deletes currently selected turret.
		/// </summary>
		private void DeleteTurret()
		{
			TurretSlot slot = selectedTurretSlot;
			
			// Empty or unselected slots are ignored; a turret at the Cockpit position may be
			// removed only when it is the ship's only turret.
			if(slot == null || slot.turret == null)
				return;
			
			// Removal checks
			if(slot.turret.position == TShip.TurretPosition.Cockpit && selectedShip.turrets.Count > 1)
			{
				MessageBox.Show(this, "You cannot remove the cockpit unlsess you first remove all the turrets.", pluginName, MessageBoxButtons.OK, MessageBoxIcon.Information);
				return;
			}
			
			if(MessageBox.Show(this, String.Format("Do you really want to remove turret '{0}'?", slot.turret.position), pluginName, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
				return;
			
			selectedShip.turrets.Remove(slot.turret);
			// Rebuilding shifts later turrets up one slot and keeps the selected row number.
			LoadTurrets(true);
			m_container.dirty = true;
		}
		
		/// <summary>
		/// Displays the specified turret.
		/// </summary>
		private void ShowTurret(TurretSlot slot)
		{
			// string
			string tsTitle = "Weapons in";
			
			// Title examples: a Cockpit turret gives "Weapons in Cockpit", an empty slot or no
			// selection gives "Weapons in turret", and any other position gives "Weapons in
			// <position> turret".
			if(slot != null && slot.turret != null)
				tsTitle += " " + slot.turret.position.ToString();
			
			if(slot == null || slot.turret == null || slot.turret.position != TShip.TurretPosition.Cockpit)
				tsTitle += " turret";

			toolStripLabelGuns.Text = tsTitle;

			// load list
			if(slot != null && slot.turret != null)
			{
				// An empty slot or no selection clears the weapon list.
				turretWeaponView.Load(slot.turret.weapons);
			}
			else
				turretWeaponView.Items.Clear();
		}

		/// <summary>
		/// Adds a new weapon to the selected turret.
		/// </summary>
		private void NewWeapon()
		{
			// Requires a selected slot that holds a turret.
			TurretSlot slot = selectedTurretSlot;
			
			// no turret?
			if(slot == null || slot.turret == null)
				return;
			
			TShip.Weapon wpn = new TShip.Weapon();
			wpn.sceneNode2 = -1; // default value
			
			if(EditWeapon(wpn) == DialogResult.OK)
			{
				// EditWeapon has already added the row to the view and marked the file dirty; the
				// weapon joins the turret's data only after OK.
				selectedTurretSlot.turret.weapons.Add(wpn);
			}
		}
		
		/// <summary>
		/// Deletes currently selected weapon.
		/// </summary>
		private void DeleteWeapon()
		{
			TShip.Weapon wpn = selectedTurretWeapon;
			// Needs both a selected weapon row and a turret in the selected slot.
			TShip.Turret trt = (selectedTurretSlot != null && selectedTurretSlot.turret != null) ? selectedTurretSlot.turret : null;
			
			if(wpn == null || trt == null)
				return;
			
			if(MessageBox.Show(this, "Do you really want to remove the selected weapon?", pluginName, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
				return;
			
			// Removed from the view and from the turret's list so the two stay matched.
			turretWeaponView.Items.Remove(wpn);
			selectedTurretSlot.turret.weapons.Remove(wpn);
			m_container.dirty = true;
		}
		
		/// <summary>
		/// Shows dialog to edit the specified weapon.
		/// </summary>
		private DialogResult EditWeapon(TShip.Weapon weapon)
		{
			// A null weapon counts as cancelled.
			if(weapon == null)
				return DialogResult.Cancel;
			
			WeaponEdit dialog = new WeaponEdit();
			DialogResult dr = dialog.ShowDialog(this, weapon);
			
			if(dr != DialogResult.OK)
				return dr;

			// Update returns false for a weapon that has no row yet, which is how a new weapon
			// gets its row.
			if(!turretWeaponView.Items.Update(weapon))
				turretWeaponView.Items.Add(weapon);
			
			m_container.dirty = true;
			return dr;
		}

		/// <summary>
		/// Loads list of lasers that can be mounted on the ship.
		/// </summary>
		private void LoadCompatibleLasers()
		{
			// The loader is told whether the file is version 50 or later, and IsLaserMounted is
			// passed as the test of each item against the ship's laser mask.
			WeaponMountLoader loader = new WeaponMountLoader(m_container.fileVersion >= 50);
			loader.LoadCompatibleWeapons(gunMount, m_lasers.ConvertToTObject(), new WeaponMountLoader.IsWeaponMountedDelegate(IsLaserMounted));
		}
		
		/// <summary>
		/// Tests if the specified item is mounted.
		/// </summary>
		private bool IsLaserMounted(GroupListBox.Item item)
		{
			// get offset to test
			int l;
			
			// Bit position: from version 50 the item text's position in LASER_SUBTYPE_ORDER,
			// otherwise the laser's index in its file. Example: position 3 tests laserMask & 8.
			// Text not found gives -1 and counts as not mounted.
			if(m_container.fileVersion >= 50)
				l = WeaponBitMask.LASER_SUBTYPE_ORDER.IndexOf(item.text);
			else
				l = ((TObject)item.tag).index;
			
			return (l >= 0) && ((selectedShip.laserMask & (1 << l)) > 0);
		}
		
		/// <summary>
		/// Loads list of missiles that can be fired by the ship.
		/// </summary>
		private void LoadCompatibleMissiles()
		{
			WeaponMountLoader loader = new WeaponMountLoader(m_container.fileVersion >= 50);
			loader.LoadCompatibleWeapons(missileMount, m_missiles.ConvertToTObject(), new WeaponMountLoader.IsWeaponMountedDelegate(IsMissileMounted));
		}
		
		/// <summary>
		/// Tests if the specified item is mounted.
		/// </summary>
		private bool IsMissileMounted(GroupListBox.Item item)
		{
			// get offset to test
			int l;
			
			// Same scheme as IsLaserMounted, using MISSILE_SUBTYPE_ORDER and missileMask.
			if(m_container.fileVersion >= 50)
				l = WeaponBitMask.MISSILE_SUBTYPE_ORDER.IndexOf(item.text);
			else
				l = ((TObject)item.tag).index;
			
			return (l >= 0) && ((selectedShip.missileMask & (1 << l)) > 0);
		}

		/// <summary>
		/// Removes the gun from compatible guns.
		/// </summary>
		private void RemoveLaser(GroupListBox.Item item)
		{
			// The item moves back to the available list even when no bit position is found; only a
			// found position clears its bit and marks the file dirty, e.g. position 2 clears bit
			// value 4.
			if(item == null)
				return;

			// remove from compatible
			gunMount.compatibleWeapons.Items.Remove(item);
			gunMount.availableWeapons.Items.Add(item);

			// remove from laserMask
			int l;
			
			if(m_container.fileVersion < 50)
				l = ((TObject)item.tag).index;
			else
				l = WeaponBitMask.LASER_SUBTYPE_ORDER.IndexOf(item.text);
			
			if(l >= 0)
			{
				selectedShip.laserMask &= ~((uint)(1 << l));
				m_container.dirty = true;
			}
		}

		/// <summary>
		/// Adds a missile as the one that is shot by the ship.
		/// </summary>
		private void AddMissile(GroupListBox.Item item)
		{
			// Mirror of AddLaser for missileMask, e.g. position 5 sets bit value 32.
			if(item == null)
				return;

			// remove from compatible
			missileMount.availableWeapons.Items.Remove(item);
			missileMount.compatibleWeapons.Items.Add(item);

			// add to missile mask
			int l;
			
			if(m_container.fileVersion < 50)
				l = ((TObject)item.tag).index;
			else
				l = WeaponBitMask.MISSILE_SUBTYPE_ORDER.IndexOf(item.text);
			
			if(l >= 0)
			{
				selectedShip.missileMask |= (uint)(1 << l);
				m_container.dirty = true;
			}
		}

		/// <summary>
		/// Removes the list item as a missile that is shot by the ship.
		/// </summary>
		private void RemoveMissile(GroupListBox.Item item)
		{
			if(item == null)
				return;

			// remove from compatible
			missileMount.compatibleWeapons.Items.Remove(item);
			missileMount.availableWeapons.Items.Add(item);

			// remove from missileMask
			int l;
			
			if(m_container.fileVersion < 50)
				l = ((TObject)item.tag).index;
			else
				l = WeaponBitMask.MISSILE_SUBTYPE_ORDER.IndexOf(item.text);
			
			if(l >= 0)
			{
				selectedShip.missileMask &= ~((uint)(1 << l));
				m_container.dirty = true;
			}
		}

		/// <summary>
		/// Adds a gun to compatible guns.
		/// </summary>
		private void AddLaser(GroupListBox.Item item)
		{
			// The item is moved before the mask changes; below version 50 the bit is the laser's
			// index in its file, e.g. index 0 sets bit value 1.
			if(item == null)
				return;

			// remove from compatible
			gunMount.availableWeapons.Items.Remove(item);
			gunMount.compatibleWeapons.Items.Add(item);

			// add to laser mask
			int l;
			
			if(m_container.fileVersion < 50)
				l = ((TObject)item.tag).index;
			else
				l = WeaponBitMask.LASER_SUBTYPE_ORDER.IndexOf(item.text);
			
			if(l >= 0)
			{
				selectedShip.laserMask |= (uint)(1 << l);
				m_container.dirty = true;
			}
		}

		/// <summary>
		/// Loads strings used in this view.
		/// </summary>
		private void LoadStrings()
		{
			// Load class names
			m_classNames = new ClassNames();
			// Class names come from the editor's string resources; LoadFile sets their file
			// version later.
			m_classNames.Init(m_container.editor.stringResources);
			
			// load shield names
			m_shieldNames = new List<string>();
			// One name per shield, in m_shields order, for the Shield row's list.
			foreach(TShield sh in m_shields)
				m_shieldNames.Add(sh.safeName);
		}

		/// <summary>
		/// Gets possible values of property.
		/// </summary>
		IList<string> IPropertyResolver.GetPossibleValues(ObjectProperty prop)
		{
			// Subtype offers SHIP_SUBTYPES for every version; properties without a list return
			// null.
			if(prop == PROP_SUBTYPE)
				return SHIP_SUBTYPES;
			
			if(prop == PROP_CLASS)
				return m_classNames.names;
			
			if(prop == PROP_MAX_CARGO || prop == PROP_SIZE)
				return m_commonValues.SIZE_NAMES;
			
			if(prop == ObjectView.PROP_RACE)
				return m_commonValues.raceNames.names;
			
			if(prop == PROP_SHIELD)
				return m_shieldNames;
			
			return null;
		}
		
		/// <summary>
		/// Converts TFile property value to a friendlier value.
		/// </summary>
		object IPropertyResolver.ConvertValueToFriendly(ObjectProperty prop, string value)
		{
			// Rotation is shown multiplied by 60, e.g. 0.5 becomes "30.0"; ConvertFriendlyToValue
			// divides by 60 again.
			if(prop ==  PROP_ROT_X || prop ==  PROP_ROT_Y || prop ==  PROP_ROT_Z)
			{
				float f = Convert.ToSingle(value) * 60;
				return String.Format("{0:0.0}", f);
			}
			
			if(prop == PROP_SPEED || prop == PROP_ACCELERATION)
			{
				// The raw integer is divided by distanceModifier and shown with one decimal.
				float f = Convert.ToInt32(value) / GameProperties.X3.distanceModifier;
				return String.Format("{0:0.0}", f);
			}
			
			if(prop == PROP_WPN_RECHARGE)
			{
				// Depends on the current laserEnergy: a rate of 0.25 with 1200 energy shows
				// "300.0".
				float p = Convert.ToSingle(value) * selectedShip.laserEnergy;
				return String.Format("{0:0.0}", p);
			}
			
			return value;
		}
		
		/// <summary>
		/// Converts value obtained from the editor to a value in proper format that can be written to TFile.
		/// </summary>
		object IPropertyResolver.ConvertFriendlyToValue(ObjectProperty prop, string value)
		{
			if(prop ==  PROP_ROT_X || prop ==  PROP_ROT_Y || prop ==  PROP_ROT_Z)
			{
				// get value in degs/s
				float f = Convert.ToSingle(value);
				
				// e.g. "30" returns 0.5 as a float.
				return f / 60;
			}
			
			if(prop == PROP_SPEED || prop == PROP_ACCELERATION)
			{
				float val = Convert.ToSingle(value);
				return val * GameProperties.X3.distanceModifier;
			}
			
			if(prop == PROP_WPN_RECHARGE)
			{
				// Divides by the current laserEnergy and keeps up to six decimals, e.g. 300 with
				// 1200 energy gives "0.25".
				return String.Format("{0:0.######}", Convert.ToSingle(value) / selectedShip.laserEnergy);
			}
			
			return value;
		}
		
		/// <summary>
		/// Converts TFile property value to index of item in string list.
		/// </summary>
		bool IPropertyResolver.ConvertValueToListIndex(ObjectProperty prop, object value, ref int index)
		{
			// Returning false makes GetFriendlyPropertyValue look the raw value up in the list or
			// read it as an index. Subtype is handled here only from version 50, where it is text;
			// older numeric subtypes take that fallback, e.g. "3" maps to SG_SH_M1.
			bool ret = true;
			
			if(prop == ObjectView.PROP_RACE)
			{
				index = m_commonValues.raceNames.IndexOf(value);
			}
			else if(prop == PROP_SUBTYPE && m_container.fileVersion >= 50)
			{
				index = SHIP_SUBTYPES.IndexOf(Convert.ToString(value));
			}
			else if(prop == PROP_CLASS)
			{
				index = m_classNames.GetIndexFromRawValue(value);
			}
			else
				ret = false;
			
			return ret;
		}
		
		/// <summary>
		/// Converts index of the value in string list to a value in TFile.
		/// </summary>
		object IPropertyResolver.ConvertListIndexToValue(ObjectProperty prop, int index)
		{
			if(prop == ObjectView.PROP_RACE)
			{
				// A race is stored as the id of the chosen race string.
				return m_commonValues.raceNames.strings[index].id;
			}
			else if(prop == PROP_SUBTYPE && m_container.fileVersion >= 50)
			{
				return SHIP_SUBTYPES[index];
			}
			else if(prop == PROP_CLASS)
			{
				return m_classNames.GetRawValueFromIndex(index);
			}
			
			// Null for any property this resolver keeps no list for.
			return null;
		}
		
		/// <summary>
		/// Checks value of a property for validity.
		/// </summary>
		void IPropertyResolver.CheckValue(ObjectProperty prop, object value)
		{
			ObjectView.CheckValue(m_container, selectedShip, prop, value);
		}

		/// <summary>
		/// Adds entry to listview.
		/// </summary>
		private void AddProperty(ListView view, ObjectProperty property, object value)
		{
			// Unbound row holding a copy of the value; edits reach the ship only through
			// PropertyChanged.
			AddProperty(view, new ObjectValue(property, value));
		}
		
		/// <summary>
		/// Adds entry to listview.
		/// </summary>
		private void AddProperty(ListView view, ObjectProperty property, object obj, string memberName)
		{
			// Row bound by name to a member of obj.
			AddProperty(view, new ObjectValue(property, obj, memberName));
		}
		
		/// <summary>
		/// Adds entry to listview.
		/// </summary>
		private void AddProperty(ListView view, ObjectValue val)
		{
			ListViewItem lvi = new ListViewItem(val.name);
			// The ObjectValue in Tag is what EditProperty edits later.
			lvi.Tag = val;
			
			object realVal = GetFriendlyPropertyValue(val);
			
			// A null display value falls back to the raw one; Convert.ToString turns a null raw
			// value into an empty cell.
			if(realVal == null)
				realVal = val.value;
			
			lvi.SubItems.Add(Convert.ToString(realVal));
			view.Items.Add(lvi);
		}
		
		private object GetFriendlyPropertyValue(ObjectValue val)
		{
			// convert to friendly value if applicable
			IPropertyResolver resolver = this;
			object realVal = null;
			
			// Untranslated properties are shown raw.
			if(val.isTranslated)
			{
				if(val.translatedType == ObjectPropertyType.StringList)
				{
					IList<string> values = resolver.GetPossibleValues(val);
					int index = -1;
					
					// Lookup order for list properties: the resolver's own mapping, then the raw
					// text's position in the list, then the raw value read as an index. An index
					// outside the list leaves the raw value, e.g. a stored 99 with a shorter list
					// shows 99.
					if(!resolver.ConvertValueToListIndex(val, val.value, ref index))
					{
						// try to get index
						if(values != null)
							index = values.IndexOf(Convert.ToString(val.value));
						
						// not in values, try straight way
						if(index == -1)
						{
							try
							{
								index = Convert.ToInt32(val.value);
							}
							catch
							{
							}
						}
					}
					
					if(index >= 0 && values != null && index < values.Count)
						realVal = values[index];
				}
				else
				{
					// Other translated values pass through ConvertValueToFriendly, are converted
					// to the translated type and get their unit appended, e.g. a value of 1200
					// with unit kW shows "1200 kW".
					realVal = resolver.ConvertValueToFriendly(val, val.value.ToString());

					// convert
					if(val.translatedType == ObjectPropertyType.Int)
					{
						realVal = Convert.ToInt32(realVal);
					}
					else if(val.translatedType == ObjectPropertyType.Single)
					{
						realVal = Convert.ToSingle(realVal);
					}
					
					if(!String.IsNullOrEmpty(val.unitName))
						realVal = String.Format("{0} {1}", realVal, val.unitName);
				}
			}
			
			return realVal ?? val.value;
		}

		/// <summary>
		/// Called whenever property control value has changed to update other aspects.
		/// </summary>
		private void PropertyChanged(ObjectValue val)
		{
			// Bound rows have already changed the ship; only the unbound copies below need writing
			// back.
			m_container.dirty = true;
			
			// Reloads the full name string from page 17 for the new id, so the stored name follows
			// the ID.
			if((ObjectProperty)val == PROP_NAME_ID)
			{
				// update name text
				selectedShip.name = m_container.editor.stringResources.GetString(17, (int)val.value);
			}
			else if((ObjectProperty)val == PROP_ROT_X)
			{
				// update rotation vector
				selectedShip.rotation.x = Convert.ToSingle(val.value);
			}
			else if((ObjectProperty)val == PROP_ROT_Y)
			{
				// update rotation vector
				selectedShip.rotation.y = Convert.ToSingle(val.value);
			}
			else if((ObjectProperty)val == PROP_ROT_Z)
			{
				// update rotation vector
				selectedShip.rotation.z = Convert.ToSingle(val.value);
			}
			
			// The host is notified after every change that reaches this method.
			m_container.ObjectChanged();
		}
	}
}
