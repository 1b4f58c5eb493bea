using System;
using System.Linq;
using System.Reflection;
using System.Drawing;
using System.Windows.Forms;

using GALRALIX.X2Core.X2FD;
using GALRALIX.X3E.EffectEditor.Dummy;
using GALRALIX.X3E.ObjectProperties;
using Path = System.IO.Path;

namespace GALRALIX.X3E.EffectEditor
{
	/// <summary>
	/// Effects file: the effect's values and flags, its elements and theirs.
	/// </summary>
	internal class EffectView : ViewBase, IPlugin
	{
		/// <summary>
		/// The element's Vector3 field is shown as one "x; y; z" text row under this property, and
		/// the checks below recognise it by reference.
		/// </summary>
		private static readonly ObjectProperty PROP_OFFSET = new ObjectProperty("offset", ObjectPropertyType.String);

		private EffectList m_effects;
		private Effect m_effect;
		private EffectBase m_element;
		private ListView m_effectProps, m_elements = new ListView(), m_elementProps;
		private FlagLayoutPanel m_effectFlags, m_elementFlags, m_threeDeeFlags;

		public EffectView()
		{
			SplitContainer split = new SplitContainer();
			split.Size = new Size(800, 400);
			split.Dock = DockStyle.Fill;
			split.FixedPanel = FixedPanel.Panel1;
			split.SplitterDistance = 120;
			m_elements.View = View.Details;
			m_elements.FullRowSelect = true;
			m_elements.HideSelection = false;
			m_elements.MultiSelect = false;
			m_elements.Dock = DockStyle.Fill;
			m_elements.Columns.Add("Element", 110);
			// Deselect events are ignored, so the panels keep the last element until another one
			// is selected.
			m_elements.ItemSelectionChanged += delegate(object sender, ListViewItemSelectionChangedEventArgs e)
			{
				if (e.IsSelected)
					ShowElement((EffectBase)e.Item.Tag);
			};
			split.Panel1.Controls.Add(m_elements);
			split.Panel2.Controls.Add(m_elementProps = CreatePropertyList());
			m_threeDeeFlags = CreateFlagPanel(split.Panel2, "3D flags");
			m_elementFlags = CreateFlagPanel(split.Panel2, "Element flags");
			Controls.Add(split);

			Panel top = new Panel();
			top.Dock = DockStyle.Top;
			top.Height = 190;
			top.Controls.Add(m_effectProps = CreatePropertyList());
			m_effectFlags = CreateFlagPanel(top, "Effect flags");
			Controls.Add(top);
		}

		#region IPlugin

		void IPlugin.Init(IPluginAmbient ambient)
		{
			Init(ambient);
		}

		bool IPlugin.CanOpenFile(string fileName)
		{
			// Any file whose name contains "effect", in any case, is taken; MainWindow asks the
			// views in its own order and keeps the first that accepts.
			return Path.GetFileName(fileName).ToLower().Contains("effect");
		}

		ObjectList IPlugin.Open(string fileName)
		{
			m_effects = new EffectLoader().Load(fileName);
			return ObjectList.Create(ObjectList.Flags.autoIndex, m_effects.ConvertAll<object>(e => e));
		}

		void IPlugin.SaveFile(File file)
		{
			using (EffectWriter writer = new EffectWriter())
			{
				writer.initialText = fileComment;
				writer.Write(file, m_effects);
			}
		}

		void IPlugin.OnObjectSelected(object o)
		{
			// When the same effect is shown again after an edit, its element stays selected; a
			// different effect starts at its first element.
			EffectBase selected = o == m_effect ? m_element : null;
			m_effect = (Effect)o;
			ShowEffect();
			m_elements.Items.Clear();
			foreach (EffectBase element in m_effect.effects)
				m_elements.Items.Add(ElementText(element)).Tag = element;
			// The element panels are emptied first, so an effect with no elements leaves them
			// blank.
			ShowElement(null);
			foreach (ListViewItem item in m_elements.Items)
			{
				// With nothing to keep, the first element is selected; if the kept element is
				// gone, none is.
				if (selected == null || item.Tag == selected)
				{
					item.Selected = true;
					break;
				}
			}
		}

		bool IPlugin.CanPasteObject(object obj)
		{
			return obj is Effect;
		}

		void IPlugin.PasteObject(object o, int where)
		{
			Effect effect = (Effect)o;
			// A pasted effect keeps its index unless another effect already has it; then it gets
			// the next free one.
			if (m_effects.Exists(e => e.index == effect.index))
				effect.index = NextIndex();
			m_effects.Insert(where, effect);
		}

		object IPlugin.CreateNewObject(int where)
		{
			Effect effect = new Effect();
			effect.index = NextIndex();
			// A new effect has speed 1 and one simple element, so its element list is never empty.
			effect.speedMultiplier = 1;
			effect.effects.Add(new SimpleEffect());
			m_effects.Insert(where, effect);
			return effect;
		}

