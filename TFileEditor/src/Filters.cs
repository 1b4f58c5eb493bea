/*
 * Find panels for the object list. BasicFilter tests each object against the typed text, and
 * derived panels add drop-down choices through AddChoice. Init must be called with the host before
 * any text or choice changes, since every change calls the host's FilterChanged. LaserFilter adds
 * a subtype choice; an object passes only when both the text test and the choice test pass.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using GALRALIX.X3E.TObjects;

namespace GALRALIX.X3E.TFileEditor
{
	/// <summary>
	/// Find panel: shows the objects whose name or ID (as the list shows) contains the typed text.
	/// </summary>
	internal class BasicFilter : UserControl, ITFileFilter
	{
		protected ITFileViewHost m_host;
		private TextBox m_text;
		private FilterSettings m_settings;

		public BasicFilter()
		{
			m_text = new TextBox();
			m_text.Dock = DockStyle.Top;
			m_text.TextChanged += new EventHandler(Changed);
			Label label = new Label();
			label.Text = "Find:";
			label.Dock = DockStyle.Top;
			label.AutoSize = true;
			Controls.Add(m_text);
			Controls.Add(label);
			Padding = new Padding(3);
			Size = new Size(150, 46);
		}

		public void Init(ITFileViewHost host)
		{
			m_host = host;
		}

		public FilterSettings settings
		{
			get { return m_settings; }
			set { m_settings = value; }
		}

		protected void Changed(object sender, EventArgs e)
		{
			m_host.FilterChanged();
		}

		public virtual bool Filter(TObject o)
		{
			// Settings equal to name test safeName; any other value tests id. Empty text lets
			// every object through, a null name or id fails any non-empty text, and case is
			// ignored, so "las" finds "Laser".
			string text = m_settings == FilterSettings.name ? o.safeName : o.id;
			return m_text.Text.Length == 0 || (text != null && text.IndexOf(m_text.Text, StringComparison.OrdinalIgnoreCase) >= 0);
		}

		/// <summary>Adds a choice list below the text; its first entry lets everything through.</summary>
		protected ComboBox AddChoice(string caption, IEnumerable<string> values)
		{
			ComboBox combo = new ComboBox();
			combo.DropDownStyle = ComboBoxStyle.DropDownList;
			combo.Dock = DockStyle.Top;
			combo.Items.Add("(all)");
			foreach (string v in values)
			{
				combo.Items.Add(v);
			}
			combo.SelectedIndex = 0;
			combo.SelectedIndexChanged += new EventHandler(Changed);
			Label label = new Label();
			label.Text = caption;
			label.Dock = DockStyle.Top;
			label.AutoSize = true;
			Controls.Add(label);
			Controls.Add(combo);
			// Top docking stacks from the highest index down. Putting the combo at 0 and its label
			// at 1 places them below the controls already there, so each new choice ends up
			// lowest.
			Controls.SetChildIndex(combo, 0);
			Controls.SetChildIndex(label, 1);
			// Grows the panel for the new label and combo, since the constructor's height of 46
			// fits only the find text.
			Height += 40;
			return combo;
		}
	}

	/// <summary>
	/// Find panel for lasers: text and subtype.
	/// </summary>
	internal class LaserFilter : BasicFilter
	{
		private ComboBox m_subtype;

		public void Init(ITFileViewHost host, IList<string> subtypes)
		{
			Init(host);
			m_subtype = AddChoice("Subtype:", subtypes);
		}

		public override bool Filter(TObject o)
		{
			// Index 0 is the "(all)" entry and -1 means nothing is chosen; both skip the subtype
			// test. Otherwise the subtype must equal the chosen text exactly.
			return base.Filter(o) && (m_subtype.SelectedIndex <= 0 || o.subtype == (string)m_subtype.SelectedItem);
		}
	}
}
