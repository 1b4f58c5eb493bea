using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using GALRALIX.UI;
using GALRALIX.X2Core.StringResources;
using GALRALIX.X3E;
using GALRALIX.X3E.TextResourceEditor;
using GALRALIX.X3E.TextResourceEditor.Renderer;
using Xunit;
using static PluginTestSupport;
using File = System.IO.File;
using Path = System.IO.Path;
using X2File = GALRALIX.X2Core.X2FD.File;
using FileType = GALRALIX.X2Core.X2FD.FileType;
using Resources = GALRALIX.X2Core.StringResources.Resources;

public class TextResourceEditorTests
{
	/// <summary>
	/// Runs once before any test of the class, so the plugin types used below can be loaded and the
	/// game profiles exist before a plugin is created.
	/// </summary>
	static TextResourceEditorTests()
	{
		ResolvePlugins();
		UseDefaultGameProfiles();
	}

	// the host as the plugin sees it: in-memory settings, the given game texts, a clipboard
	static FakeHost NewEditor(Resources texts)
	{
		FakeHost editor = new FakeHost(typeof(IX3Editor)), plugin = new FakeHost(typeof(IPluginInstance));
		editor.values["settings"] = NewSettings();
		editor.values["stringResources"] = texts;
		editor.values["clipboard"] = new FakeHost(typeof(IX3Clipboard)).GetTransparentProxy();
		plugin.values["pluginName"] = "Text Resource Editor";
		plugin.values["pluginID"] = "TextResourceEditor";
		editor.values["plugin"] = plugin.GetTransparentProxy();
		return editor;
	}

