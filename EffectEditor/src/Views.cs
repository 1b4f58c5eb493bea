/*
 * Base user control for editor views. It keeps the plugin host passed to Init, builds Name/Value
 * list views whose rows carry an ObjectValue in Tag, and opens a property dialog when a row is
 * activated. When an edit changes a value, PropertyChanged marks the editor dirty; each flag check
 * box toggle does the same. As IPropertyResolver it offers no value lists or conversions and
 * passes value checks to the overridable OnCheckValue. Init must run before editing, toggling
 * flags or reading fileComment, because all of them read m_container.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;

using GALRALIX.X3E.TObjects;
using GALRALIX;
using GALRALIX.X3E.ObjectProperties;

namespace GALRALIX.X3E.EffectEditor
{
	class ViewBase : UserControl, IPropertyResolver
	{
		protected IPluginAmbient m_container;
	
		/// <summary>
		/// A single shared instance is thrown for every malformed vector input, so its message must
		/// stay generic.
		/// </summary>
		static readonly ApplicationException VECTOR_EXCEPTION = new ApplicationException("Invalid vector format.\n\nFormat is <x>; <y>; <z>\nComponents are floats.");

		public ViewBase()
		{
		}
		
		protected void Init(IPluginAmbient editor)
		{
			m_container = editor;
		}
		
		/// <summary>
		/// These resolver members return null or false, meaning no list of choices and no
		/// conversion for any property.
		/// </summary>
		IList<string> IPropertyResolver.GetPossibleValues(ObjectProperty prop)
		{
			return null;
		}
		
		object IPropertyResolver.ConvertValueToFriendly(ObjectProperty prop, string value)
		{
			return null;
		}
		
		object IPropertyResolver.ConvertFriendlyToValue(ObjectProperty prop, string value)
		{
			return null;
		}
		
		bool IPropertyResolver.ConvertValueToListIndex(ObjectProperty prop, object value, ref int index)
		{
			return false;
		}
		
		object IPropertyResolver.ConvertListIndexToValue(ObjectProperty prop, int index)
		{
			return null;
		}
		
		/// <summary>
		/// The interface check is routed to a virtual hook so derived views can add validation
		/// without reimplementing the interface.
		/// </summary>
		void IPropertyResolver.CheckValue(ObjectProperty property, object value)
		{
			OnCheckValue(property, value);
		}
		
		protected virtual void OnCheckValue(ObjectProperty property, object value)
		{
		}
		
		protected void AddProperty(ListView view, string name, ObjectPropertyType type, object obj, string property)
		{
			ObjectValue v = new ObjectValue(new ObjectProperty(name, type), obj, property);
			AddProperty(view, v, null);
		}
		
		protected ListViewItem AddProperty(ListView view, string groupName, string name, ObjectPropertyType type, object obj, string property)
		{
			ObjectValue v = new ObjectValue(new ObjectProperty(name, type), obj, property);
			return AddProperty(view, v, groupName);
		}

		protected void AddProperty(ListView view, string name, ObjectPropertyType type, object obj)
		{
			ObjectValue v = new ObjectValue(new ObjectProperty(name, type), obj);
			AddProperty(view, v, null);
		}
		
		protected void AddProperty(ListView view, string groupName, string name, ObjectPropertyType type, object obj)
		{
			ObjectValue v = new ObjectValue(new ObjectProperty(name, type), obj);
			AddProperty(view, v, groupName);
		}

		protected void AddProperty(ListView view, string groupName, ObjectProperty prop, object obj)
		{
			ObjectValue v = new ObjectValue(prop, obj);
			AddProperty(view, v, groupName);
		}
		
		protected void AddProperty(ListView view, string groupName, ObjectProperty prop, object obj, string propName)
		{
			ObjectValue v = new ObjectValue(prop, obj, propName);
			AddProperty(view, v, groupName);
		}
		
		/// <summary>
		/// All the public overloads end here. The value column is filled once from
		/// Convert.ToString, and Tag keeps the ObjectValue so EditProperty can recover it from the
		/// row.
		/// </summary>
		ListViewItem AddProperty(ListView view, ObjectValue val, string groupName)
		{
			ListViewItem item = new ListViewItem();
			item.Text = val.name;
			item.SubItems.Add(Convert.ToString(val.value));
			item.Tag = val;
			item.Group = view.Groups[groupName];
			view.Items.Add(item);
			return item;
		}
		
		protected virtual void EditProperty(ObjectValue val)
		{
			if(val.type == ObjectPropertyType.ReadOnly)
			{
				MessageBox.Show(this, "Property is read-only.", m_container.editor.plugin.pluginName, MessageBoxButtons.OK, MessageBoxIcon.Information);
				return;
			}
			
			// The old value is taken before the dialog runs and compared after OK, so a dialog
			// that writes into val but leaves the value unchanged (for example 1.5 to 1.5) does
			// not dirty the editor.
			Object value = val.value;
			PropertyEditDialog dlg = new PropertyEditDialog();
			if(dlg.EditValue(this, this, val) != DialogResult.OK)
				return;

			// The static Object.Equals also handles null on either side.
			if(Object.Equals(val.value, value))
				return;				
								
			PropertyChanged(val);
		}
		
		protected virtual void PropertyChanged(ObjectValue val)
		{
			m_container.editor.dirty = true;
		}

		protected string fileComment
		{
			get
			{
				// This yields two comment lines joined by CRLF, naming and versioning the host
				// editor and then the plugin.
				return string.Format("// Created with {0} ({1})\r\n// Plugin {2} ({3})",
					m_container.editor.editor.pluginName, m_container.editor.editor.pluginVersion,
					m_container.editor.plugin.pluginName, m_container.editor.plugin.pluginVersion);
			}
		}

		// A Name/Value list; double click or Enter edits the property.
		protected ListView CreatePropertyList()
		{
			ListView view = new ListView();
			view.View = View.Details;
			view.FullRowSelect = true;
			view.HideSelection = false;
			view.MultiSelect = false;
			view.Dock = DockStyle.Fill;
			view.Columns.Add("Name", 150);
			view.Columns.Add("Value", 200);
			// With MultiSelect off, SelectedItems[0] is the row that was activated.
			view.ItemActivate += delegate { EditProperty((ObjectValue)view.SelectedItems[0].Tag); };
			return view;
		}

		protected Dummy.FlagLayoutPanel CreateFlagPanel(Control parent, string title)
		{
			GroupBox box = new GroupBox();
			box.Text = title;
			box.Dock = DockStyle.Bottom;
			box.Height = 100;
			// The flag panel sizes itself inside a fill-docked, auto-scrolling panel, so many
			// flags scroll within the fixed 100-pixel group box.
			Panel scroll = new Panel();
			scroll.Dock = DockStyle.Fill;
			scroll.AutoScroll = true;
			Dummy.FlagLayoutPanel flags = new Dummy.FlagLayoutPanel();
			flags.AutoSize = true;
			scroll.Controls.Add(flags);
			box.Controls.Add(scroll);
			parent.Controls.Add(box);
			return flags;
		}

		// One check box per flag name; a click sets or clears the flag.
		protected void ShowFlags(Control panel, IEnumerable<string> names, Predicate<string> isSet, Action<string, bool> setFlag)
		{
			// Existing boxes are removed first so that repeated calls show only the current names.
			panel.SuspendLayout();
			panel.Controls.Clear();
			foreach (string name in names)
			{
				CheckBox box = new CheckBox();
				box.Text = name;
				box.AutoSize = true;
				// Checked is set before the handler is attached, so the initial state does not
				// call setFlag or mark the editor dirty.
				box.Checked = isSet(name);
				box.CheckedChanged += delegate
				{
					setFlag(name, box.Checked);
					m_container.editor.dirty = true;
				};
				panel.Controls.Add(box);
			}
			panel.ResumeLayout();
		}
		
		protected Vector3 ParseVector(string val)
		{
			if(val == null)
				throw VECTOR_EXCEPTION;
			// For example, "1;2.5;-3" splits into three parts that become Vector3(1, 2.5, -3),
			// while "1;2" fails the count check. Convert.ToSingle parses each part with the
			// current culture.
			string[] values = val.Split(';');
			if(values.Length != 3)
				throw VECTOR_EXCEPTION;
			for(int i = 0; i < 3; ++i)
			{
				if(!GALRALIX.Conversion.IsNumeric(values[i]))
					throw VECTOR_EXCEPTION;
			}
			return new Vector3(Convert.ToSingle(values[0]), Convert.ToSingle(values[1]), Convert.ToSingle(values[2]));
		}
	}
}
