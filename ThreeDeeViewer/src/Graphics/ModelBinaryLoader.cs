/*
 * Reads a BOB1 model from a stream into a Model with materials and one Direct3D mesh per body. It
 * throws ReadException on a wrong tag, on a model without bodies, or on a face that names a point
 * outside its body. LoadModel walks the sections in order, LoadMaterial and its helpers read one
 * material in the layout of the material version, and LoadBody turns each body's points and parts
 * into a mesh. Reading leaves the stream just past the closing BOB tag.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using SlimDX;
using SlimDX.Direct3D9;
using GALRALIX.Data;

namespace GALRALIX.X3E.ThreeDeeViewer.Graphics
{
	//
	// Loads a binary model (BOB1), as the BOD compiler writes it. Big-endian; floats are 16.16 fixed point,
	// strings zero-terminated, each section closes with its end tag:
	//   BOB1 [INFO string /INF] version
	//   [MATn count materials /MAT]               n = 1, 3, 5 or 6, fields as in the Model.Material classes
	//   BODY count
	//     size flags
	//     POIN count (x y z)* /POI
	//     PART count (flags faceCount (material p1 p2 p3 smoothing u1 v1 u2 v2 u3 v3)*)* /PAR
	//   /BOD /BOB
	// Every body becomes one LOD: a vertex per face corner, faces grouped by part and material into subsets.
	//
	class ModelBinaryLoader : BinaryLoader
	{
		/// <summary>
		/// Its last byte is zero so that it matches any MATn tag once LoadModel masks off the low
		/// byte, which holds the version digit.
		/// </summary>
		static readonly int MAT_HEADER = FourCC.Create("MAT\0");
		static readonly int BODY_HEADER = FourCC.Create("BODY");
		static readonly int POINT_HEADER = FourCC.Create("POIN");
		static readonly int PART_HEADER = FourCC.Create("PART");

		public static Model LoadModel(Stream s, Device device, string name)
		{
			Model model = new Model(name);
			CheckHeader(s, BOB_HEADER);
			// The INFO section is optional and is read only when the next tag is INFO.
			if (s.PeekInt() == INFO_HEADER)
			{
				model.info = LoadStringSection(s, INFO_HEADER);
			}
			s.ReadInt(); // version

			int mat = s.PeekInt();
			// For a tag MAT6 the low byte is the character 6, so the version becomes '6' - '0' =
			// 6.
			if ((mat & ~0xFF) == MAT_HEADER)
			{
				s.ReadInt();
				model.materials.version = (mat & 0xFF) - '0';
				for (int i = s.ReadInt(); i > 0; i--)
				{
					model.materials.Add(LoadMaterial(s, model.materials.version));
				}
				// The closing tag is derived from the tag actually read, so it carries the same
				// version digit.
				CheckHeader(s, EndTag(mat));
			}

			CheckHeader(s, BODY_HEADER);
			int bodies = s.ReadInt();
			// At least one body is required, because the first body supplies the model's bounding
			// box.
			if (bodies == 0)
			{
				throw new ReadException(s, "The model has no bodies.");
			}
			for (int i = 0; i < bodies; i++)
			{
				// Only the first body updates the model's bounds; the other bodies become further
				// LODs without changing them.
				model.mesh.Add(LoadBody(s, device, i == 0 ? model : null));
			}
			CheckHeader(s, EndTag(BODY_HEADER));
			CheckHeader(s, EndTag(BOB_HEADER));
			model.mesh.sizeModifier = 1; // the points are in scene units
			return model;
		}

		static Model.Material LoadMaterial(Stream s, int version)
		{
			if (version == 6)
			{
				Model.Material6 m6 = new Model.Material6();
				m6.index = s.ReadShort();
				m6.flags = s.ReadInt();
				// Only flags exactly equal to FLAG_BIG select the shader layout; any other value
				// reads the small layout.
				if (m6.flags == Model.Material6.FLAG_BIG)
				{
					m6.big = new Model.Material6.BigMaterial();
					m6.big.technique = s.ReadShort();
					m6.big.shaderName = s.ReadString();
					for (int i = s.ReadShort(); i > 0; i--)
					{
						Model.Material6.BigMaterial.Value v = new Model.Material6.BigMaterial.Value();
						v.name = s.ReadString();
						int type = s.ReadShort();
						// Text values are strings and types below float1 are ints; otherwise type
						// - 1 floats follow, so type 4 reads three floats.
						if (type == (int)Model.Material6.BigMaterial.ValueType.text)
							v.value = s.ReadString();
						else if (type < (int)Model.Material6.BigMaterial.ValueType.float1)
							v.value = s.ReadInt();
						else
						{
							float[] f = new float[type - 1];
							for (int j = 0; j < f.Length; j++)
								f[j] = s.ReadFloat();
							v.value = f;
						}
						m6.big.Add(v);
					}
				}
				else
				{
					m6.small = new Model.Material6.SmallMaterial();
					m6.small.index = m6.index;
					m6.small.texture = s.ReadString();
					LoadMaterial3(s, m6.small);
					m6.small.lightMap = LoadMap(s);
					m6.small.map4 = LoadMap(s);
					m6.small.map5 = LoadMap(s);
				}
				return m6;
			}

			// Versions 1 and 3 get their own classes, and any other version reaching this line is
			// read as Material5.
			Model.Material1 m = (version == 1 ? new Model.Material1() : version == 3 ? new Model.Material3() : new Model.Material5());
			m.index = s.ReadShort();
			// Version 5 stores the texture as a name, while versions 1 and 3 store a number that
			// is kept as its decimal text.
			m.texture = (version == 5 ? s.ReadString() : s.ReadShort().ToString());
			if (version == 1)
			{
				LoadColors(s, m);
			}
			else
			{
				LoadMaterial3(s, (Model.Material3)m);
			}
			if (version == 5)
			{
				((Model.Material5)m).lightMap = LoadMap(s);
			}
			return m;
		}

		// colours, then the fields Material3 adds to Material1
		static void LoadMaterial3(Stream s, Model.Material3 m)
		{
			LoadColors(s, m);
			m.transparency = s.ReadInt();
			m.selfIllumination = s.ReadShort();
			m.shininess = new Model.Pair<short, short>(s.ReadShort(), s.ReadShort());
			m.destinationBlend = s.ReadShort() != 0;
			m.twoSided = s.ReadShort() != 0;
			m.wireframe = s.ReadShort() != 0;
			m.textureValue = s.ReadShort();
			m.enviromentMap = LoadMap(s);
			m.bumpMap = LoadMap(s);
		}

		static void LoadColors(Stream s, Model.Material1 m)
		{
			m.ambient = LoadColor(s);
			m.diffuse = LoadColor(s);
			m.specular = LoadColor(s);
		}

		static Color LoadColor(Stream s)
		{
			int r = s.ReadShort(), g = s.ReadShort(), b = s.ReadShort();
			// Components are read as shorts and clamped to 0..255, so 300 becomes 255 and -4
			// becomes 0.
			return Color.FromArgb(Clamp(r), Clamp(g), Clamp(b));
		}

		static int Clamp(int c)
		{
			return Math.Max(0, Math.Min(255, c));
		}

		static Model.Pair<string, short> LoadMap(Stream s)
		{
			string name = s.ReadString();
			return new Model.Pair<string, short>(name, s.ReadShort());
		}

		// Reads one body into a LOD with its D3D mesh; the first body also gives the model its bounds.
		static Model.LOD LoadBody(Stream s, Device device, Model boundsOf)
		{
			Model.LOD lod = new Model.LOD();
			lod.size = s.ReadInt();
			lod.flags = s.ReadInt();

			CheckHeader(s, POINT_HEADER);
			Vector3[] points = new Vector3[s.ReadInt()];
			for (int i = 0; i < points.Length; i++)
			{
				points[i] = new Vector3(s.ReadInt(), s.ReadInt(), s.ReadInt());
				if (boundsOf != null)
				{
					// The first point starts the box, so bounds left over from before never leak
					// in.
					boundsOf.boundingBox.Minimum = (i == 0 ? points[i] : Vector3.Minimize(boundsOf.boundingBox.Minimum, points[i]));
					boundsOf.boundingBox.Maximum = (i == 0 ? points[i] : Vector3.Maximize(boundsOf.boundingBox.Maximum, points[i]));
				}
			}
			CheckHeader(s, EndTag(POINT_HEADER));

			List<Model.Vertex> verts = new List<Model.Vertex>();
			List<int> subsets = new List<int>();
			int subsetCount = 0;
			CheckHeader(s, PART_HEADER);
			for (int parts = s.ReadInt(); parts > 0; parts--)
			{
				Model.VertexIndices part = new Model.VertexIndices();
				part.flags = (Model.VertexIndices.Flags)s.ReadInt();
				// The sorted map makes a part's subsets come out in ascending material order, and
				// subset IDs are handed out in that order.
				SortedDictionary<int, List<Model.Vertex>> byMaterial = new SortedDictionary<int, List<Model.Vertex>>();
				for (int faces = s.ReadInt(); faces > 0; faces--)
				{
					int material = s.ReadInt();
					int[] p = { s.ReadInt(), s.ReadInt(), s.ReadInt() };
					s.ReadInt(); // smoothing group
					foreach (int index in p)
					{
						// All three indices are checked before any UV is read, so a bad index
						// stops reading in front of the face's UVs.
						if (index < 0 || index >= points.Length)
						{
							throw new ReadException(s, "Face uses point {0}, but the body has {1} points.", index, points.Length);
						}
					}
					// Every corner of a face shares one flat normal, taken from the cross product
					// of the edges from p0 to p1 and from p0 to p2.
					Vector3 normal = Vector3.Normalize(Vector3.Cross(points[p[1]] - points[p[0]], points[p[2]] - points[p[0]]));
					List<Model.Vertex> list;
					if (!byMaterial.TryGetValue(material, out list))
					{
						byMaterial.Add(material, list = new List<Model.Vertex>());
					}
					foreach (int index in p)
					{
						Model.Vertex v = new Model.Vertex();
						v.position = points[index];
						v.normal = normal;
						v.uv = new Vector2(s.ReadFloat(), s.ReadFloat());
						list.Add(v);
					}
				}
				foreach (KeyValuePair<int, List<Model.Vertex>> group in byMaterial)
				{
					Model.IndicesWithMaterial im = new Model.IndicesWithMaterial(group.Value.Count);
					im.materialIndex = group.Key;
					// The subset counter runs across all parts of the body, so IDs stay unique
					// within the LOD; subsets gets one entry per triangle, so a group of 6
					// vertices adds 2 entries.
					im.subsetID = subsetCount++;
					for (int i = 0; i < group.Value.Count / 3; i++)
					{
						subsets.Add(im.subsetID);
					}
					verts.AddRange(group.Value);
					part.Add(im);
				}
				lod.indices.Add(part);
			}
			CheckHeader(s, EndTag(PART_HEADER));

			// Every face corner already has its own vertex, so the index buffer is simply 0, 1, 2,
			// and so on.
			int[] indices = new int[verts.Count];
			for (int i = 0; i < indices.Length; i++)
			{
				indices[i] = i;
			}
			lod.verts = new Model.Vertices(verts.Count);
			// The face count is subsets.Count, one attribute per triangle, and the indices are
			// 32-bit.
			lod.mesh = new Mesh(device, subsets.Count, verts.Count, MeshFlags.Managed | MeshFlags.Use32Bit, Model.Vertex.declaration);
			lod.mesh.SetVertexData(verts.ToArray());
			lod.mesh.SetIndexData(indices);
			lod.mesh.SetAttributeData(subsets.ToArray());
			return lod;
		}
	}
}