	/// <summary>
	/// A new folder per run, so files written by another run never meet these ones. The test files
	/// are written here.
	/// </summary>
	static string s_dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "x3e-tre-" + Guid.NewGuid().ToString("N"))).FullName;

	/// <summary>
	/// Page 17 holds three strings. String 1 refers to string 2 of page 17 through {17,2}, so it
	/// shows as "Argon Buster". String 3 has [b] markup and the escaped \( \), which show as "(c)".
	/// Page 1000 is a second page with voice on.
	/// </summary>
	const string XML = "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<language id=\"44\">\n<page id=\"17\" title=\"Ships\" descr=\"names\" voice=\"no\">\n"
		+ "<t id=\"1\">Argon {17,2}</t><t id=\"2\">Buster</t><t id=\"3\">[b]Nova[/b]\nline two \\(c\\)</t></page>\n"
		+ "<page id=\"1000\" voice=\"yes\"><t id=\"501\">Patrol</t></page></language>";

	static T Get<T>(object o, string field)
	{
		// Reads a non-public field declared on the runtime type. A wrong name makes GetField
		// return null, and the call then fails with a NullReferenceException rather than a clear
		// message.
		return (T)o.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
	}

	static object Call(object o, string method, params object[] args)
	{
		// Picks the overload by the runtime types of the arguments, so a null argument throws here
		// before the method is reached.
		return o.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance, null, args.Select(a => a.GetType()).ToArray(), null).Invoke(o, args);
	}

	/// <summary>
	/// Replaced by every Create; tests read the tab name and the clipboard of the latest plugin
	/// from it.
	/// </summary>
	static FakeHost s_editor;

	static IX3EditorDocumentPlugin Create(CreateReason reason, Resources texts = null)
	{
		IX3EditorPlugin plugin = ((IX3EditorPluginDescriptor)new TextResourceEditorDescriptor()).CreatePlugin();
		s_editor = NewEditor(texts ?? new Resources());
		plugin.OnInstanceCreated((IX3Editor)s_editor.GetTransparentProxy(), reason);
		// The plugin sits in a shown 900x700 form, so its controls get window handles and a real
		// layout before the test drives them.
		Form form = new Form { Size = new Size(900, 700) };
		form.Controls.Add((Control)plugin);
		((Control)plugin).Dock = DockStyle.Fill;
		form.Show();
		return (IX3EditorDocumentPlugin)plugin;
	}

	static IX3EditorDocumentPlugin Open(string file)
	{
		IX3EditorDocumentPlugin plugin = Create(CreateReason.openFile);
		plugin.OpenFile(file);
		return plugin;
	}

	static string Write(string name, string content)
	{
		string file = Path.Combine(s_dir, name);
		File.WriteAllText(file, content);
		return file;
	}

	// answers the next modal EditDialog: fills it and presses OK
	static DialogResult Answer(Func<DialogResult> show, Action<Form> fill)
	{
		// The timer ticks on this thread's message loop, which the modal ShowDialog keeps pumping;
		// it has to start before show() because show() returns only when the dialog closes. It
		// polls every 20 ms and stops at the first EditDialog, so it fills exactly one dialog.
		Timer timer = new Timer { Interval = 20 };
		timer.Tick += delegate
		{
			Form dlg = Application.OpenForms.OfType<EditDialog>().FirstOrDefault();
			if (dlg == null)
				return;
			timer.Stop();
			fill(dlg);
			((Button)dlg.AcceptButton).PerformClick();
		};
		timer.Start();
		return show();
	}

	static string Pages(PageContainer c)
	{
		// One line per page as id:name:description:voice=id/raw,id/raw, pages joined by "|". For
		// example, a new page with no description and no strings reads "1001:New::False=".
		return string.Join("|", c.Select(p => p.id + ":" + p.name + ":" + p.description + ":" + p.voice + "=" + string.Join(",", p.Select(s => s.id + "/" + s.rawText))));
	}

	[Fact]
	public void OpenFileListsPagesAndStringsAndPreviewsTheText()
	{
		Control window = (Control)Open(Write("0001-L044.xml", XML));
		Assert.Equal(2, Get<ListView>(window, "pageView").Items.Count);
		OwnerDrawListView strings = Get<OwnerDrawListView>(window, "stringView");
		// Column 1 shows the display text: the {17,2} reference resolved, markup dropped and \( \)
		// unescaped.
		Assert.Equal(new[] { "Argon Buster", "Buster", "Nova\nline two (c)" }, strings.Items.Cast<OwnerDrawListView.Item>().Select(i => i.SubItems[1].Text));
		Assert.Equal("Argon Buster", Get<Control>(window, "stringPreview").Text);
		// The tab shows the file name without its folder.
		Assert.Equal("0001-L044.xml", s_editor.values["tabName"]);
	}

	[Fact]
	public void SaveAsPlainOrCompressedAsTheHostFilterIndexSaysAndReopens()
	{
		string src = Write("round.xml", XML);
		IX3EditorDocumentPlugin window = Open(src);
		// Taken before any save, so both reopened copies are compared with what was first loaded.
		string original = Pages(Get<GALRALIX.X2Core.StringResources.File>(window, "m_file"));
		string plain = Path.Combine(s_dir, "saved.xml"), pck = Path.Combine(s_dir, "saved.pck");
		window.SaveFile(plain, 0);	// the host passes the plugin's own file type: 0 .xml, 1 .pck
		window.SaveFile(pck, 1);
		Assert.Equal(FileType.plain, X2File.GetCompression(plain));
		Assert.NotEqual(FileType.plain, X2File.GetCompression(pck));
		window.SaveFile(pck, -1);	// Save keeps the compression
		Assert.NotEqual(FileType.plain, X2File.GetCompression(pck));
		Assert.Equal(original, Pages(Get<GALRALIX.X2Core.StringResources.File>(Open(plain), "m_file")));
		Assert.Equal(original, Pages(Get<GALRALIX.X2Core.StringResources.File>(Open(pck), "m_file")));
	}

	[Fact]
	public void StringsInMemoryShowTheGameTexts()
	{
		Resources texts = new Resources();
		texts.Load(new[] { Write("0001-L044-mem.xml", XML) });
		// With no file opened, the editor lists the game texts the host already holds.
		Control window = (Control)Create(CreateReason.NewFileTemplate, texts);
		Assert.Equal("Strings in memory", s_editor.values["tabName"]);
		Assert.Equal(2, Get<ListView>(window, "pageView").Items.Count);
	}

	[Fact]
	public void PageAndStringEditorsCreateAndChange()
	{
		GALRALIX.X2Core.StringResources.File file = GALRALIX.X2Core.StringResources.File.Open(new MemoryStream(System.Text.Encoding.UTF8.GetBytes(XML)));
		PageEditor pe = new PageEditor();
		Assert.Equal(DialogResult.OK, Answer(() => pe.ShowDialog(null, file, null), f => Get<TextBox>(f, "nameEdit").Text = "New"));
		// The existing ids are 17 and 1000, so the new page gets 1001, one past the highest, even
		// though 18 is unused. It sorts third, hence [2].
		Assert.Equal("1001:New::False=", Pages(file).Split('|')[2]);	// the next free id
		Page page = file.Find(17);
		pe = new PageEditor();
		// Renumbers page 17 to 18 on the same Page object, which the asserts read back.
		Answer(() => pe.ShowDialog(null, file, page), f => { Get<NumericUpDown>(f, "idEdit").Value = 18; Get<CheckBox>(f, "voiceCheck").Checked = true; });
		Assert.Equal(18, page.id);
		Assert.True(page.voice);
		StringEditor se = new StringEditor();
		Answer(() => se.ShowDialog(null, page, null), f => Get<TextBox>(f, "textEdit").Text = "a\r\nb");
		// The fourth string gets id 4, one past 3, and the CRLF typed into the text box is stored
		// as a plain "\n".
		Assert.Equal("4/a\nb", page[3].id + "/" + page[3].rawText);
		se = new StringEditor();
		Answer(() => se.ShowDialog(null, page, page[1]), f => Get<TextBox>(f, "textEdit").Text = "Mercury");
		Assert.Equal("Mercury", page[1].rawText);
	}

	[Fact]
	public void NewFileDialogCreatesAnEmptyFileOfTheLanguage()
	{
		string name = Path.Combine(s_dir, "0001-L049.pck");
		NewFileDialog dlg = new NewFileDialog((IX3Editor)NewEditor(new Resources()).GetTransparentProxy());
		// The .pck name makes the new file compressed, and language 49 goes into the file.
		Answer(() => dlg.ShowDialog(), f => { Get<TextBox>(f, "nameEdit").Text = name; Get<NumericUpDown>(f, "languageEdit").Value = 49; });
		Assert.Equal(name, dlg.fileName);
		Assert.NotEqual(FileType.plain, X2File.GetCompression(name));
		using (X2File f = X2File.Open(name))
		{
			GALRALIX.X2Core.StringResources.File file = GALRALIX.X2Core.StringResources.File.Open(f);
			Assert.Equal(49, file.langID);
			Assert.Equal(0, file.Count);
		}
	}

	[Fact]
	public void FindStartsAtTheFirstItemAndSearchesOtherPages()
	{
		Control window = (Control)Open(Write("find.xml", XML));
		OwnerDrawListView strings = Get<OwnerDrawListView>(window, "stringView");
		// With nothing selected, the search has to begin at the first string.
		strings.SelectedItems.Clear();
		Get<TextBox>(window, "searchEdit").Text = "argon";
		Get<RadioButton>(window, "rbMatchName").Checked = true;
		// The lowercase "argon" finds "Argon" at index 0, so the name match ignores case.
		Call(window, "FindNext");
		Assert.Equal(0, strings.SelectedItems.First.Index);
		// Only "Patrol" on page 1000 matches, so the search has to leave page 17 to find it.
		Get<TextBox>(window, "searchEdit").Text = "^Pat+ro";
		Get<CheckBox>(window, "chkUseRegex").Checked = true;
		Get<RadioButton>(window, "rbSearchAll").Checked = true;
		Call(window, "FindNext");
		Assert.Equal(1000, ((Page)Get<ListView>(window, "pageView").SelectedItems[0].Tag).id);
	}

	[Fact]
	public void DeletingTheLastPageSelectsThePreviousOne()
	{
		Control window = (Control)Open(Write("delete.xml", XML));
		ListView pages = Get<ListView>(window, "pageView");
		Page last = (Page)pages.Items[1].Tag;
		pages.Items[1].Selected = true;
		// Called the way it is when the selected last page is deleted: with no page after it, page
		// 17 before it is selected.
		Call(window, "SelectNextPage", last);
		Assert.Equal(17, ((Page)pages.SelectedItems[0].Tag).id);
	}

	[Fact]
	public void CopyAndPasteAPageWithItsStrings()
	{
		Control window = (Control)Open(Write("copy.xml", XML));
		// With the focus on the page list, the copy takes the whole page rather than strings.
		Get<ListView>(window, "pageView").Focus();
		Call(window, "CopyToClipboard");
		PageContainer file = Get<GALRALIX.X2Core.StringResources.File>(window, "m_file");
		// Removing page 17 leaves Find(17) able to see only the pasted copy.
		file.DeletePage(file.Find(17));
		Timer timer = new Timer { Interval = 20 };	// answers Yes: paste the strings too
		timer.Tick += delegate
		{
			// The only modal form open at this point is the question about pasting the strings.
			Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Modal);
			if (box != null)
			{
				timer.Stop();
				box.DialogResult = DialogResult.Yes;
			}
		};
		timer.Start();
		Call(window, "PastePage", ((IX3Clipboard)s_editor.values["clipboard"]).GetObject());
		// The pasted reference {17,2} resolves again inside the copy.
		Assert.Equal("Argon Buster", file.Find(17)[0].text);
	}

	[Fact]
	public void EgoMLParsesIntoElementsAndStyles()
	{
		// The CRLF becomes a "br" element, and the \033R…\033X pair becomes a "span" colouring its
		// text red.
		Document doc = EgoMLParser.Parse("[center][b]Hi[/b][/center]\r\n\\033Rred\\033X[i]it[/i][text cols=2]a[/text]");
		Assert.Equal(new[] { "center", "br", "span", "i", "text" }, doc.children.Select(e => e.elementName));
		Element b = doc.children[0].children[0];
		Assert.Equal("Hi", ((TextElement)b.children[0]).text);
		Assert.Equal("red", ((TextElement)doc.children[2].children[0]).text);
		Assert.Equal("2", doc.children[4].attributes["cols"].value);
		Apply(doc);
		Assert.Equal(FontWeight.bold, b.computedStyle.Find(StylePropertyNamePart.font, StylePropertyNamePart.weight).value);
		Assert.Equal(TextAlign.center, b.computedStyle.textAlign);	// inherited
		Assert.Equal(Color.Red, doc.children[2].children[0].computedStyle.Find(StylePropertyNamePart.color).value);
	}

	static void Apply(object o)	// no plugin type in a signature: xunit reads them before the plugin can be resolved
	{
		// Each element's style is computed before its children's, so values such as the centre
		// alignment can be inherited. A 1x1 bitmap gives a Graphics for font setup without a
		// window.
		Element e = (Element)o;
		Styler.ComputeStyle(e);
		using (Bitmap bmp = new Bitmap(1, 1))
		using (Graphics gr = Graphics.FromImage(bmp))
			e.computedStyle.Init(gr);
		foreach (Element child in e.children)
			Apply(child);
	}

	[Fact]
	public void TextWrapsIntoLinesOfTheAvailableWidth()
	{
		Document doc = EgoMLParser.Parse("aaa bbb ccc");
		Apply(doc);
		TextElement text = (TextElement)doc.children[0];
		using (Bitmap bmp = new Bitmap(1, 1))
		using (Graphics gr = Graphics.FromImage(bmp))
		{
			// Measured with the same flags as TextLine, so a width of word + 2 fits "aaa bbb" but
			// not the third word.
			int word = TextRenderer.MeasureText(gr, "aaa bbb", text.computedStyle.font, new Size(int.MaxValue, int.MaxValue), TextLine.FLAGS).Width;
			bool overlap;
			text.CreateLines(gr, word + 2, 0, out overlap);
			Assert.Equal(new[] { "aaa bbb", "ccc" }, text.children.Cast<TextLine>().Select(l => l.text));
			// Allows 2 pixels for rounding between the measurement and the line.
			Assert.InRange(text.children[0].size.Width, word - 2, word + 2);
			Assert.True(text.children[1].size.Height > 0);
			Assert.False(overlap);
			text.CreateLines(gr, word + 2, word, out overlap);	// the first line has no room for a word
			Assert.True(overlap);
			Assert.Equal("aaa", ((TextLine)text.children[0]).text);
		}
	}
}