		void IPlugin.DeleteObject(object o)
		{
			m_effects.Remove((Effect)o);
		}

		UiInfo IPlugin.GetUIInfo()
		{
			return null;
		}

		#endregion

		private int NextIndex()
		{
			// Indices 0, 3 and 5 give 6; gaps are never reused, and an empty list starts at 0.
			return m_effects.Count == 0 ? 0 : m_effects.Max(e => e.index) + 1;
		}

		private static string ElementText(EffectBase element)
		{
			SimpleEffect simple = element as SimpleEffect;
			// The shown number is one-based: index 0 shows as "1: ". Every non-simple element
			// shows as "propagation".
			return (element.index + 1) + ": " + (simple == null ? "propagation" : simple.bodyId);
		}

		private void ShowEffect()
		{
			m_effectProps.Items.Clear();
			AddProperty(m_effectProps, "Index", ObjectPropertyType.Integer, m_effect, "index");
			AddProperty(m_effectProps, "Comment", ObjectPropertyType.String, m_effect, "comment");
			AddProperty(m_effectProps, "Delay", ObjectPropertyType.Integer, m_effect, "delay");
			AddProperty(m_effectProps, "Speed multiplier", ObjectPropertyType.Real, m_effect, "speedMultiplier");
			ShowEnumFlags(m_effectFlags, EffectFlags.Flags, m_effect, "flags");
		}

		private void ShowElement(EffectBase element)
		{
			m_element = element;
			m_elementProps.Items.Clear();
			m_elementFlags.Controls.Clear();
			m_threeDeeFlags.Controls.Clear();
			if (element == null)
				return;

			// the fields of the element's kind, in file order
			foreach (FieldInfo f in element.GetType().GetFields())
			{
				// Fields that EffectBase itself declares are left out of the list.
				if (f.DeclaringType == typeof(EffectBase))
					continue;
				if (f.FieldType == typeof(Vector3))
				{
					Vector3 v = (Vector3)f.GetValue(element);
					// The text is written back only to a SimpleEffect's offset, whatever this
					// field is called.
					AddProperty(m_elementProps, null, PROP_OFFSET, string.Format("{0}; {1}; {2}", v.x, v.y, v.z));
				}
				else
				{
					// int becomes Integer, float becomes Real, and every other type is edited as
					// text.
					ObjectPropertyType type = f.FieldType == typeof(int) ? ObjectPropertyType.Integer :
						f.FieldType == typeof(float) ? ObjectPropertyType.Real : ObjectPropertyType.String;
					AddProperty(m_elementProps, f.Name, type, element, f.Name);
				}
			}
			// EEDF_PROPAGATE stays as it is: it tells which kind of element the file holds
			ShowEnumFlags(m_elementFlags, SubEffectFlags.Flags, element, "flags", Effect.SubEffectFlags.propagate);
			ShowEnumFlags(m_threeDeeFlags, SubEffect3DFlags.Flags, element, "threeDeeFlags");
		}

		/// <summary>
		/// Lists every nonzero definition not in skip. A zero value cannot be tested as a bit.
		/// Toggling one sets or clears only its own bit.
		/// </summary>
		private void ShowEnumFlags<T>(FlagLayoutPanel panel, FlagDefList<T> defs, object obj, string fieldName, params T[] skip)
		{
			FieldInfo field = obj.GetType().GetField(fieldName);
			ShowFlags(panel,
				defs.Where(d => Convert.ToInt32(d.value) != 0 && !skip.Contains(d.value)).Select(d => d.name),
				name => (Convert.ToInt32(field.GetValue(obj)) & Convert.ToInt32(defs.Find(name).value)) != 0,
				(name, on) =>
				{
					int value = Convert.ToInt32(field.GetValue(obj)), bit = Convert.ToInt32(defs.Find(name).value);
					// SetValue on an enum field needs a value of that enum type, not an int.
					field.SetValue(obj, Enum.ToObject(field.FieldType, on ? value | bit : value & ~bit));
				});
		}

		protected override void OnCheckValue(ObjectProperty property, object value)
		{
			// The text is parsed here only to check it; PropertyChanged stores it.
			if (property == PROP_OFFSET)
				ParseVector(Convert.ToString(value));
		}

		protected override void PropertyChanged(ObjectValue val)
		{
			SimpleEffect simple = m_element as SimpleEffect;
			if (val == PROP_OFFSET && simple != null)
			{
				simple.offset = ParseVector(Convert.ToString(val.value));
				// A fractional part such as 1.5 sets SEF_OFFSETISFLOAT so that the writer keeps
				// it. Whole offsets leave the flag as it was; it is never cleared here.
				if (simple.offset.x % 1 != 0 || simple.offset.y % 1 != 0 || simple.offset.z % 1 != 0)
					simple.flags |= Effect.SubEffectFlags.SEF_OFFSETISFLOAT;
			}
			base.PropertyChanged(val);
			m_container.ObjectChanged(m_effect);
		}
	}
}
