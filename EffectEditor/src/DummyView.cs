using System;
using System.Collections.Generic;
using System.Windows.Forms;

using GALRALIX.X2Core.X2FD;
using GALRALIX.X3E.EffectEditor.Dummy;
using GALRALIX.X3E.ObjectProperties;
using Path = System.IO.Path;

namespace GALRALIX.X3E.EffectEditor
{
	/// <summary>
	/// Dummies file: the dummy's body, states and parts, and its flags.
	/// </summary>
	internal class DummyView : ViewBase, IPlugin
	{
		private DummyList m_dummies;
		private SubstituteDummy m_dummy;
		private ListView m_props;
		private FlagLayoutPanel m_flags;
		// every flag the file uses; "0" stands for none
		private SortedSet<string> m_flagNames = new SortedSet<string>();

		public DummyView()
		{
			Controls.Add(m_props = CreatePropertyList());
			m_flags = CreateFlagPanel(this, "Flags");
		}

		/// <summary>
		/// Splits on '|' and drops blanks and "0"; null counts as no flags, e.g. "A | 0 | B" gives
		/// A and B.
		/// </summary>
		private static Dummy.Flags ParseFlags(string text)
		{
			Dummy.Flags flags = new Dummy.Flags();
			foreach (string s in (text ?? "").Split('|'))
			{
				if (s.Trim().Length > 0 && s.Trim() != "0")
					flags.Add(new Flag(s.Trim()));
			}
			return flags;
		}

		#region IPlugin

		void IPlugin.Init(IPluginAmbient ambient)
		{
			Init(ambient);
		}

		bool IPlugin.CanOpenFile(string fileName)
		{
			// Opens any file whose name contains "dumm" in any case.
			return Path.GetFileName(fileName).ToLower().Contains("dumm");
		}

		ObjectList IPlugin.Open(string fileName)
		{
			// m_flagNames is only ever added to, so names from files opened earlier stay listed.
			m_dummies = new DummyLoader().Load(fileName);
			foreach (SubstituteDummy d in m_dummies)
				ParseFlags(d.flags).ForEach(f => m_flagNames.Add(f));
			// The list holds the same instances, so edits made through it change m_dummies
			// directly.
			return ObjectList.Create(ObjectList.Flags.none, m_dummies.ConvertAll<object>(d => d));
		}

		void IPlugin.SaveFile(File file)
		{
			using (DummyWriter writer = new DummyWriter())
			{
				writer.initialText = fileComment;
				writer.Write(file, m_dummies);
			}
		}

		void IPlugin.OnObjectSelected(object o)
		{
			m_dummy = (SubstituteDummy)o;
			ShowDummy();
			ShowFlags(m_flags, m_flagNames,
				name => ParseFlags(m_dummy.flags).Contains(new Flag(name)),
				(name, on) =>
				{
					// Parsed again on every toggle, so the flags string stays the only store of
					// the dummy's flags.
					Dummy.Flags flags = ParseFlags(m_dummy.flags);
					if (on)
						flags.Add(new Flag(name));
					else
						flags.Remove(new Flag(name));
					// An empty set is written as "0", the file's marker for no flags.
					m_dummy.flags = flags.Count == 0 ? "0" : flags.ToString();
					ShowDummy();
				});
		}

		bool IPlugin.CanPasteObject(object obj)
		{
			return obj is SubstituteDummy;
		}

		void IPlugin.PasteObject(object o, int where)
		{
			m_dummies.Insert(where, (SubstituteDummy)o);
		}

		object IPlugin.CreateNewObject(int where)
		{
			SubstituteDummy dummy = new SubstituteDummy();
			// A new dummy joins the group of the one before it; at position 0 the group is empty.
			dummy.groupType = where > 0 ? m_dummies[where - 1].groupType : "";
			dummy.flags = "0";
			m_dummies.Insert(where, dummy);
			return dummy;
		}

		void IPlugin.DeleteObject(object o)
		{
			m_dummies.Remove((SubstituteDummy)o);
		}

		UiInfo IPlugin.GetUIInfo()
		{
			UiInfo info = new UiInfo();
			info.getObjectGroupCallback = o => ((SubstituteDummy)o).groupType;
			return info;
		}

		#endregion

		private void ShowDummy()
		{
			m_props.Items.Clear();
			m_props.Groups.Clear();
			m_props.Groups.Add("dummy", "Dummy");
			AddProperty(m_props, "dummy", "Group type", ObjectPropertyType.String, m_dummy, "groupType");
			AddProperty(m_props, "dummy", "Body ID", ObjectPropertyType.String, m_dummy, "bodyID");
			// Read-only here; flags are changed only through the flag panel.
			AddProperty(m_props, "dummy", "Flags", ObjectPropertyType.ReadOnly, m_dummy, "flags");
			for (int i = 0; i < m_dummy.states.Count; i++)
			{
				SubstituteDummy.State state = m_dummy.states[i];
				string group = "State " + (i + 1);
				m_props.Groups.Add(group, group);
				AddProperty(m_props, group, "State ID", ObjectPropertyType.String, state, "id");
				AddProperty(m_props, group, "Body ID", ObjectPropertyType.String, state, "bodyID");
				for (int j = 0; j < state.Count; j++)
				{
					AddProperty(m_props, group, string.Format("Part {0} body ID", j + 1), ObjectPropertyType.String, state[j], "bodyID");
					AddProperty(m_props, group, string.Format("Part {0} flags", j + 1), ObjectPropertyType.String, state[j], "flags");
				}
			}
		}

		protected override void PropertyChanged(ObjectValue val)
		{
			base.PropertyChanged(val);
			// Tells the container that the dummy changed after the base class has applied the
			// edit.
			m_container.ObjectChanged(m_dummy);
		}
	}
}
