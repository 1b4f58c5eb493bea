/*
 * Tests the 3D viewer plugin: SlimDX maths conventions, the BOB1 model and CUT1 scene binary
 * loaders, the text scene loader, mouse picking in X3DEngine, and the test window. The binary
 * input is built in memory by Writer, a chained big-endian writer, and read back through
 * BinaryLoader.Stream from its start. Bob builds one material and two bodies, each holding the
 * same triangle; the loader test and the picking test both use it.
 */
using System;
using System.IO;
using System.Text;
using System.Windows.Forms;
using GALRALIX.X3E;
using GALRALIX.X3E.ThreeDeeViewer;
using GALRALIX.X3E.ThreeDeeViewer.Graphics;
using SlimDX;
using Xunit;
using Bin = GALRALIX.X3E.ThreeDeeViewer.Graphics.BinaryLoader;

public class ThreeDeeViewerTests
{
	static ThreeDeeViewerTests()
	{
		PluginTestSupport.ResolvePlugins();
	}

	// big-endian writer for BOB1/CUT1 bytes
	class Writer : MemoryStream
	{
		public Writer I(params int[] values)
		{
			// Each int becomes four bytes, most significant first: 0x01020304 gives 01 02 03 04.
			foreach (int v in values)
				for (int shift = 24; shift >= 0; shift -= 8)
					WriteByte((byte)(v >> shift));
			return this;
		}
		public Writer H(params int[] values)
		{
			foreach (int v in values)
			{
				// Only the low 16 bits are written, high byte first; any higher bits are dropped.
				WriteByte((byte)(v >> 8));
				WriteByte((byte)v);
			}
			return this;
		}
		public Writer F(params double[] values)
		{
			// 16.16 fixed point: 0.5 becomes 32768 and 1 becomes 65536. The cast truncates any
			// smaller fraction.
			foreach (double v in values)
				I((int)(v * 65536));
			return this;
		}
		public Writer S(string s)
		{
			// Null-terminated ASCII, so S("") writes a single zero byte.
			byte[] b = Encoding.ASCII.GetBytes(s + "\0");
			Write(b, 0, b.Length);
			return this;
		}
		public Writer T(string tag)
		{
			return I(GALRALIX.Data.FourCC.Create(tag));
		}
		public Bin.Stream Start()
		{
			// Writing leaves Position at the end, so the stream is rewound before the loader reads
			// it.
			Position = 0;
			return new Bin.Stream(this);
		}
	}

	// one triangle around the origin in the z = 0 plane, per body
	static Writer Body(Writer w)
	{
		// The three points are (-5000,-5000,0), (5000,-5000,0) and (0,5000,0), which gives the
		// bounding box -5000..5000 in X and Y that the loader test expects.
		return w.I(1000, 0).T("POIN").I(3, -5000, -5000, 0, 5000, -5000, 0, 0, 5000, 0).T("/POI")
			.T("PART").I(1, 0x8000, 1, 0, 0, 1, 2, 0).F(0, 0, 1, 0, 0.5, 1).T("/PAR");
	}

	static Writer Bob()
	{
		Writer w = new Writer();
		w.T("BOB1").T("INFO").S("test").T("/INF").I(0);
		// One of the colour values is 300, beyond a byte's range; the loader test expects it to be
		// clamped to 255.
		w.T("MAT6").I(1).H(0).I(0).S("hull").H(255, 128, 0, 10, 20, 30, 300, -5, 0).I(0).H(0, 0, 0, 0, 0, 0, 0)
			.S("").H(0).S("").H(0).S("").H(0).S("").H(0).S("").H(0).T("/MAT");
		w.T("BODY").I(2);
		// The two nested Body calls write the two bodies counted by BODY.
		Body(Body(w)).T("/BOD").T("/BOB");
		return w;
	}

	class Surface : Control
	{
		/// <summary>
		/// Exposes the protected OnMouseMove, so the engine's mouse handler can be fed coordinates
		/// without a real mouse.
		/// </summary>
		public void MoveMouse(int x, int y)
		{
			OnMouseMove(new MouseEventArgs(MouseButtons.None, 0, x, y, 0));
		}
	}

