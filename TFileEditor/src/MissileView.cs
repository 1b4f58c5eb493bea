/*
 * Editor page for missile T files, built on ObjectWithIconView. LoadFile parses the stream with
 * TMissileLoader and keeps the typed list in m_missiles. Creating, deleting and pasting all change
 * that list, and SaveFile writes it back with TMissileWriter. For format version 50 or later,
 * missiles are grouped by subtype. ShowObject fills the property grid, the icon and a panel of
 * flag checkboxes. Each checkbox maps to one bit of the missile's flags, chosen by its position in
 * the panel. Ticking or clearing a box marks the container dirty.
 */
using System;
using System.IO;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;

using GALRALIX.X3E.TObjects;
using GALRALIX.X3E.UI;
using GALRALIX.X3E.ObjectProperties;

namespace GALRALIX.X3E.TFileEditor {
	class MissileView : ObjectWithIconView
	{
		/// <summary>
		/// Hides the base member with a typed view of currentObject; it is only valid when the
		/// current object is a TMissile.
		/// </summary>
		new private TMissile currentMissile
		{
			get { return (TMissile)currentObject; }
		}

		private GALRALIX.X3E.UI.AutoSizeGroupBox flagGroupBox;
		private GALRALIX.X3E.UI.MyFlowLayoutPanel flagsPanel;

		TObjectList<TMissile> m_missiles;

		/// <summary>
		/// InitializeComponent must run first, because it creates flagsPanel, which LoadFlags
		/// fills.
		/// </summary>
		public MissileView()
		{
			InitializeComponent();
			LoadFlags();
		}

		protected override TObjectList<TObject> LoadFile(string fileName, Stream stream)
		{
			var loader = new TMissileLoader();
			m_missiles = loader.Load(stream);
			// Whether the version is 50 or later is passed as both arguments to Init.
			Init(m_missiles.version >= 50, m_missiles.version >= 50);
			return m_missiles.ConvertToTObject();
		}

		protected override bool IsValidIconName(string name)
		{
			if (name == null)
			{
				return false;
			}
			// The prefix test is case-sensitive, so only names beginning exactly with
			// "ICON_MISSILE_" pass.
			return name.StartsWith("ICON_MISSILE_");
		}

		protected override List<GroupingInfo> GetGroupingInfo()
		{
			// Only files of version 50 or later offer subtype grouping; older files get null.
			if (m_missiles.version >= 50)
			{
				return new List<GroupingInfo>() { new GroupingInfo("subtype", "Subtype") };
			}
			return null;
		}

		public override string GetObjectGroup(TObject o, string groupID)
		{
			if (groupID == "subtype")
			{
				return ((TMissile)o).subtype;
			}
			return null;
		}

		protected override void ShowObject()
		{
			var ff = currentMissile;
			propView.Items.Clear();

			ShowObjectBegin(ff);

			AddProperty(PROP_ICON, ff, "icon");

			AddProperty(new ObjectProperty("Scene file", ObjectPropertyType.MultiLine), ff, "sceneFile");

			AddProperty(new ObjectProperty("Speed", TObjectUnits.UNIT_SPEED), ff, "speed");
			AddProperty(new ObjectProperty("Acceleration", TObjectUnits.UNIT_SPEED), ff, "acceleration");

			AddProperty(new ObjectProperty("Damage", ObjectPropertyType.Number), ff, "damage");
			AddProperty(new ObjectProperty("Blast radius", ObjectPropertyType.Number), ff, "blastRadius");

			AddProperty(new ObjectProperty("Lifetime", TObjectUnits.UNIT_TIME), ff, "lifetime");
			AddProperty(new ObjectProperty("Rate of fire", TObjectUnits.UNIT_RATE_OF_FIRE), ff, "fireRate");
			AddProperty(new ObjectProperty("Collision type", ObjectPropertyType.Number), ff, "collisionType");

			AddProperty(new ObjectProperty("Launch sound", ObjectPropertyType.Number), ff, "soundLaunch");
			AddProperty(new ObjectProperty("Ambient sound", ObjectPropertyType.Number), ff, "soundAmbient");
			AddProperty(new ObjectProperty("Explosion sound", ObjectPropertyType.Number), ff, "soundExplosion");
			AddProperty(new ObjectProperty("Sound volume (min)", ObjectPropertyType.Number), ff, "soundVolumeMin");
			AddProperty(new ObjectProperty("Sound volume (max)", ObjectPropertyType.Number), ff, "soundVolumeMax");

			AddProperty(new ObjectProperty("Impact effect", ObjectPropertyType.Number), ff, "effectImpact");
			AddProperty(new ObjectProperty("Explosion effect", ObjectPropertyType.Number), ff, "effectExplosion");
			AddProperty(new ObjectProperty("Trial effect", ObjectPropertyType.Number), ff, "effectTrial");
			AddProperty(new ObjectProperty("Glow effect", ObjectPropertyType.Number), ff, "effectGlow");
			AddProperty(new ObjectProperty("Engine trail", ObjectPropertyType.Number), ff, "engineTrail");

			ShowObjectEnd(ff);

			ShowDescription();
			ShowIcon(ff.icon);
			ShowFlags();

			// Only the width is applied. For example, a panel 500 wide, a group box at left 3, an
			// icon box 64 wide and a right margin of 3 give 500 - 3 - 64 - 3 = 430.
			flagGroupBox.SetBounds(0, 0,
				mainSplitter.Panel1.Width - flagGroupBox.Left - iconBox.Width - flagGroupBox.Margin.Right,
				0, System.Windows.Forms.BoundsSpecified.Width);
		}

