/*
 * Provides an editor plugin view for particle effect files. Open loads the file into a list of
 * generators that the host shows, and selecting one fills this view with its comment, description
 * ID and emitters. Selecting an emitter in the left list rebuilds the property list on the right,
 * split into fixed static fields and the emitter's dynamic properties, and sets the 2D and trail
 * checkboxes. Edits, flag toggles, and emitter or property additions and removals write straight
 * into the loaded objects and mark the editor dirty. SaveFile writes the same list back with a
 * header naming the editor and plugin.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using GALRALIX.UI;
using GALRALIX.X2Core;
using GALRALIX.X2Core.X2FD;
using GALRALIX.X3E;
using Exception = System.Exception;
using GALRALIX.X3E.ObjectProperties;

namespace GALRALIX.X3E.EffectEditor {
	internal partial class ParticleView : ViewBase, IPlugin {
		#region CONSTANTS

		/// <summary>
		/// Shared error thrown by ParseUV for any malformed UV text, so checking and applying a UV
		/// edit report the same message.
		/// </summary>
		private static readonly Exception UV_EXCEPTION = new ApplicationException("Invalid UV coordinates format.\n\nFormat is <u>; <v>\nComponents are floats.");

		/// <summary>
		/// UV and direction are shown as semicolon-separated text rather than numbers, so edits to
		/// these three properties come back as strings and are parsed in PropertyChanged.
		/// </summary>
		private static readonly ObjectProperty PROP_UV1 = new ObjectProperty("UV begin", ObjectPropertyType.String);
		private static readonly ObjectProperty PROP_UV2 = new ObjectProperty("UV end", ObjectPropertyType.String);
		private static readonly ObjectProperty PROP_DIRECTION = new ObjectProperty("Direction vector", ObjectPropertyType.String);
		private static ObjectProperty PROP_COMMENT = new ObjectProperty("Comment", ObjectPropertyType.String);
		private static ObjectProperty PROP_DESC_ID = new ObjectProperty("Description ID", ObjectPropertyType.Integer);

		#endregion

		#region VARIABLES

		/// <summary>
		/// Every generator of the opened file; Open sets it, and SaveFile, PasteObject,
		/// CreateNewObject and DeleteObject work on it.
		/// </summary>
		private ParticleList m_particles = null;
		/// <summary>
		/// Generator currently shown; its emitters fill the emitter list.
		/// </summary>
		private ParticleGenerator m_particle;

		/// <summary>
		/// True only while ShowParticle fills the controls, so the checkbox handlers ignore changes
		/// made by code then.
		/// </summary>
		private bool m_init = false;

        private ParticleEmitter m_selectedEmitter = null;

		#endregion

		#region PROPERTIES

		/// <summary>
		/// Each assignment, null included, rebuilds the property list and checkboxes through
		/// ShowEmitter; null leaves the property list empty.
		/// </summary>
		private ParticleEmitter selectedEmitter {
			get {
				return this.m_selectedEmitter;
			}
			set {
				this.m_selectedEmitter = value;
				this.ShowEmitter(value);
			}
		}

		#endregion

		#region CONSTRUCTOR

		public ParticleView() {
			this.InitializeComponent();
			if (Type.GetType("Mono.Runtime") != null) // Mono draws no text when the padding leaves less than a line
				this.descLink.Padding = this.descIDLink.Padding = Padding.Empty;

			this.emitterView.traits    = new EmitterTraits();

			this.AssignIcons();
		}

		#endregion

		#region IPlugin Members

		void IPlugin.Init(IPluginAmbient editor) {
			this.Init(editor);
		}

		/// <summary>
		/// Replaces m_particles with the loaded file, so later saves and object operations act on
		/// this new list.
		/// </summary>
		ObjectList IPlugin.Open(string fileName) {
			ParticleLoader loader = new ParticleLoader();
			m_particles = loader.Load(fileName);

			return ObjectList.Create(
				ObjectList.Flags.autoIndex,
				m_particles.ConvertAll<object>(delegate(ParticleGenerator p) { return p; })
			);
		}

		void IPlugin.OnObjectSelected(object o) {
			this.ShowParticle(o as ParticleGenerator);
		}

		void IPlugin.SaveFile(File file) {
			using(ParticleWriter writer = new ParticleWriter())
			{
				writer.initialText = string.Format(
					"// Created with {0} ({1})\r\n// Plugin {2} ({3})",
					m_container.editor.editor.pluginName,
					m_container.editor.editor.pluginVersion,
					m_container.editor.plugin.pluginName,
					m_container.editor.plugin.pluginVersion
				);

				writer.Write(file, m_particles);
			}
		}

		bool IPlugin.CanOpenFile(string file) {
			// Case-insensitive substring test on the whole path, e.g. "Effects/Particles.txt" is
			// accepted.
			return file.ToLower().Contains("particle");
		}

		#endregion

		#region EVENT HANDLERS

		// If view is resized
		private void OnViewResize(object sender, EventArgs a) {
			// Column 1 fills the width left after column 0 less a 25 pixel margin, e.g. 499 - 150
			// - 25 = 324.
			ListView view = (ListView)sender;
			view.Columns[1].Width = view.Width - view.Columns[0].Width - 25;
		}

		#endregion

		#region PARTICLES

		private void ShowParticle(ParticleGenerator particle) {
			m_init = true;

			m_particle = particle;

			this.descLink.Text = string.Format("{0}: {1}", PROP_COMMENT.name, particle.comment);
			this.descIDLink.Text = string.Format("{0}: {1}", PROP_DESC_ID.name, particle.descriptionID);
			// Only the label prefix is clickable: "Comment:" is 8 characters and "Description ID:"
			// is 15, matching the property names formatted above.
			this.descLink.LinkArea = new LinkArea(0, 8);
			this.descIDLink.LinkArea = new LinkArea(0, 15);

			// Reloads the emitter list and selects its first row; selecting a row updates
			// selectedEmitter through emitterView_SelectedIndexChanged.
			this.ShowEmitters();

			m_init = false;
		}

		#endregion

		#region EMITTERS

		private void ShowEmitters() {
			this.ShowEmitters(0);
		}

		private void ShowEmitters(int oldIndex) {
			this.emitterView.Load(m_particle.emitters);

			// Clamps the requested row into range: with 3 emitters, 5 becomes 2; with none, -1
			// becomes 0 and nothing is selected.
			if(oldIndex >= this.emitterView.Items.Count) {
				oldIndex = this.emitterView.Items.Count - 1;
			}
			if(oldIndex < 0) {
				oldIndex = 0;
			}

			if(oldIndex < this.emitterView.Items.Count) {
				this.emitterView.Items[oldIndex].Focused	= true;
				this.emitterView.Items[oldIndex].Selected	= true;
				this.emitterView.Items[oldIndex].EnsureVisible();
			}

			// With no rows nothing was selected above, so the property view and checkboxes are
			// cleared by setting the selection to null here.
			if(this.emitterView.Items.Count == 0) {
				this.selectedEmitter					= null;
			}
		}

		private void ShowEmitter(ParticleEmitter emitter) {
			this.ShowEmitterProperties(emitter);

			if(emitter == null) {
				return;
			}

			// Bit tests on the flags value; each checkbox reflects one flag on its own.
			this.chkFlag2d.Checked						= (emitter.flags & ParticleEmitter.Flags.twoDimensional) > 0;
			this.chkFlagTrail.Checked					= (emitter.flags & ParticleEmitter.Flags.trail) > 0;
		}

		private void ShowEmitterProperties(ParticleEmitter emitter) {
			// -1 means keep whichever row was selected before the rebuild.
			this.ShowEmitterProperties(emitter,-1);
		}

		private void ShowEmitterProperties(ParticleEmitter emitter, int newIndex) {
			// Remember the selected row before Items.Clear discards it.
			int oldIndex = this.emitterPropView.SelectedItems.Count > 0 ? this.emitterPropView.SelectedItems[0].Index : 0;

			this.emitterPropView.Items.Clear();

			// With no emitter the list stays empty and no groups are added.
			if(emitter == null) {
				return;
			}

			this.emitterPropView.Groups.Add("static","Static properties");
			this.emitterPropView.Groups.Add("dynamic","Dynamic properties");

			this.AddProperty(this.emitterPropView,"static","Material ID",	ObjectPropertyType.Integer,emitter,			"materialID"		);
			this.AddProperty(this.emitterPropView,"static",PROP_UV1,					string.Format("{0}; {1}",	emitter.uv1.u,		emitter.uv1.v));
			this.AddProperty(this.emitterPropView,"static",PROP_UV2,					string.Format("{0}; {1}",	emitter.uv2.u,		emitter.uv2.v));
			this.AddProperty(this.emitterPropView,"static","Density",		ObjectPropertyType.Real,	emitter,			"density"			);
			this.AddProperty(this.emitterPropView,"static","Random variation", ObjectPropertyType.Real,	emitter,			"randomVariation"	);
			this.AddProperty(this.emitterPropView,"static",PROP_DIRECTION,			string.Format("{0}; {1}; {2}",emitter.direction.x,emitter.direction.y,emitter.direction.z));
			this.AddProperty(this.emitterPropView,"static","Speed min",		ObjectPropertyType.Integer,	emitter,			"speedMin"			);
			this.AddProperty(this.emitterPropView,"static","Speed max",		ObjectPropertyType.Integer,	emitter,			"speedMax"			);
			this.AddProperty(this.emitterPropView,"static","Lifetime",		ObjectPropertyType.Integer,	emitter,			"lifetime"			);
			this.AddProperty(this.emitterPropView,"static","Size min",		ObjectPropertyType.Integer,	emitter,			"sizeMin"			);
			this.AddProperty(this.emitterPropView,"static","Size max",		ObjectPropertyType.Integer,	emitter,			"sizeMax"			);

			foreach(ParticleEmitter.Property prop in emitter.properties.Values) {
				// Dynamic rows take their shown name and value type from the stored property name
				// and edit its value member; the row's ObjectValue tag points to the property so
				// it can be found for selection and deletion.
				ListViewItem item = AddProperty(this.emitterPropView,"dynamic",DynamicProperties.GetNicePropertyName(prop.name),DynamicProperties.GetValueTypeFromName(prop.name),prop,"value");
				((ObjectValue)item.Tag).tag = prop;
			}

			// Same clamping as ShowEmitters, e.g. row 12 previously selected with 10 rows now
			// selects row 9.
			if(newIndex < 0) {
				newIndex = oldIndex;
			}

			if(newIndex >= this.emitterPropView.Items.Count) {
				newIndex = this.emitterPropView.Items.Count - 1;
			}
			if(newIndex < 0) {
				newIndex = 0;
			}

			if(newIndex < this.emitterPropView.Items.Count) {
				this.emitterPropView.Items[newIndex].Selected = true;
				this.emitterPropView.Items[newIndex].Focused = true;
				this.emitterPropView.Items[newIndex].EnsureVisible();
			}
		}

		private void emitterView_Resize(object sender, EventArgs e) {
			// Keeps the single Emitter column as wide as the list less 10 pixels.
			this.emitterView.Columns[0].Width = this.emitterView.Width - 10;
		}

		#endregion

		#region PROPERTIES

		private void emitterPropView_ItemActivate(object sender, EventArgs e) {
			this.EditProperty();
		}

		private ObjectValue selectedEmitterProperty {
			get {
				// Each property row's Tag is the ObjectValue created when the row was added.
				return (this.emitterPropView.SelectedItems.Count > 0) ? (ObjectValue)this.emitterPropView.SelectedItems[0].Tag : null;
			}
		}

		private void EditProperty() {
			if(this.selectedEmitterProperty != null) {
				this.EditProperty(this.selectedEmitterProperty);
			}
		}

		/// <summary>
		/// Direction and UV edits arrive as text and are parsed into the selected emitter before
		/// the base handler runs. Comment and description ID belong to the generator, so the host
		/// is told that object changed; any other edit redisplays the emitter so the list shows the
		/// stored values.
		/// </summary>
		protected override void PropertyChanged(ObjectValue val) {
			if(val == PROP_DIRECTION) {
				selectedEmitter.direction = ParseVector(Convert.ToString(val.value));
			}
			else if(val == PROP_UV1) {
				selectedEmitter.uv1 = ParseUV(Convert.ToString(val.value));
			}
			else if(val == PROP_UV2) {
				selectedEmitter.uv2 = ParseUV(Convert.ToString(val.value));
			}

			base.PropertyChanged(val);

			if(val == PROP_DESC_ID || val == PROP_COMMENT) {
				this.m_container.ObjectChanged(m_particle);
			}
			else {
				this.ShowEmitter(selectedEmitter);
			}
		}

		protected override void OnCheckValue(ObjectProperty property, object value) {
			// Parses only so that bad text throws; the result is discarded.
			if(property == PROP_DIRECTION) {
				this.ParseVector(Convert.ToString(value));
			}
			else if(property == PROP_UV1 || property == PROP_UV2) {
				this.ParseUV(Convert.ToString(value));
			}
		}

		/// <summary>
		/// Accepts exactly two semicolon-separated numeric parts, e.g. "0.5; 0.25" gives u 0.5 and
		/// v 0.25; null, "0.5" or "1;2;3" throw UV_EXCEPTION.
		/// </summary>
		private UVCoordinates ParseUV(string val) {
			if(val == null) {
				throw UV_EXCEPTION;
			}

			String[] splits = val.Split(';');
			if(splits.Length != 2) {
				throw UV_EXCEPTION;
			}

			for(int i=0;i<2;++i) {
				if(!Conversion.IsNumeric(splits[i])) {
					throw UV_EXCEPTION;
				}
			}

			// Convert.ToSingle reads the numbers with the current culture's format.
			return new UVCoordinates(Convert.ToSingle(splits[0]),Convert.ToSingle(splits[1]));
		}

		private new Vector3 ParseVector(string val) {
			// Hides the base parser so each direction checked or stored here is passed through
			// Normalize.
			return base.ParseVector(val).Normalize();
		}

		private void descLink_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e) {
			// Edits the generator's comment through the same property editor as the list rows.
			this.EditProperty(new ObjectValue(PROP_COMMENT,this.m_particle,"comment"));
		}

		private void descIDLink_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e) {
			this.EditProperty(new ObjectValue(PROP_DESC_ID,this.m_particle,"descriptionID"));
		}

		private void chkFlag2d_CheckedChanged(object sender, EventArgs e) {
			// Skips changes made while ShowParticle loads; with no emitter selected there is
			// nothing to write.
			if(m_init || selectedEmitter == null) {
				return;
			}

			if(chkFlag2d.Checked) {
				// Sets or clears only this bit, leaving the other flags as they are.
				selectedEmitter.flags |= ParticleEmitter.Flags.twoDimensional;
			}
			else {
				selectedEmitter.flags &= ~ParticleEmitter.Flags.twoDimensional;
			}

			m_container.editor.dirty = true;
		}

		private void chkFlagTrail_CheckedChanged(object sender, EventArgs e) {
			if(m_init || selectedEmitter == null) {
				return;
			}

			if(chkFlagTrail.Checked) {
				selectedEmitter.flags |= ParticleEmitter.Flags.trail;
			}
			else {
				selectedEmitter.flags &= ~ParticleEmitter.Flags.trail;
			}

			m_container.editor.dirty = true;
		}

		private void editPropToolStripMenuItem_Click(object sender, EventArgs e) {
			this.EditProperty();
		}

		private void newPropToolStripMenuItem_Click(object sender, EventArgs e) {
			this.AddProperty();
		}

		private void deletePropToolStripMenuItem_Click(object sender, EventArgs e) {
			this.RemoveProperty();
		}

		private void AddProperty() {
			if(selectedEmitter == null) {
				return;
			}

			NewDynamicPropertyEdit dlg = new NewDynamicPropertyEdit();
			if(dlg.ShowDialog(this,selectedEmitter) != DialogResult.OK) {
				return;
			}

			// Add new property and show it then
			selectedEmitter.properties.Add(dlg.createdProperty.name,dlg.createdProperty);
			this.ShowEmitterProperties(selectedEmitter);

			// The rebuild reselects the previous row, so the new property's row is found by its
			// tag and selected instead.
			foreach(ListViewItem item in this.emitterPropView.Items) {
				if(((ObjectValue)item.Tag).tag == dlg.createdProperty) {
					item.Selected = true;
					item.Focused  = true;
					item.EnsureVisible();
					break;
				}
			}
			
			m_container.editor.dirty			= true;
		}

		private ParticleEmitter.Property selectedDynamicProperty {
			get {
				ObjectValue val = selectedEmitterProperty;
				// Static rows carry no tag, so this is null for them and they cannot be deleted.
				return (val != null) && (val.tag != null) ? (ParticleEmitter.Property)val.tag : null;
			}
		}

		private void RemoveProperty() {
			ParticleEmitter.Property prop = selectedDynamicProperty;
			if(prop == null) {
				return;
			}

			// Anything but Yes leaves the property in place.
			if(MessageBox.Show(this,String.Format("Do you really want to remove property '{0}'?",prop.name),m_container.editor.plugin.pluginName,MessageBoxButtons.YesNo,MessageBoxIcon.Question) != DialogResult.Yes) {
				return;
			}

			selectedEmitter.properties.Remove(prop.name);

			m_container.editor.dirty = true;

			// SelectedIndices[0] is read before the rebuild clears the list, so the row now at the
			// deleted position is selected, or the last row if the deleted one was last.
			ShowEmitterProperties(selectedEmitter,this.emitterPropView.SelectedIndices[0]);
		}

		private void propertiesContextMenu_Opening(object sender, CancelEventArgs e) {
			// Delete needs a dynamic property row; new and edit need only a selected emitter.
			this.deletePropToolStripMenuItem.Enabled	= this.selectedDynamicProperty != null;
			this.newPropToolStripMenuItem.Enabled		= this.selectedEmitter != null;
			this.editPropToolStripMenuItem.Enabled		= this.selectedEmitter != null;
		}

		private void emitterPropView_KeyDown(object sender, KeyEventArgs e) {
			switch(e.KeyCode) {
				case Keys.Delete:
					this.RemoveProperty();
					break;

				case Keys.Insert:
					this.AddProperty();
					break;
			}
		}

		#endregion

		#region EMITTERS

		private void NewEmitter() {
			ParticleEmitter emitter = new ParticleEmitter();
			// Index equals the count before adding, so with 3 emitters the new one gets index 3
			// and is shown as "4".
			emitter.index = m_particle.emitters.Count;
			// New emitters point along negative Z.
			emitter.direction = new Vector3(0,0,-1);
			m_particle.emitters.Add(emitter);

			// Selecting the new row lets the selection handler make it the current emitter.
			ListViewItem item = emitterView.Items.Add(emitter);
			item.Selected = true;
			item.Focused = true;
			item.EnsureVisible();

			m_container.editor.dirty = true;
		}

		private void RemoveEmitter() {
			if(selectedEmitter == null) {
				return;
			}

			// The prompt shows the one-based emitter number, as the list does.
			if(MessageBox.Show(this,String.Format("Do you really want to remove the emitter {0}?",selectedEmitter.index + 1),this.m_container.editor.plugin.pluginName,MessageBoxButtons.YesNo,MessageBoxIcon.Question) != DialogResult.Yes) {
				return;
			}

			// delete it then
			this.m_particle.emitters.Remove(selectedEmitter);

			// re-index other emitters
			int index = 0;
			// Renumbers from 0 so indexes stay contiguous, e.g. removing index 1 of 0, 1, 2 leaves
			// the former 2 as 1.
			foreach(ParticleEmitter emitter in m_particle.emitters) {
				emitter.index = index++;
			}

			m_container.editor.dirty = true;

			// The removed emitter keeps its old index, so the row now at its position is selected,
			// e.g. removing index 1 selects the former index 2; removing the last selects the new
			// last row.
			ShowEmitters(selectedEmitter.index);
		}

		private void newEmitterToolStripMenuItem_Click(object sender, EventArgs e) {
			this.NewEmitter();
		}

		private void deleteEmitterToolStripMenuItem_Click(object sender, EventArgs e) {
			this.RemoveEmitter();
		}

		private void emitterView_KeyDown(object sender, KeyEventArgs e) {
			switch(e.KeyCode) {
				case Keys.Insert:
					this.NewEmitter();
					break;

				case Keys.Delete:
					this.RemoveEmitter();
					break;
			}
		}

		private void emitterView_SelectedIndexChanged(object sender, EventArgs e) {
			// Each row's Tag is the emitter it shows.
			this.selectedEmitter = this.emitterView.SelectedItems.Count > 0 ? (ParticleEmitter)this.emitterView.SelectedItems[0].Tag : null;
		}

		private void emitterContextMenu_Opening(object sender, CancelEventArgs e) {
			this.deleteEmitterToolStripMenuItem.Enabled	= this.selectedEmitter != null;
			this.copyEmitterToolStripMenuItem.Enabled	= this.selectedEmitter != null;

			object obj = m_container.editor.clipboard.GetObject();
			this.pasteEmitterToolStripMenuItem.Enabled	= obj != null && obj is ParticleEmitter;
		}

		private void copyEmitterToolStripMenuItem_Click(object sender, EventArgs e) {
			if(this.selectedEmitter != null) {
				// Stores a clone, so later edits to the selected emitter do not change the
				// clipboard copy.
				this.m_container.editor.clipboard.SetObject(this.selectedEmitter.Clone());
			}
		}

		private void pasteEmitterToolStripMenuItem_Click(object sender, EventArgs e) {
			this.PasteEmitter();
		}

		private void PasteEmitter() {
			ParticleEmitter emitter = m_container.editor.clipboard.GetObject() as ParticleEmitter;
			// clone it then
			emitter = emitter.Clone();
			if(emitter == null) {
				return;
			}

			// Appended at the end and numbered the same way as in NewEmitter.
			emitter.index = m_particle.emitters.Count;
			m_particle.emitters.Add(emitter);

			ListViewItem item = emitterView.Items.Add(emitter);
			item.Selected = true;
			item.Focused = true;
			item.EnsureVisible();

			m_container.editor.dirty = true;
		}

		#endregion

		#region IPlugin Members

		bool IPlugin.CanPasteObject(object obj) {
			return obj != null && obj is ParticleGenerator;
		}

		void IPlugin.PasteObject(object o, int where) {
			ParticleGenerator item = o as ParticleGenerator;
			if(item == null) {
				throw new ApplicationException("Attempted to paste invalid object type.");
			}

			// Inserted at the position the host passes in.
			m_particles.Insert(where,item);
		}

		object IPlugin.CreateNewObject(int where) {
			ParticleGenerator particle = new ParticleGenerator();
			// A new generator starts with one emitter that has only the 2D flag set.
			particle.emitters.Add(new ParticleEmitter());
			particle.emitters[0].flags = ParticleEmitter.Flags.twoDimensional;

			m_particles.Insert(where,particle);

			return particle;
		}

		void IPlugin.DeleteObject(object o) {
			ParticleGenerator item = o as ParticleGenerator;

			this.m_particles.Remove(item);
		}

		#endregion

		#region EmitterTraits

		private class EmitterTraits : ObjectListViewTraits<ParticleEmitter> {
			public override void UpdateListItem(ListViewItem item, ParticleEmitter o) {
				// Rows show the one-based emitter number, e.g. index 0 is shown as "1".
				item.Text = (o.index + 1).ToString();
			}
		};

		#endregion

		private void addToolStripButton_Click(object sender, EventArgs e) {
			this.NewEmitter();
		}

		private void removeToolStripButton_Click(object sender, EventArgs e) {
			this.RemoveEmitter();
		}

		private void AssignIcons() {
			// Emitter menu items get 16x16 icons from resources; the property menu's new and
			// delete items reuse the same images.
			Size iconSize = new Size(16, 16);
			newEmitterToolStripMenuItem.Image = Resources.NewDocument.ToImage(iconSize);
			copyEmitterToolStripMenuItem.Image = Resources.Copy.ToImage(iconSize);
			pasteEmitterToolStripMenuItem.Image = Resources.Paste.ToImage(iconSize);
			deleteEmitterToolStripMenuItem.Image = Resources.Delete.ToImage(iconSize);

			// Properties
			newPropToolStripMenuItem.Image = newEmitterToolStripMenuItem.Image;
			deletePropToolStripMenuItem.Image = deleteEmitterToolStripMenuItem.Image;
		}

		#region IPlugin Members


		UiInfo IPlugin.GetUIInfo()
		{
			return null;
		}

		#endregion
	}
}
