/*
 * A built-in document plugin that shows a file's content in a multiline text box, lets it be
 * edited and saved, and comes with its own settings page. The descriptor registers it for .txt
 * files and creates a new TextViewer for each editor instance. OnInstanceCreated stores m_editor,
 * which most other methods use, so it has to run first. Word wrap and font are read from the
 * current user's settings at creation and whenever the viewer becomes visible, and
 * TextViewerSettings writes them back when its page closes.
 */
using System;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace GALRALIX.X3E.StaticPlugins
{
	class TextViewerDescriptor : IX3EditorPluginDescriptor
	{
		void IX3EditorPluginDescriptor.Register(IX3PluginRegistration registration)
		{
			registration.pluginID = "TextViewer";
			registration.features = PluginFeatures.openSave;
			registration.pluginName = "Text Viewer";
			registration.supportedFiles.Add(new SupportedFileType("Text files", new string[]{".txt"}));
			registration.pluginIcon = GALRALIX.Properties.Resources.TextViewer;
			registration.RegisterSettingsPage("plugins/TextViewer", typeof(TextViewerSettings));
			registration.pluginAuthor = "dallatec";
			registration.pluginDescription = "Can display file content as text.";
		}

		IX3EditorPlugin IX3EditorPluginDescriptor.CreatePlugin()
		{
			return new TextViewer();
		}
	}

	/// <summary>Shows and edits a text file, or the text another plugin sends it.</summary>
	internal class TextViewer : UserControl, IX3EditorDocumentPlugin
	{
		private TextBox m_text = new TextBox { Multiline = true, ScrollBars = ScrollBars.Both, Dock = DockStyle.Fill, MaxLength = 0, AcceptsTab = true, HideSelection = false };
		private IX3Editor m_editor;

		public TextViewer()
		{
			Controls.Add(m_text);
			// Any edit marks the document dirty, so code that sets the text itself clears the flag
			// afterwards.
			m_text.TextChanged += delegate { if (m_editor != null) m_editor.dirty = true; };
		}

		/// <summary>
		/// The font is stored as a FontConverter invariant string, the form TextViewerSettings
		/// writes. A missing or empty value gives null, and callers then fall back to their own
		/// font.
		/// </summary>
		internal static Font LoadFont(SettingsKey key)
		{
			string font = key.GetStringValue("Font");
			return string.IsNullOrEmpty(font) ? null : (Font)new FontConverter().ConvertFromInvariantString(font);
		}

		private void ApplySettings()
		{
			SettingsKey key = m_editor.settings.currentUserRoot;
			m_text.WordWrap = key.GetIntValue("WordWrap") != 0;
			m_text.Font = LoadFont(key) ?? Font;
			PerformLayout(); // Mono shrinks a multiline box to one line on a font change
		}

		private void SetText(string name, string text)
		{
			m_editor.caption = name;
			m_editor.tabName = Path.GetFileName(name);
			if (text != null)
				m_text.Text = text;
			m_editor.dirty = false;
		}

		void IX3EditorPlugin.OnInstanceCreated(IX3Editor editor, CreateReason reason)
		{
			m_editor = editor;
			editor.tabIcon = GALRALIX.Properties.Resources.TextViewer;
			SetText(editor.plugin.pluginName, null);
			ApplySettings();
		}

		void IX3EditorPlugin.OnVisibilityChanged(bool visible)
		{
			if (visible && m_editor != null)
				ApplySettings();
		}

		void IX3EditorPlugin.OnClosing()
		{
		}

		/// <summary>Commands "name", "text", "readonly" or several joined by ';', each taking its own argument.</summary>
		object IX3EditorPlugin.OnCommand(string senderID, string command, object[] args)
		{
			string[] names = command.Split(';');
			for (int i = 0; i < names.Length; ++i)
			{
				switch (names[i])
				{
					case "name": SetText(Convert.ToString(args[i]), null); break;
					// Clearing dirty after the assignment undoes the flag that the TextChanged
					// handler has just set.
					case "text": m_text.Text = Convert.ToString(args[i]); m_editor.dirty = false; break;
					case "readonly": m_text.ReadOnly = Convert.ToBoolean(args[i]); break;
					// An unknown name stops processing and returns null after any earlier names
					// have been applied. For example, "name;bogus" sets the name and then returns
					// null.
					default: return null;
				}
			}
			return true;
		}

		void IX3EditorDocumentPlugin.OpenFile(string fileName)
		{
			// Decodes with the same Encoding.Default that SaveFile uses to encode.
			using (StreamReader reader = new StreamReader(GALRALIX.X2Core.X2FD.File.Open(fileName), Encoding.Default))
				SetText(fileName, reader.ReadToEnd());
			m_text.ReadOnly = false;
		}

		void IX3EditorDocumentPlugin.SaveFile(string fileName, int filterIndex)
		{
			byte[] data = Encoding.Default.GetBytes(m_text.Text);
			using (GALRALIX.X2Core.X2FD.File file = GALRALIX.X2Core.X2FD.File.OpenConvert(fileName, GALRALIX.X2Core.X2FD.CreateDisposition.CreateAlways, GALRALIX.X2Core.X2FD.FileType.plain))
				file.Write(data, 0, data.Length);
			// Updates the caption and tab name to the saved path and clears dirty without touching
			// the text.
			SetText(fileName, null);
		}
	}

	internal class TextViewerSettings : GALRALIX.X3E.Config.Pages.SettingsPage
	{
		private Settings m_settings;
		private CheckBox m_wordWrap;
		private Button m_font;

		public TextViewerSettings()
			: base("Text viewer")
		{
			m_wordWrap = AddRow(null, new CheckBox { Text = "Wrap long lines" });
			m_font = AddRow("Font:", new Button());
			m_font.Click += delegate
			{
				using (FontDialog dlg = new FontDialog { Font = m_font.Font })
				{
					if (dlg.ShowDialog(this) == DialogResult.OK)
						SetFont(dlg.Font);
				}
			};
		}

		private void SetFont(Font font)
		{
			m_font.Font = font;
			m_font.Text = new FontConverter().ConvertToInvariantString(font);
		}

		public override void OnCreated(IX3SettingsManager manager)
		{
			base.OnCreated(manager);
			m_settings = manager.settings;
		}

		public override void OnDisplayed()
		{
			m_wordWrap.Checked = m_settings.currentUserRoot.GetIntValue("WordWrap") != 0;
			SetFont(TextViewer.LoadFont(m_settings.currentUserRoot) ?? Font);
		}

		public override void OnClosing()
		{
			// WordWrap is stored from a bool and read back through GetIntValue with a non-zero
			// test. The font string is taken from the button text, which SetFont fills in
			// invariant form.
			m_settings.currentUserRoot.SetValue("WordWrap", m_wordWrap.Checked);
			m_settings.currentUserRoot.SetValue("Font", m_font.Text);
		}
	}
}