		public override void SaveFile(string fileName, Stream stream)
		{
			var writer = new TMissileWriter();
			writer.initialText = m_container.fileStartingComment;
			writer.Write(stream, m_missiles);
		}

		/// <summary>
		/// The new missile takes the list's version, so it matches the other entries and passes the
		/// version check used when pasting.
		/// </summary>
		protected override GALRALIX.X3E.TObjects.TObject CreateNewObject(int where)
		{
			var ff = new TMissile(m_missiles.version);
			m_missiles.Insert(where, ff);
			return ff;
		}

		protected override void DeleteObject(GALRALIX.X3E.TObjects.TObject o)
		{
			m_missiles.Remove((TMissile)o);
		}

		protected override bool OnCanPasteObject(GALRALIX.X3E.TObjects.TObject o)
		{
			// Pasting is allowed only for a missile of the same format version as the loaded file.
			return (o is TMissile && o.version == m_missiles.version);
		}

		protected override GALRALIX.X3E.TObjects.TObject OnPasteObject(GALRALIX.X3E.TObjects.TObject o, int where)
		{
			TMissile dup = o as TMissile;
			m_missiles.Insert(where, dup);
			return dup;
		}

		protected override IList<string> GetPossibleValues(ObjectProperty prop)
		{
			// The subtype property is edited as a choice from the fixed order in
			// WeaponBitMask.MISSILE_SUBTYPE_ORDER.
			if (prop == PROP_SUBTYPE)
			{
				return WeaponBitMask.MISSILE_SUBTYPE_ORDER;
			}
			return base.GetPossibleValues(prop);
		}

		protected override bool ConvertValueToListIndex(ObjectProperty prop, object value, ref int index)
		{
			if (prop == PROP_SUBTYPE)
			{
				// A value that is not in the list gives an index of -1, and the method reports
				// failure.
				index = WeaponBitMask.MISSILE_SUBTYPE_ORDER.IndexOf(Convert.ToString(value));
				return (index >= 0);
			}
			return base.ConvertValueToListIndex(prop, value, ref index);
		}

		protected override object ConvertListIndexToValue(ObjectProperty prop, int index)
		{
			if (prop == PROP_SUBTYPE)
			{
				// The index is used directly, so it must lie within MISSILE_SUBTYPE_ORDER.
				return WeaponBitMask.MISSILE_SUBTYPE_ORDER[index];
			}
			return base.ConvertListIndexToValue(prop, index);
		}

		#region Flags

		/// <summary>
		/// The order of the checkboxes defines the bits: the first is bit 0 (value 1), the fourth
		/// is bit 3 (value 8), and the ninth is bit 8 (value 256).
		/// </summary>
		private void LoadFlags()
		{
			var eventHandler = new EventHandler(this.Flags_CheckedChanged);

			CreateCheckbox(flagsPanel, "No lock required", eventHandler);
			CreateCheckbox(flagsPanel, "Unguided", eventHandler);
			CreateCheckbox(flagsPanel, "Fragmentation", eventHandler);
			CreateCheckbox(flagsPanel, "Heatseeker", eventHandler);
			CreateCheckbox(flagsPanel, "Multi warhead", eventHandler);
			CreateCheckbox(flagsPanel, "Proximity fuse", eventHandler);
			CreateCheckbox(flagsPanel, "Manually detonated", eventHandler);
			CreateCheckbox(flagsPanel, "Firestorm", eventHandler);
			CreateCheckbox(flagsPanel, "Manually guided", eventHandler);
		}

		private CheckBox CreateCheckbox(Control container, string name, EventHandler checkHandler)
		{
			var checkBox = new CheckBox();
			checkBox.Text = name;
			checkBox.AutoSize = true;
			checkBox.CheckedChanged += checkHandler;
			container.Controls.Add(checkBox);
			return checkBox;
		}

		private void flagGroupBox_Resize(object sender, EventArgs e)
		{
			MyResize();
		}

