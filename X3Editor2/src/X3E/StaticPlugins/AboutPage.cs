/*
 * Provides the built-in single-instance "about" plugin, which the descriptor registers and creates
 * as an AboutPage. AboutPage lists Program.components with their icons. Selecting a row replaces
 * the lower panel with that component's about control and shows its web link. A registered plugin
 * uses its own aboutDialog type if it has one, else SimpleAbout, filled through ShowInfo; other
 * components get a SimpleAbout with their plain description. SimpleAbout shows RTF when a subclass
 * supplies it, otherwise text.
 */
using System;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Windows.Forms;

namespace GALRALIX.X3E.StaticPlugins {
    class AboutPageDescriptor : IX3EditorPluginDescriptor {
        void IX3EditorPluginDescriptor.Register(IX3PluginRegistration registration) {
			registration.pluginID = "about";
            registration.pluginName = "About";
            registration.pluginDescription = "Displays information about plugins.";
            registration.features = PluginFeatures.singleInstance;
        }

		IX3EditorPlugin IX3EditorPluginDescriptor.CreatePlugin() {
			return new AboutPage();
        }
    }

	/// <summary>Lists every component (the editor and each plugin) with its details and about text.</summary>
	class AboutPage : UserControl, IX3EditorPlugin
	{
		private ListView m_list = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true, HideSelection = false, MultiSelect = false };
		private LinkLabel m_web = new LinkLabel { Dock = DockStyle.Top };
		private Control m_about;
		private SplitContainer m_split = new SplitContainer { Dock = DockStyle.Fill, Orientation = Orientation.Horizontal };

		public AboutPage()
		{
			m_list.Columns.Add("Name", 200);
			m_list.Columns.Add("Version", 80);
			m_list.Columns.Add("Author", 150);
			m_list.SmallImageList = new ImageList { ColorDepth = ColorDepth.Depth32Bit };
			// Changing the selection can fire with nothing selected, which is ignored.
			m_list.SelectedIndexChanged += delegate { if (m_list.SelectedItems.Count > 0) ShowComponent((ComponentInfo)m_list.SelectedItems[0].Tag); };
			// UriBuilder adds an http scheme when the text has none.
			m_web.LinkClicked += delegate { System.Diagnostics.Process.Start(new UriBuilder(m_web.Text).Uri.ToString()); };
			m_split.Panel1.Controls.Add(m_list);
			m_split.Panel2.Controls.Add(m_web);
			Controls.Add(m_split);

			foreach (ComponentInfo info in Program.components)
			{
				ListViewItem item = m_list.Items.Add(info.pluginName);
				item.SubItems.Add(Convert.ToString(info.pluginVersion));
				item.SubItems.Add(info.pluginAuthor);
				item.Tag = info;
				if (info.pluginIcon != null)
				{
					m_list.SmallImageList.Images.Add(info.pluginIcon);
					// The index refers to the image just added. Components without an icon get no
					// image.
					item.ImageIndex = m_list.SmallImageList.Images.Count - 1;
				}
			}
		}

		private void ShowComponent(ComponentInfo info)
		{
			// The previous about control is disposed, which also removes it from the panel, before
			// its replacement is added.
			if (m_about != null)
				m_about.Dispose();

			RegisteredPlugin plugin = info as RegisteredPlugin;
			// An aboutDialog type must derive from Control, have a parameterless constructor and
			// implement IX3AboutDialog, as the casts below require.
			m_about = plugin != null && plugin.aboutDialog != null ? (Control)Activator.CreateInstance(plugin.aboutDialog) : new SimpleAbout();
			m_about.Dock = DockStyle.Fill;
			m_split.Panel2.Controls.Add(m_about);
			// Brought to front so it is docked last and fills the space left under the top-docked
			// link.
			m_about.BringToFront();
			if (plugin != null)
				((IX3AboutDialog)m_about).ShowInfo(plugin);
			else
				((SimpleAbout)m_about).ShowDescription(null, info.pluginDescription);

			m_web.Text = info.pluginWebUrl;
			// The link is hidden for components without a web address.
			m_web.Visible = !string.IsNullOrEmpty(info.pluginWebUrl);
		}

		void IX3EditorPlugin.OnInstanceCreated(IX3Editor editor, CreateReason reason)
		{
			editor.caption = editor.tabName = editor.plugin.pluginName;
			// Selecting the first row raises SelectedIndexChanged, so the page opens showing that
			// component's details.
			if (m_list.Items.Count > 0)
				m_list.Items[0].Selected = true;
		}

		void IX3EditorPlugin.OnVisibilityChanged(bool visible)
		{
		}

		void IX3EditorPlugin.OnClosing()
		{
		}

		object IX3EditorPlugin.OnCommand(string senderID, string command, object[] args)
		{
			return null;
		}
	}

	/// <summary>
	/// About text of a plugin: its RTF description, else its text description. Plugins derive from it to give their own.
	/// </summary>
	public class SimpleAbout : UserControl, IX3AboutDialog
	{
		private RichTextBox m_text = new RichTextBox { Dock = DockStyle.Fill, ReadOnly = true, BorderStyle = BorderStyle.None };

		public SimpleAbout()
		{
			Controls.Add(m_text);
			m_text.LinkClicked += delegate(object sender, LinkClickedEventArgs e) { System.Diagnostics.Process.Start(e.LinkText); };
		}

		/// <summary>
		/// Subclasses override these two to supply their own text or RTF; a null or empty RTF falls
		/// back to the text.
		/// </summary>
		public virtual string OnGetPluginTextDescription(IX3PluginRegistration plg)
		{
			return plg.pluginDescription;
		}

		public virtual string OnGetPluginRtfDescription(IX3PluginRegistration plg)
		{
			return null;
		}

		internal void ShowDescription(string rtf, string text)
		{
			if (string.IsNullOrEmpty(rtf))
				m_text.Text = text;
			else
				m_text.Rtf = rtf;
		}

		public void ShowInfo(IX3PluginRegistration plg)
		{
			ShowDescription(OnGetPluginRtfDescription(plg), OnGetPluginTextDescription(plg));
		}
	}
}
