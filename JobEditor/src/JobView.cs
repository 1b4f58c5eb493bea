/*
 * Hosts a tabbed editor for one Job record, reading its values into checkboxes, list views and
 * link labels and writing user edits straight back into the same Job. The constructor loads lookup
 * data: ships, wares (with energy, missile and shield entries merged in), ware lists and job
 * wings. ShowJob rebuilds the version-dependent checkbox panels only when the job version changes,
 * then repaints every tab while m_loadingJob is set, so the CheckedChanged handlers do not echo
 * the loaded values back. Each handler maps a checkbox position to a bit with AlterFlags and marks
 * the editor dirty. Numeric and text edits go through EditProperty, which opens PropertyEditDialog
 * with this control as its IPropertyResolver.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.IO;

using GALRALIX;
using GALRALIX.X3E;
using GALRALIX.X2Core.StringResources;
using GALRALIX.UI;
using GALRALIX.X3E.ObjectProperties;
using GALRALIX.X3E.TObjects;
using GALRALIX.X3E.UI;
using String = System.String;

namespace GALRALIX.X3E.JobEditor
{
	partial class JobView : UserControl, IPropertyResolver
	{
		/// <summary>
		/// Handler signature for JobChanged; it passes the job whose ID, name ID or identifier was
		/// just edited.
		/// </summary>
		public delegate void JobChangedHandler( object sender, Job job );
		/// <summary>
		/// Holds the JobChanged subscribers behind the custom add and remove accessors.
		/// propertyItemActivate invokes it directly after a null check.
		/// </summary>
		private JobChangedHandler h = null;
		public event JobChangedHandler JobChanged {
			add { h += value; }
			remove { h -= value; }
		}

		
		#region Interface

		/// <summary>
		/// Every lookup source falls back to an empty collection, so the view still builds when a
		/// type file or data file is absent. The combo box is filled with ship IDs once, here, not
		/// per job.
		/// </summary>
		public JobView( IX3Editor editor )
		{
			InitializeComponent();

			m_editor = editor;
			// SafeGetFile can yield null, so each result is null-checked before use.
			m_ships = editor.typeFiles.SafeGetFile<TShip>( TObjectType.Ship );
			if( m_ships == null )
				m_ships = new TObjectList<TShip>();
			m_wares = editor.typeFiles.SafeGetFile<TObject>( TObjectType.Ware );
			if( m_wares == null )
				m_wares = new TObjectList<TObject>();

			// Energy, missile and shield objects are appended to the ware list so that one Find in
			// ShowWares resolves ids from any of these files. The cast relies on TObjectList being
			// a List.
			TObjectList<TObject> objectsLists = editor.typeFiles.SafeGetFile<TObject>( TObjectType.Energy );
			if( objectsLists != null )
				((List<TObject>)m_wares).AddRange( objectsLists );
			objectsLists = editor.typeFiles.SafeGetFile<TObject>( TObjectType.Missile );
			if( objectsLists != null )
				((List<TObject>)m_wares).AddRange( objectsLists );
			objectsLists = editor.typeFiles.SafeGetFile<TObject>( TObjectType.Shield );
			if( objectsLists != null )
				((List<TObject>)m_wares).AddRange( objectsLists );

			// A missing WareLists file is not an error: the catch swaps in an empty list, and
			// ShowWares then shows nothing for any index.
			try
			{ using( Stream s = m_editor.fileSystem.OpenFile( @"types\WareLists" ) ) {
				m_wareLists = WareListLoader.Load( s );
			} }
			catch( GALRALIX.X2Core.HFS.HfsFileNotFoundException ) {
				m_wareLists = new List<WareList>();
			}

			// Same fallback as for ware lists. With an empty list, ShowWingmen finds no wing and
			// leaves the view empty.
			try {
				using( Stream s = m_editor.fileSystem.OpenFile( @"types\JobWings" ) ) {
					m_jobWings = JobWingsLoader.Load( s );
				}
			}
			catch( GALRALIX.X2Core.HFS.HfsFileNotFoundException ) {
				m_jobWings = new List<JobWing>();
			}
			
			foreach( string name in GetShipIDs() )
				cmbShipClass.Items.Add( name );

			// The saved tab index is range-checked before it is applied, because a stale setting
			// could exceed the tab count. Dispose writes the value back.
			int activeTab = m_editor.settings.currentUserRoot.GetIntValue( "ActiveTab" );
			if( activeTab >= 0 && activeTab < tabControl1.TabCount )
				tabControl1.SelectedIndex = activeTab;
		}

		/// <summary>
		/// Called from ShowJob only when the job version differs from the previous one, because the
		/// labels, count and enabled state of these checkboxes depend on m_job.version.
		/// </summary>
		private void CreateDynamicControls()
		{
			CreateShipTypeDynamicControls();
			CreateWeaponsDynamicControls();
			CreatePlacementDynamicControls();
		}

		private List<string> GetShipIDs()
		{
			List<string> names = new List<string>( m_ships.Count );
			foreach( TShip ship in m_ships )
				names.Add( ship.id );
			return names;
		}

		/// <summary>
		/// Each panel is cleared and refilled, so repeated calls do not stack duplicate checkboxes.
		/// A checkbox's position in its panel is the bit index that CheckCheckboxes and AlterFlags
		/// use for the matching Job field.
		/// </summary>
		private void CreateShipTypeDynamicControls()
		{
			flowLayoutNameFlags.Controls.Clear();
			flowLayoutNameFlags.Controls.AddRange( CreateCheckboxesFromStrings(
				new string[] { "Race", "Corporation", "Ship type", "Variant" },
				new EventHandler( NameFlags_CheckedChanged )
			) );

			// The ship-class labels come from string resources. The ID list is not sorted, so the
			// boxes appear in the order given, and box i maps to bit i of shipClass.
			Range idRange = new Range( 19304, 19308 );
			idRange.AddRange( new int[] { 19312, 19314, 19316, 19313, 19302, 19301 } );
			XStringRange shipClassIDs = new XStringRange( m_editor.stringResources, 1263, idRange );
			flowLayoutShipClasses.Controls.Clear();
			flowLayoutShipClasses.Controls.AddRange( CreateCheckboxesFromStrings(
				CreateStringsFromXStringRange( shipClassIDs ),
				new EventHandler( ShipClass_CheckedChanged )
			) );

			// order is important
			JobRace jobRaces = new JobRace( m_editor.stringResources );
			flowLayoutManufacturer.Controls.Clear();
			flowLayoutManufacturer.Controls.AddRange( CreateCheckboxesFromStrings(
				CreateStringsFromXStringRange( jobRaces ),
				new EventHandler( Manufacturer_CheckedChanged )
			) );

			// order is important
			XStringRange jobVariants = new XStringRange( m_editor.stringResources, 17, 10000, 10016 );
			// The first and last resource strings are replaced with fixed labels. Positions, and
			// so bit indices, stay the same.
			List<string> variantStrings = CreateStringsFromXStringRange( jobVariants );
			variantStrings[ 0 ] = "[Basic]";
			variantStrings[ variantStrings.Count - 1 ] = "[Advanced]";
			flowLayoutVariant.Controls.Clear();
			flowLayoutVariant.Controls.AddRange( CreateCheckboxesFromStrings( variantStrings,
				new EventHandler( Variant_CheckedChanged )
			) );

			// order is important
			flowLayoutOwnerRace.Controls.Clear();
			flowLayoutOwnerRace.Controls.AddRange( CreateCheckboxesFromStrings(
				CreateStringsFromXStringRange( jobRaces ),
				new EventHandler( OwnerRace_CheckedChanged )
			) );

			// Boxes 9 and 10 of both race panels are usable only for job version 14 or later. For
			// older jobs they still show their bits but cannot be toggled.
			flowLayoutManufacturer.Controls[ 9 ].Enabled = (m_job.version >= 14);
			flowLayoutManufacturer.Controls[ 10 ].Enabled = (m_job.version >= 14);

			flowLayoutOwnerRace.Controls[ 9 ].Enabled = (m_job.version >= 14);
			flowLayoutOwnerRace.Controls[ 10 ].Enabled = (m_job.version >= 14);
		}

		/// <summary>
		/// Resolves each id to its display name in the given type file. An id that is not found, or
		/// whose name is invalid, is shown as the raw id. If GetFile throws, the result is an empty
		/// list, so callers must not assume it has one entry per id. Example: ids {A, B} with only
		/// A found give {nameOfA, "B"}.
		/// </summary>
		private List<string> GetTObjectNames( IEnumerable<string> ids, TObjectType type )
		{
			TObjectList<TObject> objs;
			try {
				objs = m_editor.typeFiles.GetFile<TObject>( type );
			}
			catch {
				return new List<string>();
			}

			List<string> names = new List<string>( 20 );
			foreach( string id in ids )
			{
				string name = null;
				TObject found = objs.Find( id );
				if( found != null && found.name.isValid )
					name = found.name.text;
				if( name == null )
					name = id;
				names.Add( name );
			}
			return names;
		}

		/// <summary>
		/// Weapon position in each array is the bit index in allowedWeapons or forbiddenWeapons.
		/// The placeholder entries keep later weapons on their proper bits. The two arrays differ
		/// by job version.
		/// </summary>
		private void CreateWeaponsDynamicControls()
		{
			string[] allowedWeapons;
			if( m_job.version >= 14 )
				allowedWeapons = new string[] {
					"SS_LASER_PSG", "SS_LASER_MASS", "SS_LASER_IOND", "<unkown 1>", "<unkown 2>",
					"SS_LASER_FLAK_ALPHA", "SS_LASER_PBE", "SS_LASER_MINING", "SS_LASER_TUG", "SS_LASER_REPAIR"
				};
			else
				allowedWeapons = new string[] {
					"SS_LASER_MASS_ALPHA",  "SS_LASER_WIDE_ALPHA", "SS_LASER_FLASH", "not used", "not used", "SS_LASER_FLAK_ALPHA",
					"SS_LASER_IH_ALPHA", "SS_LASER_MINING", "SS_LASER_TUG", "SS_LASER_REPAIR"
				};

			// The ship-type entry is appended after the ten energy entries, so it takes the next
			// bit, index 10, when both lookups succeed.
			List<string> allowedNames = GetTObjectNames( allowedWeapons, TObjectType.Energy );
			string[] extraNames = new string[] { "SS_SH_FIGHTDRONE" };
			allowedNames.AddRange( GetTObjectNames( extraNames, TObjectType.Ship ) );
			flowLayoutAllowedWeapons.Controls.Clear();
			flowLayoutAllowedWeapons.Controls.AddRange( CreateCheckboxesFromStrings(
				allowedNames,
				new EventHandler( AllowedWeapons_CheckedChanged )
			) );
			
			// The Count guards are needed because GetTObjectNames can return an empty list. Slots
			// 3 and 4 are enabled only for version 14 or later.
			if( flowLayoutAllowedWeapons.Controls.Count > 3 )
				flowLayoutAllowedWeapons.Controls[ 3 ].Enabled = (m_job.version >= 14);
			if( flowLayoutAllowedWeapons.Controls.Count > 4)
				flowLayoutAllowedWeapons.Controls[ 4 ].Enabled = (m_job.version >= 14);
					
			string[] forbiddenWeapons;
			if( m_job.version >= 14 ) {
				forbiddenWeapons = new string[] {
					"SS_LASER_IRE",  "SS_LASER_HEPT", "SS_LASER_KH_ALPHA", "SS_LASER_PAC", "SS_LASER_PPC"
				};
			}
			else {
				forbiddenWeapons = new string[] {
					"SS_LASER_LS_ALPHA", "SS_LASER_PL_ALPHA", "SS_LASER_KH_ALPHA", "SS_LASER_PR_ALPHA", "SS_LASER_CAPITAL_ALPHA"
				};
			}
			// The allowedNames variable is reused here to hold the forbidden-weapon names.
			allowedNames = GetTObjectNames( forbiddenWeapons, TObjectType.Energy );
			flowLayoutForbiddenWeapons.Controls.Clear();
			flowLayoutForbiddenWeapons.Controls.AddRange( CreateCheckboxesFromStrings(
				allowedNames,
				new EventHandler( ForbiddenWeapons_CheckedChanged )
			) );
		}

		/// <summary>
		/// Five creation-flag boxes. Their positions 0 to 4 are the bits of shipCreateFlags.
		/// </summary>
		private void CreatePlacementDynamicControls()
		{
			flowLayoutSectorCreationFlags.Controls.Clear();
			flowLayoutSectorCreationFlags.Controls.AddRange( CreateCheckboxesFromStrings(
				new string[] {
					"Create in shipyard", "Create in gate", "Create inside sector", "Create outside sector", "Create Null"
				},
				new EventHandler( CreationFlags_CheckedChanged )
			) );
		}

		/// <summary>
		/// A null job is stored and nothing is repainted. m_lastJobVersion starts at 0, so the
		/// first job with any other version builds the dynamic controls before they are first
		/// shown.
		/// </summary>
		public void ShowJob( Job job )
		{
			m_job = job;
			if( job == null )
				return;

			if( m_lastJobVersion != m_job.version )
				CreateDynamicControls();
			m_lastJobVersion = m_job.version;

			ShowJob();
		}
		#endregion
		#region Data

		private IX3Editor m_editor;


		private static readonly ObjectProperty PROP_ID = new ObjectProperty( "ID", ObjectPropertyType.Number );
		private static readonly ObjectProperty PROP_NAME_ID = new ObjectProperty( "Name ID", ObjectPropertyType.Number );
		private static readonly ObjectProperty PROP_IDENTIFIER = new ObjectProperty( "Identifier", ObjectPropertyType.Text );

		private TObjectList<TShip> m_ships;
		private TObjectList<TObject> m_wares;
		private List<WareList> m_wareLists;
		private List<JobWing> m_jobWings;

		/// <summary>
		/// Version of the job whose dynamic controls are currently built. It is compared in ShowJob
		/// to skip needless rebuilds.
		/// </summary>
		private int m_lastJobVersion = 0;
		private Job m_job = null;
		#endregion

		/// <summary>
		/// Used by ShowWingmen to resolve wing member IDs to names. It must be assigned before a
		/// job whose wing is found gets shown.
		/// </summary>
		public JobList jobs;
		
		#region Job properties

		/// <summary>
		/// True while the ShowX methods push job values into controls. The CheckedChanged handlers
		/// return early while it is set, so loading neither changes the job nor marks the editor
		/// dirty.
		/// </summary>
		private bool m_loadingJob = false;

		/// <summary>
		/// Sets the loading guard, fills all six tabs in turn, then clears the guard. EditProperty
		/// and propertyItemActivate also call it to repaint after an edit.
		/// </summary>
		private void ShowJob()
		{
			m_loadingJob = true;

			ShowGeneral();
			ShowShipType();
			ShowPlacement();
			ShowWeapons();
			ShowWares();
			ShowWingmen();

			m_loadingJob = false;
		}

		/// <summary>
		/// A string that is not valid is shown as its numeric id, so each resource entry still
		/// yields exactly one label and bit positions do not shift.
		/// </summary>
		private List<string> CreateStringsFromXStringRange( IEnumerable<GALRALIX.X2Core.StringResources.String> range )
		{
			List<string> strings = new List<string>();
			foreach( GALRALIX.X2Core.StringResources.String str in range )
				strings.Add( str.isValid ? str.text : str.id.ToString() );
			return strings;
		}

		/// <summary>
		/// Tag stores the running position (0, 1, 2 …) as an int. AlterFlags turns that into the
		/// bit to toggle, and every box in a panel shares one handler.
		/// </summary>
		private CheckBox[] CreateCheckboxesFromStrings( IEnumerable<string> strings, EventHandler checkedHandler )
		{
			List<CheckBox> container = new List<CheckBox>();
			int i = 0;
			foreach( string s in strings )
			{
				CheckBox chk = new CheckBox();
				container.Add( chk );
				chk.AutoSize = true;
				chk.Text = s;
				chk.Tag = i++;
				chk.CheckedChanged += checkedHandler;
			}
			return container.ToArray();
		}
		
		/// <summary>
		/// LinkArea(0, 8) makes only the "Text ID:" prefix clickable. The rest of the label shows
		/// the id and, when valid, its text.
		/// </summary>
		private void ShowShipType()
		{
			nameOverrideLink.Text = String.Format( "Text ID: {0}", m_job.overridenShipName.id );
			if( m_job.overridenShipName.isValid )
				nameOverrideLink.Text += " - " + m_job.overridenShipName.text;
			nameOverrideLink.LinkArea = new LinkArea( 0, 8 );

			cmbShipClass.Text = m_job.shipSubtype;
			// Called directly because assigning Text while loading must still refresh the enabled
			// state of the ship-class boxes. The handler skips the dirty flag because m_loadingJob
			// is set.
			cmbShipClassChanged( cmbShipClass, EventArgs.Empty );

			CheckCheckboxes( flowLayoutNameFlags, (uint)m_job.nameFlags );
			CheckCheckboxes( flowLayoutShipClasses, (uint)m_job.shipClass );
			chkSpecialTLFlag.Checked = m_job.specialTLFlag;
			chkSpecialTLFlag.Enabled = ( m_job.version >= 14 );
			CheckCheckboxes( flowLayoutManufacturer, (uint)m_job.manufacturer );
			CheckCheckboxes( flowLayoutVariant, (uint)m_job.shipVariant );
			CheckCheckboxes( flowLayoutOwnerRace, (uint)m_job.ownerRace );

			// Exactly one radio button matches the stored classification. The others are set to
			// false explicitly.
			chkCivilian.Checked = m_job.shipClassification == Job.ShipClassification.civilian;
			chkMilitary.Checked = m_job.shipClassification == Job.ShipClassification.military;
			chkTrader.Checked = m_job.shipClassification == Job.ShipClassification.trader;
			chkFighter.Checked = m_job.shipClassification == Job.ShipClassification.fighter;
			chkClassNone.Checked = m_job.shipClassification == Job.ShipClassification.none;
		}

		private void ShowPlacement()
		{
			CheckCheckboxes( flowLayoutSectorFlags, (uint)m_job.sectorFlags );
			chkInvertSectorFlags.Checked = m_job.sectorFlagsInverted;
			chkLimitToXUniverseRaces.Checked = m_job.limitToXUniverseRaces;

			// The 12-character link area covers "Coordinates:". The clickable prefix in
			// chanceDockedLink below is 19 characters, which covers "Chance ship docked:".
			sectorCoordsLink.Text = String.Format( "Coordinates: {0}, {1}", m_job.sectorCoords.X, m_job.sectorCoords.Y );
			sectorCoordsLink.LinkArea = new LinkArea( 0, 12 );
			CheckCheckboxes( flowLayoutSectorCreationFlags, (uint)m_job.shipCreateFlags );

			chkInvincible.Checked = m_job.isInvincible;
			chkRebuildInNewSector.Checked = m_job.rebuildInNewSector;
			chkDestroyOOS.Checked = m_job.destroyOOS;
			chkIsHiddenPirate.Checked = m_job.isHiddenPirate;
			chkFlyAverageSpeed.Checked = m_job.flyAtAverageSpped;

			chanceDockedLink.Text = String.Format( "Chance ship docked: {0}%", m_job.chanceShipDocked );
			chanceDockedLink.LinkArea = new LinkArea( 0, 19 );
		}

		/// <summary>
		/// The rows are rebuilt on each call. Each row passes the job and a member name to
		/// ObjectValue, so the edit dialog can read and write that member.
		/// </summary>
		private void ShowWeapons()
		{
			CheckCheckboxes( flowLayoutAllowedWeapons, (uint)m_job.allowedWeapons );
			CheckCheckboxes( flowLayoutForbiddenWeapons, (uint)m_job.forbiddenWeapons );
			chkSelectWeapons.Checked = m_job.selectWeapons;

			weaponsView.Items.Clear();
			AddProperty( weaponsView, new ObjectProperty( "Shield", ObjectPropertyType.Number ), m_job, "shieldValue" );
			AddProperty( weaponsView, new ObjectProperty( "Laser", ObjectPropertyType.Number ), m_job, "laserValue" );
			AddProperty( weaponsView, new ObjectProperty( "Aggression", ObjectPropertyType.Number ), m_job, "aggresionLevel" );
			AddProperty( weaponsView, new ObjectProperty( "Morale", ObjectPropertyType.Number ), m_job, "moraleLevel" );
			AddProperty( weaponsView, new ObjectProperty( "Fligh skill", ObjectPropertyType.Number ), m_job, "flightSkillLevel" );
			AddProperty( weaponsView, new ObjectProperty( "Freight extensions", ObjectPropertyType.Number ), m_job, "extensionsFreight" );
			AddProperty( weaponsView, new ObjectProperty( "Engine tunning", ObjectPropertyType.Number ), m_job, "extensionsSpeed" );
			AddProperty( weaponsView, new ObjectProperty( "Rudder tunning", ObjectPropertyType.Number ), m_job, "extensionsSteering" );
			AddProperty( weaponsView, new ObjectProperty( "Rotation acceleration limit", ObjectPropertyType.Number ), m_job, "rotationAccelLimit" );
		}

		/// <summary>
		/// Bit i of flags sets box i. At most 32 boxes are walked, and any box beyond that keeps
		/// its state. Example: flags 5 (binary 101) checks boxes 0 and 2 and unchecks box 1. Every
		/// control in the container must be a CheckBox, or the cast throws.
		/// </summary>
		private void CheckCheckboxes( Control container, uint flags )
		{
			int totalBits = 32;
			int bitsToWalk = Math.Min( totalBits, container.Controls.Count );
			uint bit = 1;
			for( int i = 0; i < bitsToWalk; i++ )
			{
				((CheckBox)container.Controls[ i ]).Checked = ( flags & bit ) != 0;
				bit <<= 1;
			}
		}
		
		/// <summary>
		/// Like the other flag handlers below, it rewrites one bit of its Job field from the
		/// sender's Tag and Checked state, then marks the editor dirty.
		/// </summary>
		private void NameFlags_CheckedChanged( object sender, EventArgs e )
		{
			if( m_loadingJob )
				return;
			m_job.nameFlags = (Job.NameFlags)AlterFlags( (int)m_job.nameFlags, (CheckBox)sender );
			m_editor.dirty = true;
		}

		private void ShipClass_CheckedChanged( object sender, EventArgs e )
		{
			if( m_loadingJob )
				return;
			m_job.shipClass = (Job.ShipClass)AlterFlags( (int)m_job.shipClass, (CheckBox)sender );
			m_editor.dirty = true;
		}

		private void Manufacturer_CheckedChanged( object sender, EventArgs e )
		{
			if( m_loadingJob )
				return;
			m_job.manufacturer = (Job.Race)AlterFlags( (int)m_job.manufacturer, (CheckBox)sender );
			m_editor.dirty = true;
		}

		private void OwnerRace_CheckedChanged( object sender, EventArgs e )
		{
			if( m_loadingJob )
				return;
			m_job.ownerRace = (Job.Race)AlterFlags( (int)m_job.ownerRace, (CheckBox)sender );
			m_editor.dirty = true;
		}

		private void Variant_CheckedChanged( object sender, EventArgs e )
		{
			if( m_loadingJob )
				return;
			m_job.shipVariant = (Job.ShipVariant)AlterFlags( (int)m_job.shipVariant, (CheckBox)sender );
			m_editor.dirty = true;
		}

		/// <summary>
		/// The boolean handlers copy Checked straight into the matching Job field.
		/// </summary>
		private void chkSpecialTLFlag_CheckedChanged( object sender, EventArgs e )
		{
			if( m_loadingJob )
				return;
			m_job.specialTLFlag = chkSpecialTLFlag.Checked;
			m_editor.dirty = true;
		}

		private void SectorFlags_CheckedChanged( object sender, EventArgs e )
		{
			if( m_loadingJob )
				return;
			m_job.sectorFlags = (Job.SectorFlags)AlterFlags( (int)m_job.sectorFlags, (CheckBox)sender );
			m_editor.dirty = true;
		}

		private void chkInvertSectorFlags_CheckedChanged( object sender, EventArgs e )
		{
			if( m_loadingJob )
				return;
			m_job.sectorFlagsInverted = ((CheckBox)sender).Checked;
			m_editor.dirty = true;
		}

		private void chkLimitToXUniverseRaces_CheckedChanged( object sender, EventArgs e )
		{
			if( m_loadingJob )
				return;
			m_job.limitToXUniverseRaces = ((CheckBox)sender).Checked;
			m_editor.dirty = true;
		}

		private void CreationFlags_CheckedChanged( object sender, EventArgs e )
		{
			if( m_loadingJob )
				return;
			m_job.shipCreateFlags = (Job.CreateFlags)AlterFlags( (int)m_job.shipCreateFlags, (CheckBox)sender );
			m_editor.dirty = true;
		}

		private void chkInvincible_CheckedChanged( object sender, EventArgs e )
		{
			if( m_loadingJob )
				return;
			m_job.isInvincible = ((CheckBox)sender).Checked;
			m_editor.dirty = true;
		}
		
		private void chkIsHiddenPirate_CheckedChanged( object sender, EventArgs e )
		{
			if( m_loadingJob )
				return;
			m_job.isHiddenPirate = ((CheckBox)sender).Checked;
			m_editor.dirty = true;
		}

		private void chkRebuildInNewSector_CheckedChanged( object sender, EventArgs e )
		{
			if( m_loadingJob )
				return;
			m_job.rebuildInNewSector = ((CheckBox)sender).Checked;
			m_editor.dirty = true;
		}

		private void chkFlyAverageSpeed_CheckedChanged( object sender, EventArgs e )
		{
			if( m_loadingJob )
				return;
			m_job.flyAtAverageSpped = ((CheckBox)sender).Checked;
			m_editor.dirty = true;
		}

		private void chkDestroyOOS_CheckedChanged( object sender, EventArgs e )
		{
			if( m_loadingJob )
				return;
			m_job.destroyOOS = ((CheckBox)sender).Checked;
			m_editor.dirty = true;
		}

		private void AllowedWeapons_CheckedChanged( object sender, EventArgs e )
		{
			if( m_loadingJob )
				return;
			m_job.allowedWeapons = (Job.AllowedWeapons)AlterFlags( (int)m_job.allowedWeapons, (CheckBox)sender );
			m_editor.dirty = true;
		}

		private void ForbiddenWeapons_CheckedChanged( object sender, EventArgs e )
		{
			if( m_loadingJob )
				return;
			m_job.forbiddenWeapons = (Job.ForbiddenWeapons)AlterFlags( (int)m_job.forbiddenWeapons, (CheckBox)sender );
			m_editor.dirty = true;
		}

		private void chkSelectWeapons_CheckedChanged( object sender, EventArgs e )
		{
			if( m_loadingJob )
				return;
			m_job.selectWeapons = ((CheckBox)sender).Checked;
			m_editor.dirty = true;
		}

		#region Properties
		
		/// <summary>
		/// Column 0 shows the property name and column 1 the value as text. Tag keeps the
		/// ObjectValue so propertyItemActivate can edit it when the row is activated.
		/// </summary>
		private void AddProperty( ListView view, ObjectValue val )
		{
			ListViewItem item = new ListViewItem( val.name );
			item.SubItems.Add( Convert.ToString( val.value ) );
			item.Tag = val;
			view.Items.Add( item );
		}

		/// <summary>
		/// Wraps a fixed value; edits change only the ObjectValue. propertyItemActivate copies the
		/// name ID back into the job by hand.
		/// </summary>
		private void AddProperty( ListView view, ObjectProperty prop, object value )
		{
			AddProperty( view, new ObjectValue( prop, value ) );
		}

		/// <summary>
		/// Wraps a job member by name, so an accepted dialog edit writes into m_job.
		/// </summary>
		private void AddProperty( ListView view, ObjectProperty prop, object obj, string property )
		{
			AddProperty( view, new ObjectValue( prop, obj, property ) );
		}

		/// <summary>
		/// Name uses type View, so EditProperty refuses to edit it. The name is changed through the
		/// Name ID row instead, and an empty name shows as a null value.
		/// </summary>
		private void ShowGeneral()
		{
			generalView.Items.Clear();
			AddProperty( generalView, PROP_ID, m_job, "id" );
			AddProperty( generalView, PROP_IDENTIFIER, m_job, "identifier" );
			AddProperty( generalView, PROP_NAME_ID, m_job.name.id );
			AddProperty( generalView, new ObjectProperty( "Name", ObjectPropertyType.View ), m_job.name.isEmpty ? null : m_job.name.text );
			AddProperty( generalView, new ObjectProperty( "Script: function", ObjectPropertyType.Text ), m_job, "scriptFunction" );
			AddProperty( generalView, new ObjectProperty( "Script: config", ObjectPropertyType.Text ), m_job, "scriptConfig" );
			AddProperty( generalView, new ObjectProperty( "Max. number of jobs", ObjectPropertyType.Number ), m_job, "maxJobs" );
			AddProperty( generalView, new ObjectProperty( "Max. number of jobs in sector", ObjectPropertyType.Number ), m_job, "maxJobsInSector" );
			AddProperty( generalView, new ObjectProperty( "Idle rate", ObjectPropertyType.Number ), m_job, "idleRate" );
			AddProperty( generalView, new ObjectProperty( "Respawn time", ObjectPropertyType.Number ), m_job, "respawnTime" );
			AddProperty( generalView, new ObjectProperty( "Color: hue", ObjectPropertyType.Number ), m_job, "colorHue" );
			AddProperty( generalView, new ObjectProperty( "Color: saturation", ObjectPropertyType.Number ), m_job, "colorSaturation" );
			AddProperty( generalView, new ObjectProperty( "NPC ID", ObjectPropertyType.Number ), m_job, "npcID" );

			// The four extra rows appear only for job version 16 or later.
			if( m_job.version >= 16 )
			{
				AddProperty( generalView, new ObjectProperty( "AP Unk 1", ObjectPropertyType.Number ), m_job, "apUnkVal1" );
				AddProperty( generalView, new ObjectProperty( "AP Unk 2", ObjectPropertyType.Number ), m_job, "apUnkVal2" );
				AddProperty( generalView, new ObjectProperty( "AP Unk 3", ObjectPropertyType.Number ), m_job, "apUnkVal3" );
				AddProperty( generalView, new ObjectProperty( "AP Unk 4", ObjectPropertyType.Number ), m_job, "apUnkVal4" );
			}
		}

		#endregion

		/// <summary>
		/// Reads the bit index from Tag, which may be an int from CreateCheckboxesFromStrings or a
		/// string such as "3" set in the designer. It then sets or clears that one bit. Example:
		/// flags 5 with Tag 1 checked gives 7, and flags 5 with Tag 0 unchecked gives 4. A Tag that
		/// cannot be converted raises an ApplicationException naming the checkbox.
		/// </summary>
		private int AlterFlags( int flags, CheckBox chk )
		{
			int index;
			try {
				index = Convert.ToInt32( chk.Tag );
			}
			catch {
				throw new ApplicationException( String.Format( "{0}.Tag does not contain index.", chk.Name ) );
			}

			int flag = 1 << index;
			if( chk.Checked )
				flags |= flag;
			else
				flags &= ~flag;

			return flags;
		}

		/// <summary>
		/// Stretches the last column to fill the client width, less the column before it and 10
		/// pixels. Example: width 654 with a first column of 226 gives a last column of 418. A view
		/// with one column gets width minus 10.
		/// </summary>
		private void propertyView_Resize( object sender, EventArgs e )
		{
			ListView view = (ListView)sender;
			if( view.Columns.Count > 1 ) {
				int last = view.Columns.Count - 1;
				view.Columns[ last ].Width = view.ClientSize.Width - view.Columns[ last - 1 ].Width - 10;
			}
			else
				view.Columns[ 0 ].Width = view.ClientSize.Width - 10;
		}
		
		/// <summary>
		/// MultiSelect is off in both bound views, so item 0 is the activated row. The casts to
		/// ObjectProperty compare by reference against the static PROP_ fields.
		/// </summary>
		private void propertyItemActivate( object sender, EventArgs e )
		{
			ObjectValue val = (ObjectValue)((ListView)sender).SelectedItems[ 0 ].Tag;
			if( !EditProperty( val ) )
				return;

			m_editor.dirty = true;
			// A new name ID is resolved to its string, and the tabs are repainted a second time,
			// because the ShowJob inside EditProperty ran before m_job.name changed.
			if( (ObjectProperty)val == PROP_NAME_ID ) {
				m_job.name = m_editor.stringResources.GetString( 1000, (int)val.value );
				ShowJob();
			}

			// send event to invalidate name on the JobList
			if( ((ObjectProperty)val == PROP_NAME_ID || (ObjectProperty)val == PROP_ID || (ObjectProperty)val == PROP_IDENTIFIER) && h != null )
				h( this, m_job );
		}

		/// <summary>
		/// Both the radio button that was cleared and the one that was set raise CheckedChanged.
		/// The Checked test drops the first, so the job is written once, from the newly selected
		/// button.
		/// </summary>
		private void Classification_CheckedChanged( object sender, EventArgs e )
		{
			if( m_loadingJob )
				return;
			if( !((RadioButton)sender).Checked )
				return;

			if( sender == chkCivilian )
				m_job.shipClassification = Job.ShipClassification.civilian;
			else if( sender == chkMilitary )
				m_job.shipClassification = Job.ShipClassification.military;
			else if( sender == chkClassNone )
				m_job.shipClassification = Job.ShipClassification.none;
			else if( sender == chkTrader )
				m_job.shipClassification = Job.ShipClassification.trader;
			else if( sender == chkFighter )
				m_job.shipClassification = Job.ShipClassification.fighter;

			m_editor.dirty = true;
		}

		#region IPropertyResolver Members
		#region Edit dialog

		/// <summary>
		/// Returns true only if the dialog was confirmed and the value actually changed. In that
		/// case it marks the editor dirty and repaints every tab. View-typed properties get a
		/// warning and false.
		/// </summary>
		private bool EditProperty( ObjectValue val )
		{
			object previousValue = val.value;
			if( val.type == ObjectPropertyType.View ) {
				MessageBox.Show( this, "Property is read-only.", m_editor.plugin.pluginName, MessageBoxButtons.OK, MessageBoxIcon.Warning );
				return false;
			}

			PropertyEditDialog dialog = new PropertyEditDialog();
			if( dialog.EditValue( this, this, val ) == DialogResult.Cancel )
				return false;
			if( object.Equals( previousValue, val.value ) )
				return false;
			m_editor.dirty = true;
			ShowJob();
			return true;
		}

		/// <summary>
		/// The dialog calls this resolver to validate input. Errors are reported by throwing an
		/// ApplicationException with a message. The coordinate and chance properties are matched by
		/// reference to the instance fields below. Any other text property is rejected if it
		/// contains ';'.
		/// </summary>
		void IPropertyResolver.CheckValue( ObjectProperty prop, object value ) {

			string error = null;
			
			if( prop == m_propCoords ) {
				Point coords;
				if( !ParseCoords( value, out coords ) )
					error = "Invalid coordinates format. Expected 'x, y' where x, y are integers.";
			}
			else if( prop == m_propChanceDocked ) {
				if( (int)value > 100 )
					error = "Value must be <= 100.";
			}
			else if( prop.type == ObjectPropertyType.Text && value.ToString().IndexOf( ';' ) >= 0 )
				error = "Invalid character(s) encountered (';').";

			if( error != null )
				throw new ApplicationException( error );

		}

		#endregion

		/// <summary>
		/// Accepts exactly two comma-separated parts, each passing Conversion.IsInteger. Example:
		/// "1,2,3" splits into three parts and fails. On failure coords stays Point.Empty.
		/// </summary>
		private bool ParseCoords( object value, out Point coords )
		{
			coords = Point.Empty;
			string[] splitted = value.ToString().Split( ',' );
			if( splitted.Length != 2 )
				return false;
			if( !Conversion.IsInteger( splitted[ 0 ] ) || !Conversion.IsInteger( splitted[ 1 ] ) )
				return false;
			coords.X = Conversion.atoi( splitted[ 0 ] );
			coords.Y = Conversion.atoi( splitted[ 1 ] );
			return true;
		}

		#region property links

		/// <summary>
		/// These instances are compared by reference in CheckValue, so the link handlers must pass
		/// these very objects for the checks to apply.
		/// </summary>
		private ObjectProperty m_propCoords = new ObjectProperty( "Coords", ObjectPropertyType.Text );
		private ObjectProperty m_propChanceDocked = new ObjectProperty( "Chance ship docked", ObjectPropertyType.Number );


		/// <summary>
		/// An index outside 0 to Count - 1 leaves the list empty while the label still shows the
		/// stored index. Each ware id resolves through m_wares, or is shown as the id itself.
		/// </summary>
		private void ShowWares()
		{
			WareList wareList = null;
			if( m_job.wareListIndex >= 0 && m_job.wareListIndex < m_wareLists.Count )
				wareList = m_wareLists[ m_job.wareListIndex ];

			wareListIndexLink.Text = String.Format( "Ware list index: {0}", m_job.wareListIndex );

			wareView.Items.Clear();
			if( wareList == null )
				return;
			
			foreach( string id in wareList ) {
				TObject ware = m_wares.Find( id );
				string name = ware != null ? (string)ware.name : id;
				wareView.Items.Add( name );
			}
		}

		/// <summary>
		/// The wing is found by its id field, not by list position. Each member shows its job id,
		/// plus the job name, or its identifier when the name is invalid, if the job exists in
		/// jobs.
		/// </summary>
		private void ShowWingmen()
		{
			jobWingIndexLink.Text = String.Format( "Job wing index: {0}", m_job.wingID );
			JobWing wing = m_jobWings.Find( w => w.id == m_job.wingID );

			wingmenView.Items.Clear();
			if( wing == null )
				return;

			foreach( int id in wing )
			{
				Job job = jobs.Find( j => j.id == id );
				string name = id.ToString();
				if( job != null )
					name += " - " + (job.name.isValid ? (string)job.name : job.identifier);
				wingmenView.Items.Add( name );
			}
		}

		/// <summary>
		/// A non-empty subtype disables every ship-class box. Boxes 6 and 7 also need version 14 or
		/// later. The text is always copied into shipSubtype, but the editor is marked dirty only
		/// outside loading.
		/// </summary>
		private void cmbShipClassChanged( object sender, EventArgs e )
		{
			bool disabled = !string.IsNullOrEmpty( cmbShipClass.Text );
			foreach( Control ctrl in flowLayoutShipClasses.Controls )
				ctrl.Enabled = !disabled;

			flowLayoutShipClasses.Controls[ 6 ].Enabled = !disabled && (m_job.version >= 14);
			flowLayoutShipClasses.Controls[ 7 ].Enabled = !disabled && (m_job.version >= 14);

			m_job.shipSubtype = cmbShipClass.Text;
			if( !m_loadingJob )
				m_editor.dirty = true;
		}

		/// <summary>
		/// EditProperty edits only the ObjectValue here. The new id is then resolved to a string,
		/// and the ship type tab is repainted to show it.
		/// </summary>
		private void nameOverrideLink_LinkClicked( object sender, LinkLabelLinkClickedEventArgs e )
		{
			ObjectValue val = new ObjectValue( new ObjectProperty( "Text ID", ObjectPropertyType.Number ), m_job.overridenShipName.id );
			if( EditProperty( val ) ) {
				m_job.overridenShipName = m_editor.stringResources.GetString( 17, (int)val.value );
				ShowShipType();
			}
		}

		private void wareListIndexLink_LinkClicked( object sender, LinkLabelLinkClickedEventArgs e )
		{
			ObjectValue val = new ObjectValue( new ObjectProperty( "Ware list", ObjectPropertyType.Number ), m_job, "wareListIndex" );
			if( EditProperty( val ) )
				ShowWares();
		}

		private void jobWingIndexLink_LinkClicked( object sender, LinkLabelLinkClickedEventArgs e )
		{
			ObjectValue val = new ObjectValue( new ObjectProperty( "Wing ID", ObjectPropertyType.Number ), m_job, "wingID" );
			if( EditProperty( val ) )
				ShowWares();
		}

		/// <summary>
		/// Coordinates are edited as "x, y" text. After a confirmed edit they are parsed straight
		/// into the job's field, and the placement tab is repainted, because the ShowJob inside
		/// EditProperty ran before the write.
		/// </summary>
		private void sectorCoordsLink_LinkClicked( object sender, LinkLabelLinkClickedEventArgs e )
		{
			string coords = String.Format( "{0}, {1}", m_job.sectorCoords.X, m_job.sectorCoords.Y );
			ObjectValue val = new ObjectValue( m_propCoords, coords );
			if( EditProperty( val ) ) {
				ParseCoords( val.value, out m_job.sectorCoords );
				ShowPlacement();
			}
		}

		/// <summary>
		/// The value is bound to the job member, so EditProperty's own ShowJob call already
		/// refreshes the label.
		/// </summary>
		private void chanceDockedLink_LinkClicked( object sender, LinkLabelLinkClickedEventArgs e )
		{
			ObjectValue val = new ObjectValue( m_propChanceDocked, m_job, "chanceShipDocked" );
			EditProperty( val );
		}
		#endregion

		#endregion

		#endregion

		/// <summary>
		/// Saves the current tab so the next JobView opens on it, as the constructor reads
		/// "ActiveTab" back.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing && ( components != null ) ) {
				components.Dispose();
			}
			if( disposing ) {
				m_editor.settings.currentUserRoot.SetValue( "ActiveTab", tabControl1.SelectedIndex );
			}
			base.Dispose( disposing );
		}

		#region Visual/Interface Components

		private System.ComponentModel.IContainer components = null;
		
		/// <summary>
		/// Builds the static layout. The six sector-flag checkboxes carry string Tags "0" to "5",
		/// which AlterFlags converts to bit indices, and both property views send ItemActivate to
		/// propertyItemActivate.
		/// </summary>
		private void InitializeComponent()
		{
			this.tabControl1 = new System.Windows.Forms.TabControl();
			this.tabPage1 = new System.Windows.Forms.TabPage();
			this.generalView = new ObjectListView(  );
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
			this.tabPage2 = new System.Windows.Forms.TabPage();
			this.testFlowLayoutPanel2 = new MyFlowLayoutPanel();
			this.groupBox1 = new GALRALIX.X3E.UI.AutoSizeGroupBox();
			this.groupBox3 = new System.Windows.Forms.GroupBox();
			this.nameOverrideLink = new System.Windows.Forms.LinkLabel();
			this.groupBox2 = new GALRALIX.X3E.UI.AutoSizeGroupBox();
			this.flowLayoutNameFlags = new MyFlowLayoutPanel();
			this.groupBox4 = new GALRALIX.X3E.UI.AutoSizeGroupBox();
			this.myFlowLayoutPanel2 = new MyFlowLayoutPanel();
			this.chkSpecialTLFlag = new System.Windows.Forms.CheckBox();
			this.horizontalLine2 = new HorizontalLine();
			this.flowLayoutShipClasses = new MyFlowLayoutPanel();
			this.myFlowLayoutPanel1 = new MyFlowLayoutPanel();
			this.cmbShipClass = new System.Windows.Forms.ComboBox();
			this.groupBox5 = new GALRALIX.X3E.UI.AutoSizeGroupBox();
			this.flowLayoutManufacturer = new MyFlowLayoutPanel();
			this.groupBox8 = new GALRALIX.X3E.UI.AutoSizeGroupBox();
			this.flowLayoutOwnerRace = new MyFlowLayoutPanel();
			this.groupBox6 = new GALRALIX.X3E.UI.AutoSizeGroupBox();
			this.flowLayoutVariant = new MyFlowLayoutPanel();
			this.groupBox7 = new GALRALIX.X3E.UI.AutoSizeGroupBox();
			this.flowLayoutPanel4 = new MyFlowLayoutPanel();
			this.chkMilitary = new System.Windows.Forms.RadioButton();
			this.chkCivilian = new System.Windows.Forms.RadioButton();
			this.chkFighter = new System.Windows.Forms.RadioButton();
			this.chkTrader = new System.Windows.Forms.RadioButton();
			this.chkClassNone = new System.Windows.Forms.RadioButton();
			this.tabPage3 = new System.Windows.Forms.TabPage();
			this.testFlowLayoutPanel3 = new MyFlowLayoutPanel();
			this.groupBox10 = new System.Windows.Forms.GroupBox();
			this.chkLimitToXUniverseRaces = new System.Windows.Forms.CheckBox();
			this.chkInvertSectorFlags = new System.Windows.Forms.CheckBox();
			this.test = new HorizontalLine();
			this.flowLayoutSectorFlags = new System.Windows.Forms.FlowLayoutPanel();
			this.checkBox1 = new System.Windows.Forms.CheckBox();
			this.checkBox2 = new System.Windows.Forms.CheckBox();
			this.checkBox3 = new System.Windows.Forms.CheckBox();
			this.checkBox4 = new System.Windows.Forms.CheckBox();
			this.checkBox5 = new System.Windows.Forms.CheckBox();
			this.checkBox6 = new System.Windows.Forms.CheckBox();
			this.groupBox11 = new System.Windows.Forms.GroupBox();
			this.sectorCoordsLink = new System.Windows.Forms.LinkLabel();
			this.groupBox12 = new GALRALIX.X3E.UI.AutoSizeGroupBox();
			this.flowLayoutSectorCreationFlags = new MyFlowLayoutPanel();
			this.autoSizeGroupBox1 = new GALRALIX.X3E.UI.AutoSizeGroupBox();
			this.chanceDockedLink = new System.Windows.Forms.LinkLabel();
			this.groupBox13 = new GALRALIX.X3E.UI.AutoSizeGroupBox();
			this.flowLayoutVarious = new MyFlowLayoutPanel();
			this.chkInvincible = new System.Windows.Forms.CheckBox();
			this.chkIsHiddenPirate = new System.Windows.Forms.CheckBox();
			this.chkRebuildInNewSector = new System.Windows.Forms.CheckBox();
			this.chkFlyAverageSpeed = new System.Windows.Forms.CheckBox();
			this.chkDestroyOOS = new System.Windows.Forms.CheckBox();
			this.tabPage4 = new System.Windows.Forms.TabPage();
			this.testFlowLayoutPanel4 = new MyFlowLayoutPanel();
			this.groupBox14 = new GALRALIX.X3E.UI.AutoSizeGroupBox();
			this.flowLayoutAllowedWeapons = new MyFlowLayoutPanel();
			this.groupBox15 = new GALRALIX.X3E.UI.AutoSizeGroupBox();
			this.flowLayoutForbiddenWeapons = new MyFlowLayoutPanel();
			this.chkSelectWeapons = new System.Windows.Forms.CheckBox();
			this.weaponsView = new ObjectListView(  );
			this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
			this.tabPage5 = new System.Windows.Forms.TabPage();
			this.wareView = new SortableListView(  );
			this.columnHeader5 = new System.Windows.Forms.ColumnHeader();
			this.wareListIndexLink = new System.Windows.Forms.LinkLabel();
			this.tabPage6 = new System.Windows.Forms.TabPage();
			this.wingmenView = new SortableListView(  );
			this.columnHeader6 = new System.Windows.Forms.ColumnHeader();
			this.jobWingIndexLink = new System.Windows.Forms.LinkLabel();
			this.button2 = new System.Windows.Forms.Button();
			this.tabControl1.SuspendLayout();
			this.tabPage1.SuspendLayout();
			this.tabPage2.SuspendLayout();
			this.testFlowLayoutPanel2.SuspendLayout();
			this.groupBox1.SuspendLayout();
			this.groupBox3.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.groupBox4.SuspendLayout();
			this.myFlowLayoutPanel2.SuspendLayout();
			this.myFlowLayoutPanel1.SuspendLayout();
			this.groupBox5.SuspendLayout();
			this.groupBox8.SuspendLayout();
			this.groupBox6.SuspendLayout();
			this.groupBox7.SuspendLayout();
			this.flowLayoutPanel4.SuspendLayout();
			this.tabPage3.SuspendLayout();
			this.testFlowLayoutPanel3.SuspendLayout();
			this.groupBox10.SuspendLayout();
			this.flowLayoutSectorFlags.SuspendLayout();
			this.groupBox11.SuspendLayout();
			this.groupBox12.SuspendLayout();
			this.autoSizeGroupBox1.SuspendLayout();
			this.groupBox13.SuspendLayout();
			this.flowLayoutVarious.SuspendLayout();
			this.tabPage4.SuspendLayout();
			this.testFlowLayoutPanel4.SuspendLayout();
			this.groupBox14.SuspendLayout();
			this.groupBox15.SuspendLayout();
			this.tabPage5.SuspendLayout();
			this.tabPage6.SuspendLayout();
			this.SuspendLayout();
			// 
			// tabControl1
			// 
			this.tabControl1.Controls.Add( this.tabPage1 );
			this.tabControl1.Controls.Add( this.tabPage2 );
			this.tabControl1.Controls.Add( this.tabPage3 );
			this.tabControl1.Controls.Add( this.tabPage4 );
			this.tabControl1.Controls.Add( this.tabPage5 );
			this.tabControl1.Controls.Add( this.tabPage6 );
			this.tabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tabControl1.Location = new System.Drawing.Point( 0, 0 );
			this.tabControl1.Name = "tabControl1";
			this.tabControl1.SelectedIndex = 0;
			this.tabControl1.Size = new System.Drawing.Size( 662, 554 );
			this.tabControl1.TabIndex = 0;
			// 
			// tabPage1
			// 
			this.tabPage1.BackColor = System.Drawing.SystemColors.Control;
			this.tabPage1.Controls.Add( this.generalView );
			this.tabPage1.Location = new System.Drawing.Point( 4, 22 );
			this.tabPage1.Name = "tabPage1";
			this.tabPage1.Size = new System.Drawing.Size( 654, 528 );
			this.tabPage1.TabIndex = 0;
			this.tabPage1.Text = "General";
			// 
			// generalView
			// 
			this.generalView.Columns.AddRange( new System.Windows.Forms.ColumnHeader[] {
			this.columnHeader1,
			this.columnHeader2} );
			this.generalView.Dock = System.Windows.Forms.DockStyle.Fill;
			this.generalView.FullRowSelect = true;
			this.generalView.Location = new System.Drawing.Point( 0, 0 );
			this.generalView.MultiSelect = false;
			this.generalView.Name = "generalView";
			this.generalView.Size = new System.Drawing.Size( 654, 528 );
			this.generalView.TabIndex = 0;
			this.generalView.UseCompatibleStateImageBehavior = false;
			this.generalView.View = System.Windows.Forms.View.Details;
			this.generalView.ItemActivate += new System.EventHandler( this.propertyItemActivate );
			this.generalView.Resize += new System.EventHandler( this.propertyView_Resize );
			// 
			// columnHeader1
			// 
			this.columnHeader1.Text = "Name";
			this.columnHeader1.Width = 226;
			// 
			// columnHeader2
			// 
			this.columnHeader2.Text = "Value";
			this.columnHeader2.Width = 181;
			// 
			// tabPage2
			// 
			this.tabPage2.BackColor = System.Drawing.SystemColors.Control;
			this.tabPage2.Controls.Add( this.testFlowLayoutPanel2 );
			this.tabPage2.Location = new System.Drawing.Point( 4, 22 );
			this.tabPage2.Name = "tabPage2";
			this.tabPage2.Size = new System.Drawing.Size( 654, 528 );
			this.tabPage2.TabIndex = 1;
			this.tabPage2.Text = "Ship type";
			// 
			// testFlowLayoutPanel2
			// 
			this.testFlowLayoutPanel2.Controls.Add( this.groupBox1 );
			this.testFlowLayoutPanel2.Controls.Add( this.groupBox4 );
			this.testFlowLayoutPanel2.Controls.Add( this.groupBox5 );
			this.testFlowLayoutPanel2.Controls.Add( this.groupBox8 );
			this.testFlowLayoutPanel2.Controls.Add( this.groupBox6 );
			this.testFlowLayoutPanel2.Controls.Add( this.groupBox7 );
			this.testFlowLayoutPanel2.Dock = System.Windows.Forms.DockStyle.Fill;
			this.testFlowLayoutPanel2.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
			this.testFlowLayoutPanel2.Location = new System.Drawing.Point( 0, 0 );
			this.testFlowLayoutPanel2.Name = "testFlowLayoutPanel2";
			this.testFlowLayoutPanel2.Size = new System.Drawing.Size( 654, 528 );
			this.testFlowLayoutPanel2.TabIndex = 6;
			// 
			// groupBox1
			// 
			this.groupBox1.AutoSize = true;
			this.groupBox1.Controls.Add( this.groupBox3 );
			this.groupBox1.Controls.Add( this.groupBox2 );
			this.groupBox1.Location = new System.Drawing.Point( 3, 3 );
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size( 648, 114 );
			this.groupBox1.TabIndex = 0;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Ship name";
			// 
			// groupBox3
			// 
			this.groupBox3.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
			this.groupBox3.Controls.Add( this.nameOverrideLink );
			this.groupBox3.Location = new System.Drawing.Point( 6, 19 );
			this.groupBox3.Name = "groupBox3";
			this.groupBox3.Size = new System.Drawing.Size( 636, 51 );
			this.groupBox3.TabIndex = 2;
			this.groupBox3.TabStop = false;
			this.groupBox3.Text = "Overriden name";
			// 
			// nameOverrideLink
			// 
			this.nameOverrideLink.Dock = System.Windows.Forms.DockStyle.Top;
			this.nameOverrideLink.LinkColor = System.Drawing.Color.MediumBlue;
			this.nameOverrideLink.Location = new System.Drawing.Point( 3, 16 );
			this.nameOverrideLink.Name = "nameOverrideLink";
			this.nameOverrideLink.Padding = new System.Windows.Forms.Padding( 0, 5, 0, 0 );
			this.nameOverrideLink.Size = new System.Drawing.Size( 630, 32 );
			this.nameOverrideLink.TabIndex = 4;
			this.nameOverrideLink.TabStop = true;
			this.nameOverrideLink.Text = "Text ID: 0000";
			this.nameOverrideLink.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler( this.nameOverrideLink_LinkClicked );
			// 
			// groupBox2
			// 
			this.groupBox2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
			this.groupBox2.AutoSize = true;
			this.groupBox2.Controls.Add( this.flowLayoutNameFlags );
			this.groupBox2.Location = new System.Drawing.Point( 6, 76 );
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size( 636, 32 );
			this.groupBox2.TabIndex = 0;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "Show";
			// 
			// flowLayoutNameFlags
			// 
			this.flowLayoutNameFlags.AutoSize = true;
			this.flowLayoutNameFlags.Dock = System.Windows.Forms.DockStyle.Top;
			this.flowLayoutNameFlags.Location = new System.Drawing.Point( 3, 16 );
			this.flowLayoutNameFlags.MinimumSize = new System.Drawing.Size( 0, 10 );
			this.flowLayoutNameFlags.Name = "flowLayoutNameFlags";
			this.flowLayoutNameFlags.Size = new System.Drawing.Size( 630, 10 );
			this.flowLayoutNameFlags.TabIndex = 6;
			// 
			// groupBox4
			// 
			this.groupBox4.AutoSize = true;
			this.groupBox4.Controls.Add( this.myFlowLayoutPanel2 );
			this.groupBox4.Controls.Add( this.horizontalLine2 );
			this.groupBox4.Controls.Add( this.flowLayoutShipClasses );
			this.groupBox4.Controls.Add( this.myFlowLayoutPanel1 );
			this.groupBox4.Location = new System.Drawing.Point( 3, 123 );
			this.groupBox4.Name = "groupBox4";
			this.groupBox4.Size = new System.Drawing.Size( 648, 92 );
			this.groupBox4.TabIndex = 1;
			this.groupBox4.TabStop = false;
			this.groupBox4.Text = "Class";
			// 
			// myFlowLayoutPanel2
			// 
			this.myFlowLayoutPanel2.AutoSize = true;
			this.myFlowLayoutPanel2.Controls.Add( this.chkSpecialTLFlag );
			this.myFlowLayoutPanel2.Dock = System.Windows.Forms.DockStyle.Top;
			this.myFlowLayoutPanel2.Location = new System.Drawing.Point( 3, 63 );
			this.myFlowLayoutPanel2.MinimumSize = new System.Drawing.Size( 0, 10 );
			this.myFlowLayoutPanel2.Name = "myFlowLayoutPanel2";
			this.myFlowLayoutPanel2.Size = new System.Drawing.Size( 642, 23 );
			this.myFlowLayoutPanel2.TabIndex = 5;
			// 
			// chkSpecialTLFlag
			// 
			this.chkSpecialTLFlag.AutoSize = true;
			this.chkSpecialTLFlag.Location = new System.Drawing.Point( 3, 3 );
			this.chkSpecialTLFlag.Name = "chkSpecialTLFlag";
			this.chkSpecialTLFlag.Size = new System.Drawing.Size( 116, 17 );
			this.chkSpecialTLFlag.TabIndex = 3;
			this.chkSpecialTLFlag.Text = "Special TL/TS flag";
			this.chkSpecialTLFlag.UseVisualStyleBackColor = true;
			this.chkSpecialTLFlag.CheckedChanged += new System.EventHandler( this.chkSpecialTLFlag_CheckedChanged );
			// 
			// horizontalLine2
			// 
			this.horizontalLine2.Dock = System.Windows.Forms.DockStyle.Top;
			this.horizontalLine2.Location = new System.Drawing.Point( 3, 53 );
			this.horizontalLine2.Name = "horizontalLine2";
			this.horizontalLine2.Size = new System.Drawing.Size( 642, 10 );
			this.horizontalLine2.TabIndex = 2;
			this.horizontalLine2.Text = "label2";
			// 
			// flowLayoutShipClasses
			// 
			this.flowLayoutShipClasses.AutoSize = true;
			this.flowLayoutShipClasses.Dock = System.Windows.Forms.DockStyle.Top;
			this.flowLayoutShipClasses.Location = new System.Drawing.Point( 3, 43 );
			this.flowLayoutShipClasses.MinimumSize = new System.Drawing.Size( 0, 10 );
			this.flowLayoutShipClasses.Name = "flowLayoutShipClasses";
			this.flowLayoutShipClasses.Size = new System.Drawing.Size( 642, 10 );
			this.flowLayoutShipClasses.TabIndex = 0;
			// 
			// myFlowLayoutPanel1
			// 
			this.myFlowLayoutPanel1.AutoSize = true;
			this.myFlowLayoutPanel1.Controls.Add( this.cmbShipClass );
			this.myFlowLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Top;
			this.myFlowLayoutPanel1.Location = new System.Drawing.Point( 3, 16 );
			this.myFlowLayoutPanel1.MinimumSize = new System.Drawing.Size( 0, 10 );
			this.myFlowLayoutPanel1.Name = "myFlowLayoutPanel1";
			this.myFlowLayoutPanel1.Size = new System.Drawing.Size( 642, 27 );
			this.myFlowLayoutPanel1.TabIndex = 4;
			// 
			// cmbShipClass
			// 
			this.cmbShipClass.FormattingEnabled = true;
			this.cmbShipClass.Location = new System.Drawing.Point( 3, 3 );
			this.cmbShipClass.Name = "cmbShipClass";
			this.cmbShipClass.Size = new System.Drawing.Size( 284, 21 );
			this.cmbShipClass.TabIndex = 1;
			this.cmbShipClass.TextChanged += new System.EventHandler( this.cmbShipClassChanged );
			// 
			// groupBox5
			// 
			this.groupBox5.AutoSize = true;
			this.groupBox5.Controls.Add( this.flowLayoutManufacturer );
			this.groupBox5.Location = new System.Drawing.Point( 3, 221 );
			this.groupBox5.Name = "groupBox5";
			this.groupBox5.Size = new System.Drawing.Size( 648, 32 );
			this.groupBox5.TabIndex = 2;
			this.groupBox5.TabStop = false;
			this.groupBox5.Text = "Manufacturer";
			// 
			// flowLayoutManufacturer
			// 
			this.flowLayoutManufacturer.AutoSize = true;
			this.flowLayoutManufacturer.Dock = System.Windows.Forms.DockStyle.Top;
			this.flowLayoutManufacturer.Location = new System.Drawing.Point( 3, 16 );
			this.flowLayoutManufacturer.MinimumSize = new System.Drawing.Size( 0, 10 );
			this.flowLayoutManufacturer.Name = "flowLayoutManufacturer";
			this.flowLayoutManufacturer.Size = new System.Drawing.Size( 642, 10 );
			this.flowLayoutManufacturer.TabIndex = 0;
			// 
			// groupBox8
			// 
			this.groupBox8.AutoSize = true;
			this.groupBox8.Controls.Add( this.flowLayoutOwnerRace );
			this.groupBox8.Location = new System.Drawing.Point( 3, 259 );
			this.groupBox8.Name = "groupBox8";
			this.groupBox8.Size = new System.Drawing.Size( 648, 32 );
			this.groupBox8.TabIndex = 5;
			this.groupBox8.TabStop = false;
			this.groupBox8.Text = "Ship owner";
			// 
			// flowLayoutOwnerRace
			// 
			this.flowLayoutOwnerRace.AutoSize = true;
			this.flowLayoutOwnerRace.Dock = System.Windows.Forms.DockStyle.Top;
			this.flowLayoutOwnerRace.Location = new System.Drawing.Point( 3, 16 );
			this.flowLayoutOwnerRace.MinimumSize = new System.Drawing.Size( 0, 10 );
			this.flowLayoutOwnerRace.Name = "flowLayoutOwnerRace";
			this.flowLayoutOwnerRace.Size = new System.Drawing.Size( 642, 10 );
			this.flowLayoutOwnerRace.TabIndex = 0;
			// 
			// groupBox6
			// 
			this.groupBox6.AutoSize = true;
			this.groupBox6.Controls.Add( this.flowLayoutVariant );
			this.groupBox6.Location = new System.Drawing.Point( 3, 297 );
			this.groupBox6.Name = "groupBox6";
			this.groupBox6.Size = new System.Drawing.Size( 648, 32 );
			this.groupBox6.TabIndex = 3;
			this.groupBox6.TabStop = false;
			this.groupBox6.Text = "Variant";
			// 
			// flowLayoutVariant
			// 
			this.flowLayoutVariant.AutoSize = true;
			this.flowLayoutVariant.Dock = System.Windows.Forms.DockStyle.Top;
			this.flowLayoutVariant.Location = new System.Drawing.Point( 3, 16 );
			this.flowLayoutVariant.MinimumSize = new System.Drawing.Size( 0, 10 );
			this.flowLayoutVariant.Name = "flowLayoutVariant";
			this.flowLayoutVariant.Size = new System.Drawing.Size( 642, 10 );
			this.flowLayoutVariant.TabIndex = 0;
			// 
			// groupBox7
			// 
			this.groupBox7.AutoSize = true;
			this.groupBox7.Controls.Add( this.flowLayoutPanel4 );
			this.groupBox7.Location = new System.Drawing.Point( 3, 335 );
			this.groupBox7.Name = "groupBox7";
			this.groupBox7.Size = new System.Drawing.Size( 648, 45 );
			this.groupBox7.TabIndex = 4;
			this.groupBox7.TabStop = false;
			this.groupBox7.Text = "Classification";
			// 
			// flowLayoutPanel4
			// 
			this.flowLayoutPanel4.AutoSize = true;
			this.flowLayoutPanel4.Controls.Add( this.chkMilitary );
			this.flowLayoutPanel4.Controls.Add( this.chkCivilian );
			this.flowLayoutPanel4.Controls.Add( this.chkFighter );
			this.flowLayoutPanel4.Controls.Add( this.chkTrader );
			this.flowLayoutPanel4.Controls.Add( this.chkClassNone );
			this.flowLayoutPanel4.Dock = System.Windows.Forms.DockStyle.Top;
			this.flowLayoutPanel4.Location = new System.Drawing.Point( 3, 16 );
			this.flowLayoutPanel4.Name = "flowLayoutPanel4";
			this.flowLayoutPanel4.Size = new System.Drawing.Size( 642, 23 );
			this.flowLayoutPanel4.TabIndex = 0;
			// 
			// chkMilitary
			// 
			this.chkMilitary.AutoSize = true;
			this.chkMilitary.Location = new System.Drawing.Point( 3, 3 );
			this.chkMilitary.Name = "chkMilitary";
			this.chkMilitary.Size = new System.Drawing.Size( 57, 17 );
			this.chkMilitary.TabIndex = 0;
			this.chkMilitary.TabStop = true;
			this.chkMilitary.Text = "Military";
			this.chkMilitary.UseVisualStyleBackColor = true;
			this.chkMilitary.CheckedChanged += new System.EventHandler( this.Classification_CheckedChanged );
			// 
			// chkCivilian
			// 
			this.chkCivilian.AutoSize = true;
			this.chkCivilian.Location = new System.Drawing.Point( 66, 3 );
			this.chkCivilian.Name = "chkCivilian";
			this.chkCivilian.Size = new System.Drawing.Size( 58, 17 );
			this.chkCivilian.TabIndex = 1;
			this.chkCivilian.TabStop = true;
			this.chkCivilian.Text = "Civilian";
			this.chkCivilian.UseVisualStyleBackColor = true;
			this.chkCivilian.CheckedChanged += new System.EventHandler( this.Classification_CheckedChanged );
			// 
			// chkFighter
			// 
			this.chkFighter.AutoSize = true;
			this.chkFighter.Location = new System.Drawing.Point( 130, 3 );
			this.chkFighter.Name = "chkFighter";
			this.chkFighter.Size = new System.Drawing.Size( 57, 17 );
			this.chkFighter.TabIndex = 2;
			this.chkFighter.TabStop = true;
			this.chkFighter.Text = "Fighter";
			this.chkFighter.UseVisualStyleBackColor = true;
			this.chkFighter.CheckedChanged += new System.EventHandler( this.Classification_CheckedChanged );
			// 
			// chkTrader
			// 
			this.chkTrader.AutoSize = true;
			this.chkTrader.Location = new System.Drawing.Point( 193, 3 );
			this.chkTrader.Name = "chkTrader";
			this.chkTrader.Size = new System.Drawing.Size( 56, 17 );
			this.chkTrader.TabIndex = 3;
			this.chkTrader.TabStop = true;
			this.chkTrader.Text = "Trader";
			this.chkTrader.UseVisualStyleBackColor = true;
			this.chkTrader.CheckedChanged += new System.EventHandler( this.Classification_CheckedChanged );
			// 
			// chkClassNone
			// 
			this.chkClassNone.AutoSize = true;
			this.chkClassNone.Location = new System.Drawing.Point( 255, 3 );
			this.chkClassNone.Name = "chkClassNone";
			this.chkClassNone.Size = new System.Drawing.Size( 51, 17 );
			this.chkClassNone.TabIndex = 4;
			this.chkClassNone.TabStop = true;
			this.chkClassNone.Text = "None";
			this.chkClassNone.UseVisualStyleBackColor = true;
			this.chkClassNone.CheckedChanged += new System.EventHandler( this.Classification_CheckedChanged );
			// 
			// tabPage3
			// 
			this.tabPage3.BackColor = System.Drawing.SystemColors.Control;
			this.tabPage3.Controls.Add( this.testFlowLayoutPanel3 );
			this.tabPage3.Location = new System.Drawing.Point( 4, 22 );
			this.tabPage3.Name = "tabPage3";
			this.tabPage3.Size = new System.Drawing.Size( 654, 528 );
			this.tabPage3.TabIndex = 2;
			this.tabPage3.Text = "Placement";
			// 
			// testFlowLayoutPanel3
			// 
			this.testFlowLayoutPanel3.Controls.Add( this.groupBox10 );
			this.testFlowLayoutPanel3.Controls.Add( this.groupBox11 );
			this.testFlowLayoutPanel3.Controls.Add( this.groupBox12 );
			this.testFlowLayoutPanel3.Controls.Add( this.autoSizeGroupBox1 );
			this.testFlowLayoutPanel3.Controls.Add( this.groupBox13 );
			this.testFlowLayoutPanel3.Dock = System.Windows.Forms.DockStyle.Fill;
			this.testFlowLayoutPanel3.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
			this.testFlowLayoutPanel3.Location = new System.Drawing.Point( 0, 0 );
			this.testFlowLayoutPanel3.Name = "testFlowLayoutPanel3";
			this.testFlowLayoutPanel3.Size = new System.Drawing.Size( 654, 528 );
			this.testFlowLayoutPanel3.TabIndex = 4;
			// 
			// groupBox10
			// 
			this.groupBox10.Controls.Add( this.chkLimitToXUniverseRaces );
			this.groupBox10.Controls.Add( this.chkInvertSectorFlags );
			this.groupBox10.Controls.Add( this.test );
			this.groupBox10.Controls.Add( this.flowLayoutSectorFlags );
			this.groupBox10.Location = new System.Drawing.Point( 3, 3 );
			this.groupBox10.Name = "groupBox10";
			this.groupBox10.Size = new System.Drawing.Size( 648, 97 );
			this.groupBox10.TabIndex = 0;
			this.groupBox10.TabStop = false;
			this.groupBox10.Text = "Sector flags";
			// 
			// chkLimitToXUniverseRaces
			// 
			this.chkLimitToXUniverseRaces.AutoSize = true;
			this.chkLimitToXUniverseRaces.Location = new System.Drawing.Point( 90, 71 );
			this.chkLimitToXUniverseRaces.Name = "chkLimitToXUniverseRaces";
			this.chkLimitToXUniverseRaces.Size = new System.Drawing.Size( 143, 17 );
			this.chkLimitToXUniverseRaces.TabIndex = 3;
			this.chkLimitToXUniverseRaces.Text = "Limit to X Universe races";
			this.chkLimitToXUniverseRaces.UseVisualStyleBackColor = true;
			this.chkLimitToXUniverseRaces.CheckedChanged += new System.EventHandler( this.chkLimitToXUniverseRaces_CheckedChanged );
			// 
			// chkInvertSectorFlags
			// 
			this.chkInvertSectorFlags.AutoSize = true;
			this.chkInvertSectorFlags.Location = new System.Drawing.Point( 6, 71 );
			this.chkInvertSectorFlags.Name = "chkInvertSectorFlags";
			this.chkInvertSectorFlags.Size = new System.Drawing.Size( 78, 17 );
			this.chkInvertSectorFlags.TabIndex = 2;
			this.chkInvertSectorFlags.Text = "Invert flags";
			this.chkInvertSectorFlags.UseVisualStyleBackColor = true;
			this.chkInvertSectorFlags.CheckedChanged += new System.EventHandler( this.chkInvertSectorFlags_CheckedChanged );
			// 
			// test
			// 
			this.test.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
			this.test.Location = new System.Drawing.Point( 6, 63 );
			this.test.Name = "test";
			this.test.Size = new System.Drawing.Size( 636, 5 );
			this.test.TabIndex = 1;
			this.test.Text = "label2";
			// 
			// flowLayoutSectorFlags
			// 
			this.flowLayoutSectorFlags.Controls.Add( this.checkBox1 );
			this.flowLayoutSectorFlags.Controls.Add( this.checkBox2 );
			this.flowLayoutSectorFlags.Controls.Add( this.checkBox3 );
			this.flowLayoutSectorFlags.Controls.Add( this.checkBox4 );
			this.flowLayoutSectorFlags.Controls.Add( this.checkBox5 );
			this.flowLayoutSectorFlags.Controls.Add( this.checkBox6 );
			this.flowLayoutSectorFlags.Dock = System.Windows.Forms.DockStyle.Top;
			this.flowLayoutSectorFlags.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
			this.flowLayoutSectorFlags.Location = new System.Drawing.Point( 3, 16 );
			this.flowLayoutSectorFlags.Name = "flowLayoutSectorFlags";
			this.flowLayoutSectorFlags.Size = new System.Drawing.Size( 642, 49 );
			this.flowLayoutSectorFlags.TabIndex = 0;
			// 
			// checkBox1
			// 
			this.checkBox1.AutoSize = true;
			this.checkBox1.Location = new System.Drawing.Point( 3, 3 );
			this.checkBox1.Name = "checkBox1";
			this.checkBox1.Size = new System.Drawing.Size( 96, 17 );
			this.checkBox1.TabIndex = 0;
			this.checkBox1.Tag = "0";
			this.checkBox1.Text = "Owner\'s sector";
			this.checkBox1.UseVisualStyleBackColor = true;
			this.checkBox1.CheckedChanged += new System.EventHandler( this.SectorFlags_CheckedChanged );
			// 
			// checkBox2
			// 
			this.checkBox2.AutoSize = true;
			this.checkBox2.Location = new System.Drawing.Point( 3, 26 );
			this.checkBox2.Name = "checkBox2";
			this.checkBox2.Size = new System.Drawing.Size( 80, 17 );
			this.checkBox2.TabIndex = 1;
			this.checkBox2.Tag = "1";
			this.checkBox2.Text = "Core sector";
			this.checkBox2.UseVisualStyleBackColor = true;
			this.checkBox2.CheckedChanged += new System.EventHandler( this.SectorFlags_CheckedChanged );
			// 
			// checkBox3
			// 
			this.checkBox3.AutoSize = true;
			this.checkBox3.Location = new System.Drawing.Point( 105, 3 );
			this.checkBox3.Name = "checkBox3";
			this.checkBox3.Size = new System.Drawing.Size( 87, 17 );
			this.checkBox3.TabIndex = 2;
			this.checkBox3.Tag = "2";
			this.checkBox3.Text = "Has shipyard";
			this.checkBox3.UseVisualStyleBackColor = true;
			this.checkBox3.CheckedChanged += new System.EventHandler( this.SectorFlags_CheckedChanged );
			// 
			// checkBox4
			// 
			this.checkBox4.AutoSize = true;
			this.checkBox4.Location = new System.Drawing.Point( 105, 26 );
			this.checkBox4.Name = "checkBox4";
			this.checkBox4.Size = new System.Drawing.Size( 109, 17 );
			this.checkBox4.TabIndex = 3;
			this.checkBox4.Tag = "3";
			this.checkBox4.Text = "Not enemy sector";
			this.checkBox4.UseVisualStyleBackColor = true;
			this.checkBox4.CheckedChanged += new System.EventHandler( this.SectorFlags_CheckedChanged );
			// 
			// checkBox5
			// 
			this.checkBox5.AutoSize = true;
			this.checkBox5.Location = new System.Drawing.Point( 220, 3 );
			this.checkBox5.Name = "checkBox5";
			this.checkBox5.Size = new System.Drawing.Size( 89, 17 );
			this.checkBox5.TabIndex = 4;
			this.checkBox5.Tag = "4";
			this.checkBox5.Text = "Border sector";
			this.checkBox5.UseVisualStyleBackColor = true;
			this.checkBox5.CheckedChanged += new System.EventHandler( this.SectorFlags_CheckedChanged );
			// 
			// checkBox6
			// 
			this.checkBox6.AutoSize = true;
			this.checkBox6.Location = new System.Drawing.Point( 220, 26 );
			this.checkBox6.Name = "checkBox6";
			this.checkBox6.Size = new System.Drawing.Size( 123, 17 );
			this.checkBox6.TabIndex = 5;
			this.checkBox6.Tag = "5";
			this.checkBox6.Text = "Has owner\'s stations";
			this.checkBox6.UseVisualStyleBackColor = true;
			this.checkBox6.CheckedChanged += new System.EventHandler( this.SectorFlags_CheckedChanged );
			// 
			// groupBox11
			// 
			this.groupBox11.Controls.Add( this.sectorCoordsLink );
			this.groupBox11.Location = new System.Drawing.Point( 3, 106 );
			this.groupBox11.Name = "groupBox11";
			this.groupBox11.Size = new System.Drawing.Size( 648, 49 );
			this.groupBox11.TabIndex = 1;
			this.groupBox11.TabStop = false;
			this.groupBox11.Text = "Sector coordinates";
			// 
			// sectorCoordsLink
			// 
			this.sectorCoordsLink.LinkColor = System.Drawing.Color.MediumBlue;
			this.sectorCoordsLink.Location = new System.Drawing.Point( 6, 16 );
			this.sectorCoordsLink.Name = "sectorCoordsLink";
			this.sectorCoordsLink.Padding = new System.Windows.Forms.Padding( 0, 5, 0, 0 );
			this.sectorCoordsLink.Size = new System.Drawing.Size( 195, 18 );
			this.sectorCoordsLink.TabIndex = 0;
			this.sectorCoordsLink.TabStop = true;
			this.sectorCoordsLink.Text = "Coords";
			this.sectorCoordsLink.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler( this.sectorCoordsLink_LinkClicked );
			// 
			// groupBox12
			// 
			this.groupBox12.AutoSize = true;
			this.groupBox12.Controls.Add( this.flowLayoutSectorCreationFlags );
			this.groupBox12.Location = new System.Drawing.Point( 3, 161 );
			this.groupBox12.Name = "groupBox12";
			this.groupBox12.Size = new System.Drawing.Size( 648, 32 );
			this.groupBox12.TabIndex = 2;
			this.groupBox12.TabStop = false;
			this.groupBox12.Text = "Creation flags";
			// 
			// flowLayoutSectorCreationFlags
			// 
			this.flowLayoutSectorCreationFlags.AutoSize = true;
			this.flowLayoutSectorCreationFlags.Dock = System.Windows.Forms.DockStyle.Top;
			this.flowLayoutSectorCreationFlags.Location = new System.Drawing.Point( 3, 16 );
			this.flowLayoutSectorCreationFlags.MinimumSize = new System.Drawing.Size( 0, 10 );
			this.flowLayoutSectorCreationFlags.Name = "flowLayoutSectorCreationFlags";
			this.flowLayoutSectorCreationFlags.Size = new System.Drawing.Size( 642, 10 );
			this.flowLayoutSectorCreationFlags.TabIndex = 0;
			// 
			// autoSizeGroupBox1
			// 
			this.autoSizeGroupBox1.Controls.Add( this.chanceDockedLink );
			this.autoSizeGroupBox1.Location = new System.Drawing.Point( 3, 199 );
			this.autoSizeGroupBox1.Name = "autoSizeGroupBox1";
			this.autoSizeGroupBox1.Size = new System.Drawing.Size( 648, 49 );
			this.autoSizeGroupBox1.TabIndex = 4;
			this.autoSizeGroupBox1.TabStop = false;
			this.autoSizeGroupBox1.Text = "Chance ship docked";
			// 
			// chanceDockedLink
			// 
			this.chanceDockedLink.LinkColor = System.Drawing.Color.MediumBlue;
			this.chanceDockedLink.Location = new System.Drawing.Point( 6, 16 );
			this.chanceDockedLink.Name = "chanceDockedLink";
			this.chanceDockedLink.Padding = new System.Windows.Forms.Padding( 0, 5, 0, 0 );
			this.chanceDockedLink.Size = new System.Drawing.Size( 185, 18 );
			this.chanceDockedLink.TabIndex = 0;
			this.chanceDockedLink.TabStop = true;
			this.chanceDockedLink.Text = "Chance docked";
			this.chanceDockedLink.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler( this.chanceDockedLink_LinkClicked );
			// 
			// groupBox13
			// 
			this.groupBox13.AutoSize = true;
			this.groupBox13.Controls.Add( this.flowLayoutVarious );
			this.groupBox13.Location = new System.Drawing.Point( 3, 254 );
			this.groupBox13.Name = "groupBox13";
			this.groupBox13.Size = new System.Drawing.Size( 648, 45 );
			this.groupBox13.TabIndex = 3;
			this.groupBox13.TabStop = false;
			this.groupBox13.Text = "Various";
			// 
			// flowLayoutVarious
			// 
			this.flowLayoutVarious.AutoSize = true;
			this.flowLayoutVarious.Controls.Add( this.chkInvincible );
			this.flowLayoutVarious.Controls.Add( this.chkIsHiddenPirate );
			this.flowLayoutVarious.Controls.Add( this.chkRebuildInNewSector );
			this.flowLayoutVarious.Controls.Add( this.chkFlyAverageSpeed );
			this.flowLayoutVarious.Controls.Add( this.chkDestroyOOS );
			this.flowLayoutVarious.Dock = System.Windows.Forms.DockStyle.Top;
			this.flowLayoutVarious.Location = new System.Drawing.Point( 3, 16 );
			this.flowLayoutVarious.Name = "flowLayoutVarious";
			this.flowLayoutVarious.Size = new System.Drawing.Size( 642, 23 );
			this.flowLayoutVarious.TabIndex = 0;
			// 
			// chkInvincible
			// 
			this.chkInvincible.AutoSize = true;
			this.chkInvincible.Location = new System.Drawing.Point( 3, 3 );
			this.chkInvincible.Name = "chkInvincible";
			this.chkInvincible.Size = new System.Drawing.Size( 81, 17 );
			this.chkInvincible.TabIndex = 0;
			this.chkInvincible.Text = "Is invincible";
			this.chkInvincible.UseVisualStyleBackColor = true;
			this.chkInvincible.CheckedChanged += new System.EventHandler( this.chkInvincible_CheckedChanged );
			// 
			// chkIsHiddenPirate
			// 
			this.chkIsHiddenPirate.AutoSize = true;
			this.chkIsHiddenPirate.Location = new System.Drawing.Point( 90, 3 );
			this.chkIsHiddenPirate.Name = "chkIsHiddenPirate";
			this.chkIsHiddenPirate.Size = new System.Drawing.Size( 98, 17 );
			this.chkIsHiddenPirate.TabIndex = 1;
			this.chkIsHiddenPirate.Text = "Is hidden pirate";
			this.chkIsHiddenPirate.UseVisualStyleBackColor = true;
			this.chkIsHiddenPirate.CheckedChanged += new System.EventHandler( this.chkIsHiddenPirate_CheckedChanged );
			// 
			// chkRebuildInNewSector
			// 
			this.chkRebuildInNewSector.AutoSize = true;
			this.chkRebuildInNewSector.Location = new System.Drawing.Point( 194, 3 );
			this.chkRebuildInNewSector.Name = "chkRebuildInNewSector";
			this.chkRebuildInNewSector.Size = new System.Drawing.Size( 128, 17 );
			this.chkRebuildInNewSector.TabIndex = 2;
			this.chkRebuildInNewSector.Text = "Rebuild in new sector";
			this.chkRebuildInNewSector.UseVisualStyleBackColor = true;
			this.chkRebuildInNewSector.CheckedChanged += new System.EventHandler( this.chkRebuildInNewSector_CheckedChanged );
			// 
			// chkFlyAverageSpeed
			// 
			this.chkFlyAverageSpeed.AutoSize = true;
			this.chkFlyAverageSpeed.Location = new System.Drawing.Point( 328, 3 );
			this.chkFlyAverageSpeed.Name = "chkFlyAverageSpeed";
			this.chkFlyAverageSpeed.Size = new System.Drawing.Size( 113, 17 );
			this.chkFlyAverageSpeed.TabIndex = 3;
			this.chkFlyAverageSpeed.Text = "Fly average speed";
			this.chkFlyAverageSpeed.UseVisualStyleBackColor = true;
			this.chkFlyAverageSpeed.CheckedChanged += new System.EventHandler( this.chkFlyAverageSpeed_CheckedChanged );
			// 
			// chkDestroyOOS
			// 
			this.chkDestroyOOS.AutoSize = true;
			this.chkDestroyOOS.Location = new System.Drawing.Point( 447, 3 );
			this.chkDestroyOOS.Name = "chkDestroyOOS";
			this.chkDestroyOOS.Size = new System.Drawing.Size( 124, 17 );
			this.chkDestroyOOS.TabIndex = 4;
			this.chkDestroyOOS.Text = "Destroy out of sector";
			this.chkDestroyOOS.UseVisualStyleBackColor = true;
			this.chkDestroyOOS.CheckedChanged += new System.EventHandler( this.chkDestroyOOS_CheckedChanged );
			// 
			// tabPage4
			// 
			this.tabPage4.BackColor = System.Drawing.SystemColors.Control;
			this.tabPage4.Controls.Add( this.testFlowLayoutPanel4 );
			this.tabPage4.Location = new System.Drawing.Point( 4, 22 );
			this.tabPage4.Name = "tabPage4";
			this.tabPage4.Size = new System.Drawing.Size( 654, 528 );
			this.tabPage4.TabIndex = 3;
			this.tabPage4.Text = "Weapons & equipment";
			// 
			// testFlowLayoutPanel4
			// 
			this.testFlowLayoutPanel4.Controls.Add( this.groupBox14 );
			this.testFlowLayoutPanel4.Controls.Add( this.groupBox15 );
			this.testFlowLayoutPanel4.Controls.Add( this.chkSelectWeapons );
			this.testFlowLayoutPanel4.Controls.Add( this.weaponsView );
			this.testFlowLayoutPanel4.Dock = System.Windows.Forms.DockStyle.Fill;
			this.testFlowLayoutPanel4.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
			this.testFlowLayoutPanel4.Location = new System.Drawing.Point( 0, 0 );
			this.testFlowLayoutPanel4.Name = "testFlowLayoutPanel4";
			this.testFlowLayoutPanel4.Size = new System.Drawing.Size( 654, 528 );
			this.testFlowLayoutPanel4.TabIndex = 7;
			// 
			// groupBox14
			// 
			this.groupBox14.AutoSize = true;
			this.groupBox14.Controls.Add( this.flowLayoutAllowedWeapons );
			this.groupBox14.Location = new System.Drawing.Point( 3, 3 );
			this.groupBox14.Name = "groupBox14";
			this.groupBox14.Size = new System.Drawing.Size( 648, 32 );
			this.groupBox14.TabIndex = 4;
			this.groupBox14.TabStop = false;
			this.groupBox14.Text = "Allowed weapons";
			// 
			// flowLayoutAllowedWeapons
			// 
			this.flowLayoutAllowedWeapons.AutoSize = true;
			this.flowLayoutAllowedWeapons.Dock = System.Windows.Forms.DockStyle.Top;
			this.flowLayoutAllowedWeapons.Location = new System.Drawing.Point( 3, 16 );
			this.flowLayoutAllowedWeapons.MinimumSize = new System.Drawing.Size( 0, 10 );
			this.flowLayoutAllowedWeapons.Name = "flowLayoutAllowedWeapons";
			this.flowLayoutAllowedWeapons.Size = new System.Drawing.Size( 642, 10 );
			this.flowLayoutAllowedWeapons.TabIndex = 0;
			// 
			// groupBox15
			// 
			this.groupBox15.AutoSize = true;
			this.groupBox15.Controls.Add( this.flowLayoutForbiddenWeapons );
			this.groupBox15.Location = new System.Drawing.Point( 3, 41 );
			this.groupBox15.Name = "groupBox15";
			this.groupBox15.Size = new System.Drawing.Size( 648, 32 );
			this.groupBox15.TabIndex = 5;
			this.groupBox15.TabStop = false;
			this.groupBox15.Text = "Forbidden weapons";
			// 
			// flowLayoutForbiddenWeapons
			// 
			this.flowLayoutForbiddenWeapons.AutoSize = true;
			this.flowLayoutForbiddenWeapons.Dock = System.Windows.Forms.DockStyle.Top;
			this.flowLayoutForbiddenWeapons.Location = new System.Drawing.Point( 3, 16 );
			this.flowLayoutForbiddenWeapons.MinimumSize = new System.Drawing.Size( 0, 10 );
			this.flowLayoutForbiddenWeapons.Name = "flowLayoutForbiddenWeapons";
			this.flowLayoutForbiddenWeapons.Size = new System.Drawing.Size( 642, 10 );
			this.flowLayoutForbiddenWeapons.TabIndex = 0;
			// 
			// chkSelectWeapons
			// 
			this.chkSelectWeapons.AutoSize = true;
			this.chkSelectWeapons.Location = new System.Drawing.Point( 6, 79 );
			this.chkSelectWeapons.Margin = new System.Windows.Forms.Padding( 6, 3, 3, 3 );
			this.chkSelectWeapons.Name = "chkSelectWeapons";
			this.chkSelectWeapons.Size = new System.Drawing.Size( 645, 17 );
			this.chkSelectWeapons.TabIndex = 0;
			this.chkSelectWeapons.Text = "Select weapons";
			this.chkSelectWeapons.UseVisualStyleBackColor = true;
			this.chkSelectWeapons.CheckedChanged += new System.EventHandler( this.chkSelectWeapons_CheckedChanged );
			// 
			// weaponsView
			// 
			this.weaponsView.Columns.AddRange( new System.Windows.Forms.ColumnHeader[] {
			this.columnHeader3,
			this.columnHeader4} );
			this.weaponsView.Dock = System.Windows.Forms.DockStyle.Fill;
			this.weaponsView.FullRowSelect = true;
			this.weaponsView.Location = new System.Drawing.Point( 3, 102 );
			this.weaponsView.MultiSelect = false;
			this.weaponsView.Name = "weaponsView";
			this.weaponsView.Size = new System.Drawing.Size( 648, 423 );
			this.weaponsView.TabIndex = 6;
			this.weaponsView.UseCompatibleStateImageBehavior = false;
			this.weaponsView.View = System.Windows.Forms.View.Details;
			this.weaponsView.ItemActivate += new System.EventHandler( this.propertyItemActivate );
			this.weaponsView.Resize += new System.EventHandler( this.propertyView_Resize );
			// 
			// columnHeader3
			// 
			this.columnHeader3.Text = "Name";
			this.columnHeader3.Width = 226;
			// 
			// columnHeader4
			// 
			this.columnHeader4.Text = "Value";
			this.columnHeader4.Width = 181;
			// 
			// tabPage5
			// 
			this.tabPage5.BackColor = System.Drawing.SystemColors.Control;
			this.tabPage5.Controls.Add( this.wareView );
			this.tabPage5.Controls.Add( this.wareListIndexLink );
			this.tabPage5.Location = new System.Drawing.Point( 4, 22 );
			this.tabPage5.Name = "tabPage5";
			this.tabPage5.Size = new System.Drawing.Size( 654, 528 );
			this.tabPage5.TabIndex = 4;
			this.tabPage5.Text = "Ware";
			// 
			// wareView
			// 
			this.wareView.Columns.AddRange( new System.Windows.Forms.ColumnHeader[] {
			this.columnHeader5} );
			this.wareView.Dock = System.Windows.Forms.DockStyle.Fill;
			this.wareView.FullRowSelect = true;
			this.wareView.Location = new System.Drawing.Point( 0, 24 );
			this.wareView.MultiSelect = false;
			this.wareView.Name = "wareView";
			this.wareView.Size = new System.Drawing.Size( 654, 504 );
			this.wareView.TabIndex = 7;
			this.wareView.UseCompatibleStateImageBehavior = false;
			this.wareView.View = System.Windows.Forms.View.Details;
			this.wareView.Resize += new System.EventHandler( this.propertyView_Resize );
			// 
			// columnHeader5
			// 
			this.columnHeader5.Text = "Name";
			this.columnHeader5.Width = 542;
			// 
			// wareListIndexLink
			// 
			this.wareListIndexLink.AutoSize = true;
			this.wareListIndexLink.Dock = System.Windows.Forms.DockStyle.Top;
			this.wareListIndexLink.LinkColor = System.Drawing.Color.MediumBlue;
			this.wareListIndexLink.Location = new System.Drawing.Point( 0, 0 );
			this.wareListIndexLink.Name = "wareListIndexLink";
			this.wareListIndexLink.Padding = new System.Windows.Forms.Padding( 4, 4, 4, 7 );
			this.wareListIndexLink.Size = new System.Drawing.Size( 84, 24 );
			this.wareListIndexLink.TabIndex = 8;
			this.wareListIndexLink.TabStop = true;
			this.wareListIndexLink.Text = "Ware list index";
			this.wareListIndexLink.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler( this.wareListIndexLink_LinkClicked );
			// 
			// tabPage6
			// 
			this.tabPage6.BackColor = System.Drawing.SystemColors.Control;
			this.tabPage6.Controls.Add( this.wingmenView );
			this.tabPage6.Controls.Add( this.jobWingIndexLink );
			this.tabPage6.Location = new System.Drawing.Point( 4, 22 );
			this.tabPage6.Name = "tabPage6";
			this.tabPage6.Size = new System.Drawing.Size( 654, 528 );
			this.tabPage6.TabIndex = 5;
			this.tabPage6.Text = "Wingmen";
			// 
			// wingmenView
			// 
			this.wingmenView.Columns.AddRange( new System.Windows.Forms.ColumnHeader[] {
			this.columnHeader6} );
			this.wingmenView.Dock = System.Windows.Forms.DockStyle.Fill;
			this.wingmenView.FullRowSelect = true;
			this.wingmenView.Location = new System.Drawing.Point( 0, 24 );
			this.wingmenView.MultiSelect = false;
			this.wingmenView.Name = "wingmenView";
			this.wingmenView.Size = new System.Drawing.Size( 654, 504 );
			this.wingmenView.TabIndex = 12;
			this.wingmenView.UseCompatibleStateImageBehavior = false;
			this.wingmenView.View = System.Windows.Forms.View.Details;
			this.wingmenView.Resize += new System.EventHandler( this.propertyView_Resize );
			// 
			// columnHeader6
			// 
			this.columnHeader6.Text = "Name";
			this.columnHeader6.Width = 542;
			// 
			// jobWingIndexLink
			// 
			this.jobWingIndexLink.AutoSize = true;
			this.jobWingIndexLink.Dock = System.Windows.Forms.DockStyle.Top;
			this.jobWingIndexLink.LinkColor = System.Drawing.Color.MediumBlue;
			this.jobWingIndexLink.Location = new System.Drawing.Point( 0, 0 );
			this.jobWingIndexLink.Name = "jobWingIndexLink";
			this.jobWingIndexLink.Padding = new System.Windows.Forms.Padding( 4, 4, 4, 7 );
			this.jobWingIndexLink.Size = new System.Drawing.Size( 85, 24 );
			this.jobWingIndexLink.TabIndex = 13;
			this.jobWingIndexLink.TabStop = true;
			this.jobWingIndexLink.Text = "Job wing index";
			this.jobWingIndexLink.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler( this.jobWingIndexLink_LinkClicked );
			// 
			// button2
			// 
			this.button2.Location = new System.Drawing.Point( 56, 48 );
			this.button2.Name = "button2";
			this.button2.Size = new System.Drawing.Size( 119, 29 );
			this.button2.TabIndex = 0;
			this.button2.Text = "button2";
			this.button2.UseVisualStyleBackColor = true;
			// 
			// JobView
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF( 6F, 13F );
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add( this.tabControl1 );
			this.Name = "JobView";
			this.Size = new System.Drawing.Size( 662, 554 );
			this.tabControl1.ResumeLayout( false );
			this.tabPage1.ResumeLayout( false );
			this.tabPage2.ResumeLayout( false );
			this.testFlowLayoutPanel2.ResumeLayout( false );
			this.testFlowLayoutPanel2.PerformLayout();
			this.groupBox1.ResumeLayout( false );
			this.groupBox1.PerformLayout();
			this.groupBox3.ResumeLayout( false );
			this.groupBox2.ResumeLayout( false );
			this.groupBox2.PerformLayout();
			this.groupBox4.ResumeLayout( false );
			this.groupBox4.PerformLayout();
			this.myFlowLayoutPanel2.ResumeLayout( false );
			this.myFlowLayoutPanel2.PerformLayout();
			this.myFlowLayoutPanel1.ResumeLayout( false );
			this.groupBox5.ResumeLayout( false );
			this.groupBox5.PerformLayout();
			this.groupBox8.ResumeLayout( false );
			this.groupBox8.PerformLayout();
			this.groupBox6.ResumeLayout( false );
			this.groupBox6.PerformLayout();
			this.groupBox7.ResumeLayout( false );
			this.groupBox7.PerformLayout();
			this.flowLayoutPanel4.ResumeLayout( false );
			this.flowLayoutPanel4.PerformLayout();
			this.tabPage3.ResumeLayout( false );
			this.testFlowLayoutPanel3.ResumeLayout( false );
			this.testFlowLayoutPanel3.PerformLayout();
			this.groupBox10.ResumeLayout( false );
			this.groupBox10.PerformLayout();
			this.flowLayoutSectorFlags.ResumeLayout( false );
			this.flowLayoutSectorFlags.PerformLayout();
			this.groupBox11.ResumeLayout( false );
			this.groupBox12.ResumeLayout( false );
			this.groupBox12.PerformLayout();
			this.autoSizeGroupBox1.ResumeLayout( false );
			this.groupBox13.ResumeLayout( false );
			this.groupBox13.PerformLayout();
			this.flowLayoutVarious.ResumeLayout( false );
			this.flowLayoutVarious.PerformLayout();
			this.tabPage4.ResumeLayout( false );
			this.testFlowLayoutPanel4.ResumeLayout( false );
			this.testFlowLayoutPanel4.PerformLayout();
			this.groupBox14.ResumeLayout( false );
			this.groupBox14.PerformLayout();
			this.groupBox15.ResumeLayout( false );
			this.groupBox15.PerformLayout();
			this.tabPage5.ResumeLayout( false );
			this.tabPage5.PerformLayout();
			this.tabPage6.ResumeLayout( false );
			this.tabPage6.PerformLayout();
			this.ResumeLayout( false );
		}

		/// <summary>
		/// Controls created by InitializeComponent. The flow panels named in CreateDynamicControls
		/// start empty and are filled at run time.
		/// </summary>
		private System.Windows.Forms.TabControl tabControl1;
		private System.Windows.Forms.TabPage tabPage1;
		private ObjectListView generalView;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.ColumnHeader columnHeader2;
		private System.Windows.Forms.TabPage tabPage2;
		private AutoSizeGroupBox groupBox1;
		private System.Windows.Forms.TabPage tabPage3;
		private System.Windows.Forms.LinkLabel nameOverrideLink;
		private System.Windows.Forms.LinkLabel wareListIndexLink;
		private System.Windows.Forms.ColumnHeader columnHeader5;
		private System.Windows.Forms.TabPage tabPage4;
		private System.Windows.Forms.TabPage tabPage5;
		private System.Windows.Forms.TabPage tabPage6;
		private AutoSizeGroupBox groupBox2;
		private AutoSizeGroupBox groupBox4;
		private System.Windows.Forms.GroupBox groupBox3;
		private System.Windows.Forms.RadioButton chkMilitary;
		private System.Windows.Forms.RadioButton chkCivilian;
		private System.Windows.Forms.RadioButton chkFighter;
		private System.Windows.Forms.RadioButton chkTrader;
		private System.Windows.Forms.ComboBox cmbShipClass;
		private MyFlowLayoutPanel flowLayoutShipClasses;
		private AutoSizeGroupBox groupBox5;
		private MyFlowLayoutPanel flowLayoutManufacturer;
		private AutoSizeGroupBox groupBox6;
		private MyFlowLayoutPanel flowLayoutVariant;
		private AutoSizeGroupBox groupBox8;
		private MyFlowLayoutPanel flowLayoutOwnerRace;
		private AutoSizeGroupBox groupBox7;
		private MyFlowLayoutPanel flowLayoutPanel4;
		private System.Windows.Forms.RadioButton chkClassNone;
		private System.Windows.Forms.GroupBox groupBox10;
		private System.Windows.Forms.FlowLayoutPanel flowLayoutSectorFlags;
		private System.Windows.Forms.CheckBox checkBox1;
		private System.Windows.Forms.CheckBox checkBox2;
		private System.Windows.Forms.CheckBox checkBox3;
		private System.Windows.Forms.CheckBox checkBox4;
		private System.Windows.Forms.CheckBox checkBox5;
		private System.Windows.Forms.CheckBox checkBox6;
		private HorizontalLine test;
		private System.Windows.Forms.CheckBox chkInvertSectorFlags;
		private System.Windows.Forms.GroupBox groupBox11;
		private AutoSizeGroupBox groupBox12;
		private MyFlowLayoutPanel flowLayoutSectorCreationFlags;
		private AutoSizeGroupBox groupBox13;
		private MyFlowLayoutPanel flowLayoutVarious;
		private System.Windows.Forms.CheckBox chkInvincible;
		private System.Windows.Forms.CheckBox chkRebuildInNewSector;
		private System.Windows.Forms.CheckBox chkFlyAverageSpeed;
		private System.Windows.Forms.CheckBox chkDestroyOOS;
		private AutoSizeGroupBox groupBox14;
		private MyFlowLayoutPanel flowLayoutAllowedWeapons;
		private System.Windows.Forms.ColumnHeader columnHeader3;
		private AutoSizeGroupBox groupBox15;
		private MyFlowLayoutPanel flowLayoutForbiddenWeapons;
		private System.Windows.Forms.CheckBox chkSelectWeapons;
		private System.Windows.Forms.Button button2;
		private MyFlowLayoutPanel flowLayoutNameFlags;
		private MyFlowLayoutPanel testFlowLayoutPanel4;
		private MyFlowLayoutPanel testFlowLayoutPanel3;
		private SortableListView wareView;
		private System.Windows.Forms.LinkLabel chanceDockedLink;
		private SortableListView wingmenView;
		private System.Windows.Forms.ColumnHeader columnHeader6;
		private System.Windows.Forms.LinkLabel jobWingIndexLink;
		private System.Windows.Forms.LinkLabel sectorCoordsLink;
		private ObjectListView weaponsView;
		private System.Windows.Forms.ColumnHeader columnHeader4;
		private MyFlowLayoutPanel testFlowLayoutPanel2;
		private MyFlowLayoutPanel myFlowLayoutPanel1;
		private MyFlowLayoutPanel myFlowLayoutPanel2;
		private System.Windows.Forms.CheckBox chkSpecialTLFlag;
		private System.Windows.Forms.CheckBox chkIsHiddenPirate;
		private AutoSizeGroupBox autoSizeGroupBox1;
		private System.Windows.Forms.CheckBox chkLimitToXUniverseRaces;
		private HorizontalLine horizontalLine2;
		
		#endregion
	}
}