		/// <summary>
		/// The property view takes the first panel's full width and all the height above the flag
		/// group box. The group box then sits one top margin below the view, and the icon box is
		/// lined up with the group box's top.
		/// </summary>
		private void MyResize()
		{
			propView.Size = new Size(
				mainSplitter.Panel1.Width,
				mainSplitter.Panel1.Height - propView.Top - flagGroupBox.Height - flagGroupBox.Margin.Vertical);

			flagGroupBox.Location = new Point(
				flagGroupBox.Left, propView.Top + propView.Height + flagGroupBox.Margin.Top);

			iconBox.SetBounds(0, flagGroupBox.Top, 0, 0, System.Windows.Forms.BoundsSpecified.Y);
		}

		private void mainSplitter_Panel1_Resize(object sender, EventArgs e)
		{
			MyResize();
		}

		/// <summary>
		/// Walks the checkboxes in panel order with a doubling mask. For example, flags = 5 ticks
		/// the first and third boxes. m_loadingFlags stops these programmatic changes from writing
		/// back to the missile or marking the file dirty.
		/// </summary>
		private void ShowFlags()
		{
			m_loadingFlags = true;
			int flag = 1;
			foreach (CheckBox checkBox in flagsPanel.Controls)
			{
				checkBox.Checked = (currentMissile.flags & flag) > 0;
				flag <<= 1;
			}
			m_loadingFlags = false;
		}

		bool m_loadingFlags;

		private void Flags_CheckedChanged(object sender, EventArgs e)
		{
			if (m_loadingFlags)
			{
				return;
			}
			var checkBox = (CheckBox)sender;
			// The checkbox's position in the panel is its bit number; "Heatseeker" at index 3 sets
			// or clears value 8.
			int index = flagsPanel.Controls.IndexOf(checkBox);
			if (checkBox.Checked)
			{
				currentMissile.flags |= (1 << index);
			}
			else
			{
				currentMissile.flags &= ~(1 << index);
			}
			m_container.dirty = true;
		}

		#endregion

		#region Designer code

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Adds the flag group box and its flow panel to the splitter's first panel. Both the
		/// panel's and the group box's Resize events are wired to MyResize, so the layout is
		/// recalculated when either one changes size.
		/// </summary>
		private void InitializeComponent()
		{
			this.flagGroupBox = new GALRALIX.X3E.UI.AutoSizeGroupBox();
			this.flagsPanel = new GALRALIX.X3E.UI.MyFlowLayoutPanel();
			((System.ComponentModel.ISupportInitialize)(this.iconBox)).BeginInit();
			this.mainSplitter.Panel1.SuspendLayout();
			this.mainSplitter.SuspendLayout();
			this.flagGroupBox.SuspendLayout();
			this.SuspendLayout();
			// 
			// propView
			// 
			this.propView.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)));
			// 
			// mainSplitter.Panel1
			// 
			this.mainSplitter.Panel1.Controls.Add(this.flagGroupBox);
			this.mainSplitter.Panel1.Resize += new System.EventHandler(this.mainSplitter_Panel1_Resize);
			// 
			// flagGroupBox
			// 
			this.flagGroupBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.flagGroupBox.AutoSize = true;
			this.flagGroupBox.Controls.Add(this.flagsPanel);
			this.flagGroupBox.Location = new System.Drawing.Point(3, 204);
			this.flagGroupBox.Name = "flagGroupBox";
			this.flagGroupBox.Size = new System.Drawing.Size(400, 32);
			this.flagGroupBox.TabIndex = 3;
			this.flagGroupBox.TabStop = false;
			this.flagGroupBox.Text = "Flags";
			this.flagGroupBox.Resize += new System.EventHandler(this.flagGroupBox_Resize);
			// 
			// flagsPanel
			// 
			this.flagsPanel.AutoSize = true;
			this.flagsPanel.Dock = System.Windows.Forms.DockStyle.Top;
			this.flagsPanel.Location = new System.Drawing.Point(3, 16);
			this.flagsPanel.MinimumSize = new System.Drawing.Size(0, 10);
			this.flagsPanel.Name = "flagsPanel";
			this.flagsPanel.Size = new System.Drawing.Size(394, 10);
			this.flagsPanel.TabIndex = 0;
			// 
			// MissileView
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Name = "MissileView";
			((System.ComponentModel.ISupportInitialize)(this.iconBox)).EndInit();
			this.mainSplitter.Panel1.ResumeLayout(false);
			this.mainSplitter.Panel1.PerformLayout();
			this.mainSplitter.ResumeLayout(false);
			this.flagGroupBox.ResumeLayout(false);
			this.flagGroupBox.PerformLayout();
			this.ResumeLayout(false);
		}

		#endregion
	}
}
