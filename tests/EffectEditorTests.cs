using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Forms;
using GALRALIX.X2Core.X2FD;
using GALRALIX.X3E;
using GALRALIX.X3E.EffectEditor;
using GALRALIX.X3E.ObjectProperties;
using Xunit;
using static PluginTestSupport;
using File = System.IO.File;
using Path = System.IO.Path;
using X2File = GALRALIX.X2Core.X2FD.File;

public class EffectEditorTests
{
	static EffectEditorTests()
	{
		ResolvePlugins();
	}

	static string s_dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "x3e-fx-" + Guid.NewGuid().ToString("N"))).FullName;

	static MemoryStream Text(string s) => new MemoryStream(Encoding.ASCII.GetBytes(s));

	static string Save(Action<Stream> write)
	{
		MemoryStream ms = new MemoryStream();
		write(ms);
		return Encoding.ASCII.GetString(ms.ToArray());
	}

	/// <summary>
	/// Two generators: the first has two emitters, and its first emitter carries a 'size: 3'
	/// property; the second has one emitter. Only the first has a comment.
	/// </summary>
	const string PARTICLES = "// Particle generator file\n1;\n\n// Smoke\n3;2;NULL;\n" +
		"PEDF_2D;5;0;0;1;1;0.5;0.1;0;0;-1;10;20;1000;2;4;size: 3;\n" +
		"NULL;6;0;0;0.5;0.5;1;0;0;1;0;1;2;500;1;1;\n" +
		"4;1;NULL;\nPEDF_TRAIL|PEDF_2D;7;0;0;1;1;2;0;1;0;0;5;6;700;3;3;\n";

	[Fact]
	public void ParticleRoundTrip()
	{
		ParticleList list = new ParticleLoader().Load(Text(PARTICLES));
		ParticleEmitter e = list[0].emitters[0];
		Assert.Equal(ParticleEmitter.Flags.twoDimensional, e.flags);
		Assert.Equal("3", e.properties["size"].value);
		Assert.Equal(-1, e.direction.z);
		e.density = 0.75f;
		e.flags |= ParticleEmitter.Flags.trail;
		e.properties.Add("fade", new ParticleEmitter.Property { name = "fade", value = "0.5" });
		// An emitter with no flags must come back as no flags.
		list[1].emitters[0].flags = ParticleEmitter.Flags.PEDF_NOFLAG;

		string saved = Save(s => { using (var w = new ParticleWriter()) w.Write(s, list); });
		ParticleList again = new ParticleLoader().Load(Text(saved));
		// Writing what was read back must give the same text, so the format is stable after one
		// pass.
		Assert.Equal(saved, Save(s => { using (var w = new ParticleWriter()) w.Write(s, again); }));
		Assert.Equal(new[] { "Smoke", null }, again.ConvertAll(g => g.comment));
		// twoDimensional and PEDF_2D are the same bit, as are trail and PEDF_TRAIL.
		Assert.Equal(ParticleEmitter.Flags.PEDF_2D | ParticleEmitter.Flags.PEDF_TRAIL, again[0].emitters[0].flags);
		Assert.Equal(0.75f, again[0].emitters[0].density);
		Assert.Equal(new[] { "size", "fade" }, again[0].emitters[0].properties.Keys);
		Assert.Empty(again[0].emitters[1].properties);
		Assert.Equal(ParticleEmitter.Flags.PEDF_NOFLAG, again[1].emitters[0].flags);
		Assert.Equal(700, again[1].emitters[0].lifetime);
	}

	const string EFFECTS = "// Effect file\n1;\n" +
		"0;2;EDF_NODRIFT|EDF_NOROTATE;0;1.5; // Explosion\n" +
		"  EEDF_FADEOUT|EEDF_LIGHT;I3DF_2D; // idx 0\n    body1;10.0;20.0;500;0.5;0;0;5;0;1;0.5;0;\n" +
		"  EEDF_PROPAGATE;0;\n    3;1;2;10;20;100;50;0.5;0;\n" +
		"1;1;0;0;1.0; // Glow\n  0;0;\n    body2;1;1;100;0;1.5;-2.25;0;0;0;0;0;\n// end\n\n";

	[Fact]
	public void EffectsRoundTrip()
	{
		EffectList list = new EffectLoader().Load(Text(EFFECTS));
		// Clears noRotate and sets hideObject, keeping noDrift.
		list[0].flags = (list[0].flags & ~Effect.Flags.noRotate) | Effect.Flags.hideObject;
		((SimpleEffect)list[0].effects[0]).sizeMin = 12.5f;

		string saved = Save(s => { using (var w = new EffectWriter()) w.Write(s, list); });
		Assert.Contains("body1;12.5;20.0;500;0.5;0;0;5;", saved);		// whole offsets stay whole numbers
		Assert.Contains("body2;1.0;1.0;100;0.0;1.5;-2.25;0.0;", saved);	// fractional ones stay floats
		EffectList again = new EffectLoader().Load(Text(saved));
		Assert.Equal(saved, Save(s => { using (var w = new EffectWriter()) w.Write(s, again); }));
		Assert.Equal(new[] { "Explosion", "Glow" }, again.ConvertAll(e => e.name));
		Assert.Equal(Effect.Flags.noDrift | Effect.Flags.hideObject, again[0].flags);
		Assert.Equal(Effect.SubEffectFlags.fadeout | Effect.SubEffectFlags.light, again[0].effects[0].flags);
		Assert.Equal(Effect.ThreeDeeFlags.twoDimensional, again[0].effects[0].threeDeeFlags);
		EffectPropagation p = Assert.IsType<EffectPropagation>(again[0].effects[1]);
		Assert.Equal(100, p.length);
		Assert.Equal(-2.25f, ((SimpleEffect)again[1].effects[0]).offset.y);
	}

	const string DUMMIES = "// Dummies\nSDTYPE_ANIMATED;2;\ndummy_a;SDF_A|SDF_B;1;idle;body_idle;2;part1;PF_1;part2;0;\ndummy_b;0;0;\n" +
		"SDTYPE_DOOR;1;\ndoor_1;SDF_B;2;open;door_open;closed;door_closed;\n";

	[Fact]
	public void DummiesRoundTrip()
	{
		DummyList list = new DummyLoader().Load(Text(DUMMIES));
		Assert.Equal(new[] { "dummy_a", "dummy_b", "door_1" }, list.ConvertAll(d => d.name));
		list[0].flags = "SDF_B";
		list[0].states[0][1].flags = "PF_2";

		// a copy owns its states
		SubstituteDummy copy = (SubstituteDummy)list[0].CloneObject();
		copy.states[0][0].bodyID = "changed";
		Assert.Equal("part1", list[0].states[0][0].bodyID);

		// initialText goes at the top; both writes use the same text so the round trip can match
		// exactly.
		string saved = Save(s => { using (var w = new DummyWriter { initialText = "// Created with a test" }) w.Write(s, list); });
		DummyList again = new DummyLoader().Load(Text(saved));
		Assert.Equal(saved, Save(s => { using (var w = new DummyWriter { initialText = "// Created with a test" }) w.Write(s, again); }));
		Assert.Equal("SDF_B", again[0].flags);
		Assert.Equal("PF_2", again[0].states[0][1].flags);
		// dummy_b gives a state count of 0, so it reads back with no states.
		Assert.Empty(again[1].states);
		Assert.Equal(new[] { "open", "closed" }, again[2].states.ConvertAll(s => s.id));
		Assert.Equal("door_closed", again[2].states[1].bodyID);
	}

	[Fact]
	public void ParticleValueChecks()
	{
		IPropertyResolver view = new ParticleView();
		view.CheckValue(new ObjectProperty("UV begin", ObjectPropertyType.String), "0.5; 1");
		// UV values need two numbers split by ';', the direction vector needs three.
		Assert.Throws<ApplicationException>(() => view.CheckValue(new ObjectProperty("UV end", ObjectPropertyType.String), "0.5; x"));
		Assert.Throws<ApplicationException>(() => view.CheckValue(new ObjectProperty("Direction vector", ObjectPropertyType.String), "1; 2"));
		// (3, 0, 4) has length 5, so normalized it is (0.6, 0, 0.8).
		Vector3 v = new Vector3(3, 0, 4).Normalize();
		Assert.Equal(0.6f, v.x, 5);
		Assert.Equal(0.8f, v.z, 5);
		Assert.Equal("Size scale", DynamicProperties.GetNicePropertyName("SIZE_SCALE"));
	}

	static IX3EditorDocumentPlugin Open(FakeHost editor, string file)
	{
		// The plugin is made straight from its descriptor, and a fake host stands in for the
		// editor.
		IX3EditorDocumentPlugin plugin = (IX3EditorDocumentPlugin)((IX3EditorPluginDescriptor)new EffectDescriptor()).CreatePlugin();
		plugin.OnInstanceCreated((IX3Editor)editor.GetTransparentProxy(), CreateReason.openFile);
		Form form = new Form();
		form.Controls.Add((Control)plugin);
		form.Show();
		plugin.OpenFile(file);
		return plugin;
	}

	/// <summary>
	/// The list view and the key handler are private and are reached by reflection, so renaming
	/// either breaks these tests.
	/// </summary>
	static ListView List(object plugin) => (ListView)plugin.GetType().GetField("objectView", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(plugin);

	static void Key(object plugin, Keys key) =>
		plugin.GetType().GetMethod("objectView_KeyDown", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(plugin, new object[] { null, new KeyEventArgs(key) });

	[Fact]
	public void MainWindowOpensEachKindAndSavesNewAndPastedObjects()
	{
		FakeHost editor = new FakeHost(typeof(IX3Editor));
		FakeHost plugin = new FakeHost(typeof(IPluginInstance));
		editor.values["dirty"] = false;
		editor.values["editor"] = editor.values["plugin"] = plugin.GetTransparentProxy();
		editor.values["clipboard"] = new FakeHost(typeof(IX3Clipboard)).GetTransparentProxy();

		string particles = Path.Combine(s_dir, "Particle3.txt"), effects = Path.Combine(s_dir, "Effects.txt"), dummies = Path.Combine(s_dir, "Dummies.pck");
		File.WriteAllText(particles, PARTICLES);
		File.WriteAllText(effects, EFFECTS);
		// The dummies file is written compressed as pck so the test can check that saving keeps
		// that compression.
		using (X2File f = X2File.OpenConvert(dummies, CreateDisposition.Override, FileType.pck))
			f.Write(Encoding.ASCII.GetBytes(DUMMIES), 0, DUMMIES.Length);

		foreach (string file in new[] { particles, effects, dummies })
		{
			IX3EditorDocumentPlugin window = Open(editor, file);
			int count = List(window).Items.Count;
			// Insert adds one object and copy-paste adds another, so the reopened list has two
			// more items.
			Key(window, Keys.Insert);
			Key(window, Keys.Control | Keys.C);
			Key(window, Keys.Control | Keys.V);
			Assert.True((bool)editor.values["dirty"]);
			window.SaveFile(file, -1);
			Assert.False((bool)editor.values["dirty"]);
			// Saving with -1 keeps the file's own compression: pck stays pck and plain text stays
			// plain.
			Assert.Equal(file == dummies ? FileType.pck : FileType.plain, X2File.GetCompression(file));

			ListView again = List(Open(editor, file));
			Assert.Equal(count + 2, again.Items.Count);
			if (file == particles)
				Assert.Equal("4", again.Items[3].Text);	// numbered
			if (file == dummies)
				Assert.Equal(new[] { "SDTYPE_ANIMATED", "SDTYPE_DOOR" }, new[] { again.Groups[0].Header, again.Groups[1].Header });
		}
	}
}
