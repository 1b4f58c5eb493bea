using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using GALRALIX.X2Core.StringResources;
using GALRALIX.X2Core.X2FD;
using Xunit;
using X2File = GALRALIX.X2Core.X2FD.File;
using TFile = GALRALIX.X2Core.StringResources.File;

public class StringResourcesTests
{
	static Resources Load(params string[] xmlFiles)
	{
		string dir = X2FDTests.TempDir();
		var names = new List<string>();
		for (int i = 0; i < xmlFiles.Length; i++)
		{
			names.Add(System.IO.Path.Combine(dir, i + ".xml"));
			System.IO.File.WriteAllText(names[i], xmlFiles[i]);
		}
		var res = new Resources();
		res.Load(names);
		return res;
	}

	[Fact]
	public void LaterFilesOverrideStringsOfEarlierOnes()
	{
		Resources res = Load(
			"<?xml version=\"1.0\" encoding=\"UTF-8\"?><language id=\"44\"><page id=\"17\" title=\"Objects\" descr=\"d\" voice=\"yes\"><t id=\"1\">Argon</t><t id=\"2\">Boron</t></page></language>",
			"<language id=\"44\"><page id=\"17\"><t id=\"2\">Paranid</t></page><page id=\"300018\"><t id=\"5\">TC</t></page></language>");

		Assert.Equal(new[] { "Argon", "Paranid" }, new[] { 1, 2 }.Select(id => res.GetString(17, id).text));
		Assert.Equal("Objects", res.Find(17).name);
		Assert.True(res.Find(17).voice);
		Assert.Equal("TC", res.GetString(18, 5).text);
	}

	[Fact]
	public void AMissingStringKeepsItsIdAndIsNotValid()
	{
		GALRALIX.X2Core.StringResources.String s = Load("<language id=\"44\"><page id=\"17\"><t id=\"1\">x</t></page></language>").GetString(17, 9);

		Assert.Equal(9, s.id);
		Assert.False(s.isValid);
		Assert.True(s.isEmpty);
		Assert.Null(s.text);
	}

	[Fact]
	public void TextResolvesReferencesCommentsAndEscapes()
	{
		Resources res = Load("<language id=\"44\"><page id=\"17\"><t id=\"1\">Nova</t><t id=\"2\">{17,1} \\(Raider\\)(hidden) {17,99}</t></page></language>");

		Assert.Equal("Nova (Raider) {17,99}", res.GetString(17, 2).text);
		Assert.Equal("Nova \\(Raider\\)(hidden) {17,99}", res.Find(17).TranslateString(res.GetString(17, 2).rawText, false));
	}

	[Fact]
	public void AnEditedTextFileIsSavedAndReadBack()
	{
		string name = System.IO.Path.Combine(X2FDTests.TempDir(), "0001-L044.pck");
		TFile file = TFile.Open(new MemoryStream(Encoding.UTF8.GetBytes(
			"<language id=\"44\"><page id=\"17\" title=\"Objects\"><t id=\"1\">a &amp; b</t><t id=\"2\">gone</t></page><page id=\"18\"/></language>")));
		Page page = file.Find(17);
		page.DeleteString(page.Find(2));
		page.CreateString(3).rawText = "line1\nline2";
		file.DeletePage(file.Find(18));
		Assert.Throws<System.ArgumentException>(() => file.CreatePage(17));
		file.CreatePage(19).voice = true;
		using (X2File dst = X2File.OpenConvert(name, CreateDisposition.CreateAlways, FileType.pck))
			file.SaveToFile(dst);

		TFile read;
		using (X2File src = X2File.Open(name))
			read = TFile.Open(src);
		Assert.Equal(44, read.langID);
		Assert.Equal(new[] { 17, 19 }, read.Select(p => p.id));
		Assert.Equal(new[] { "a & b", "line1\nline2" }, read.Find(17).Select(s => s.text));
		Assert.True(read.Find(19).voice);
	}
}