	[Fact]
	public void MathsFollowDirect3D()
	{
		// The axis has length 2, but the expected result is that of a unit Y axis: (1,0,0) turns
		// to (0,0,-1).
		Quaternion q = Quaternion.RotationAxis(new Vector3(0, 2, 0), (float)(Math.PI / 2));
		Vector3 v = Vector3.TransformCoordinate(new Vector3(1, 0, 0), Matrix.RotationQuaternion(q));
		Assert.Equal(-1, v.Z, 5);
		Assert.Equal(0, v.X, 5);

		Matrix m = Matrix.Scaling(new Vector3(2, 3, 4)) * Matrix.RotationQuaternion(q) * Matrix.Translation(new Vector3(10, 20, 30));
		// Scale, then rotate, then translate; inverting m brings (1,2,3) back within 4 decimal
		// places.
		Vector3 back = Vector3.TransformCoordinate(Vector3.TransformCoordinate(new Vector3(1, 2, 3), m), Matrix.Invert(m));
		Assert.Equal(1, back.X, 4);
		Assert.Equal(2, back.Y, 4);
		Assert.Equal(3, back.Z, 4);

		// a box turned by 90 degrees about Y swaps its X and Z extents
		BoundingBox box = MeshOps.Transform(new BoundingBox(new Vector3(-1, -2, -3), new Vector3(1, 2, 3)), Matrix.RotationQuaternion(q));
		// The box's extents are 2, 4 and 6; after a quarter turn about Y, X spans 6 and Z spans 2.
		Assert.Equal(6, MeshOps.Size(box).X, 4);
		Assert.Equal(2, MeshOps.Size(box).Z, 4);
	}

	[Fact]
	public void BinaryModelLoadsMaterialsBodiesAndBounds()
	{
		Model model = ModelBinaryLoader.LoadModel(Bob().Start(), null, "ship");
		Assert.Equal("test", model.info);
		Model.Material6 mat = (Model.Material6)Assert.Single(model.materials);
		Assert.Equal("hull", mat.small.texture);
		Assert.Equal(255, mat.small.ambient.R);
		Assert.Equal(255, mat.small.specular.R); // 300 clamped
		Assert.Equal(2, model.mesh.Count);
		Assert.Equal(Model.VertexIndices.Flags.cockpit, model.mesh[0].indices[0].flags);
		Assert.Equal(3, model.mesh[0].indices[0][0].count);
		Assert.Equal(new Vector3(-5000, -5000, 0), model.boundingBox.Minimum);
		Assert.Equal(new Vector3(5000, 5000, 0), model.boundingBox.Maximum);

		float d;
		// A ray from z = -100 along +z meets the triangle at the origin, 100 away. At (4000,4000)
		// it passes outside, since the top vertex is at (0,5000).
		Assert.True(model.mesh[0].mesh.Intersects(new Ray(new Vector3(0, 0, -100), new Vector3(0, 0, 1)), out d));
		Assert.Equal(100, d, 3);
		Assert.False(model.mesh[0].mesh.Intersects(new Ray(new Vector3(4000, 4000, -100), new Vector3(0, 0, 1)), out d));

		Writer broken = Bob();
		// Cutting off the last four bytes removes the closing /BOB tag, so loading must throw.
		broken.SetLength(broken.Length - 4);
		Assert.Throws<BinaryLoader.ReadException>(() => ModelBinaryLoader.LoadModel(broken.Start(), null, "broken"));
	}

	[Fact]
	public void BinarySceneLoadsNodesAndFrames()
	{
		Writer w = new Writer();
		// Version 6, followed by the count of two paths written below.
		w.T("CUT1").I(6, 2);
		w.T("PATH").I(0).S("ships\\ship").I(0, -1, 0x40).T("NAME").S("hull").T("/NAM")
			.T("CONS").I(1, 7).F(0.5).T("/CON").I(0, 2).T("STAT")
			.I(0x2, 100, 200, 300).F(0.25, 0, 1, 0).I(500, 0)
			.I(0x10, 0, -1).T("/STA").T("/PAT");
		w.T("PATH").I(1).S("ships\\part").I(0, 0, 0x80, 0, 0).T("/PAT");
		w.T("/CUT");

		Scene scene = new SceneBinaryLoader(null).Load(w.Start(), null);
		Assert.Equal(6, scene.version);
		Scene.ModelNode body = Assert.IsType<Scene.ModelNode>(scene[0]);
		Assert.Equal("hull", body.name);
		Assert.Equal("ships\\part", scene[1].resourceName);
		Assert.Equal(2, body.frames.Count);
		Assert.Equal(-1, body.frames[1].index);

		scene.Update(new GraphicObject.Transformations(0)); // the second node has no frames
		Vector3 x = Vector3.TransformCoordinate(new Vector3(1, 0, 0), body.transform.globalTransform);
		// Unit X lands at X 100 and Z 299: the frame's position (100,200,300) plus a rotation that
		// carries unit X onto -1 in Z.
		Assert.Equal(100, x.X, 3);
		Assert.Equal(299, x.Z, 3);
	}

	[Fact]
	public void TextSceneLoadsPathsEndedByIndexOrByTheNextPath()
	{
		// The first path ends where the next P begins. The second gives cockpit index 2 and the
		// resource name 123.
		string text = "// a scene\n/----\nVER: 6;\n"
			+ "P 0; B ships\\ship; N hull; b\n{ 0x2; 100; 200; 300; 0.25; 0; 1; 0; 500; 1; }\n"
			+ "P 1; B 123; C 2; F 0; j\n{ 0x0; 1; 2; 3; 0; -1; }\n";
		Stream s = new MemoryStream(Encoding.ASCII.GetBytes(text));
		Assert.Equal(MimeType.textSene, MimeTypeProbe.GetMimeType(s));

		Scene scene = new SceneTextLoader().Load(s, "scene.bod");
		Assert.Equal(6, scene.version);
		Assert.IsType<Scene.ModelNode>(scene[0]);
		Assert.Equal("hull", scene[0].name);
		Assert.Equal(300, scene[0].frames[0].position.Z);
		Assert.Equal(Scene.ObjectFlags.scene, scene[1].flags);
		Assert.Equal(2, scene[1].cockpitIndex);
		Assert.Equal("123", scene[1].resourceName);
	}

	[Fact]
	public void PickingSelectsTheModelUnderTheMouse()
	{
		// A unique temp name keeps runs from touching each other's files.
		string path = Path.Combine(Path.GetTempPath(), "x3e-viewer-" + Guid.NewGuid().ToString("N") + ".bob");
		File.WriteAllBytes(path, Bob().ToArray());
		// Only six bytes long, so LoadFile returns null and traces a message naming the file.
		File.WriteAllBytes(path + ".bad", new byte[] { 0x42, 0x4F, 0x42, 0x31, 0, 0 });
		Surface surface = new Surface();
		surface.Size = new System.Drawing.Size(200, 100);
		// an editor without game files or settings
		X3DEngine engine = new X3DEngine(surface, (IX3Editor)new FakeHost(typeof(IX3Editor)).GetTransparentProxy());
		try
		{
			Scene.Node node;
			using (GALRALIX.X2Core.X2FD.File file = GALRALIX.X2Core.X2FD.File.Open(path))
				node = engine.LoadFile(file);
			Assert.IsType<Scene.ModelNode>(node);
			using (GALRALIX.X2Core.X2FD.File file = GALRALIX.X2Core.X2FD.File.Open(path + ".bad"))
				Assert.Null(engine.LoadFile(file));
			Assert.Contains(Trace.messages, m => m.Contains(".bad"));

			engine.OnUpdateScene();
			// (100, 50) is the centre of the 200 by 100 surface.
			surface.MoveMouse(100, 50); // the camera looks at the origin, inside the triangle
			engine.OnRender();
			Assert.Same(node, engine.selectedObject);

			// The corner ray misses the triangle, so the selection is cleared.
			surface.MoveMouse(0, 0);
			engine.OnRender();
			Assert.Null(engine.selectedObject);
		}
		finally
		{
			engine.Dispose();
			surface.Dispose();
			File.Delete(path);
			File.Delete(path + ".bad");
		}
	}

	[Fact]
	public void TestWindowOpensOnItsEngineAndCloses()
	{
		dxWindow window = new dxWindow();
		window.Show();
		Application.DoEvents();
		window.Close();
		// Closing a shown, non-modal form disposes it.
		Assert.True(window.IsDisposed);
	}
}
