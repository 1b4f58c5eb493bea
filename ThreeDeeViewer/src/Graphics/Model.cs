/*
 * Holds a loaded model's materials and level-of-detail meshes and turns them into Direct3D 9 state
 * for drawing. Loading code fills materials, mesh and boundingBox, and Init must then run once
 * with a device and file system. Init builds a parallel array of D3D materials and textures with
 * one slot per material index, scales the bounding box by the mesh's size modifier and derives a
 * bounding sphere from it. Present draws only the first LOD, binding each index run's texture by
 * material index before drawing its subset of the D3D mesh. Dispose releases the LODs and the
 * textures that Init created.
 */
using System;
using System.Collections.Generic;
using System.IO;
using SlimDX;
using SlimDX.Direct3D9;
using System.Drawing;
using GALRALIX.X2Core.X2FD;
using GALRALIX.X2Core.HFS;
using GALRALIX.SOLVETOR;
using File = GALRALIX.X2Core.X2FD.File;
using Path = System.IO.Path;
using Exception = System.Exception;

namespace GALRALIX.X3E.ThreeDeeViewer.Graphics
{
    #region Model
    class Model : IDisposable
    {
        /// <summary>
        /// Mutable two-field value used by the material classes to pair a string or short with a
        /// short.
        /// </summary>
        public struct Pair<T1, T2>
        {
            public Pair(T1 first, T2 second)
            {
                this.first = first;
                this.second = second;
            }
            public T1 first;
            public T2 second;
        }

        /// <summary>
        /// m_scale is set only by Init, with sizeModifier in all three axes.
        /// </summary>
        public Vector3 scale { get { return m_scale; } }
        public string info;
        public string fileName { get { return m_fileName; } }

        #region Materials
        /// <summary>
        /// Root of the material hierarchy. The version decides how CreateTexture treats a material:
        /// below mat6 it must be a MaterialWithTexture, and at mat6 it must be a Material6.
        /// </summary>
        public abstract class Material
        {
            public enum Version
            {
                mat1 = 1,
                mat3 = 3,
                mat5 = 5,
                mat6 = 6,
            };
            protected Version m_version;
            public Version version { get { return m_version; } }
            public Material(Version version) { m_version = version; }
        }
        public class MaterialWithTexture : Material
        {
            public string texture;
            public MaterialWithTexture(Version v)
                : base(v)
            {
            }
        }
        public class Material1 : MaterialWithTexture
        {
            public short index;
            public System.Drawing.Color ambient, diffuse, specular;
            public Material1() : base(Version.mat1) { }
        }
        public class Material3 : Material1
        {
            public Pair<short, short> shininess;
            public Pair<string, short> enviromentMap, bumpMap;
            /// <summary>
            /// The base Material1 constructor sets mat1 first, and this line overwrites it so the
            /// subclass reports its own version. Material5 and SmallMaterial repeat the same
            /// pattern.
            /// </summary>
            public Material3()
            {
                m_version = Version.mat3;
            }
            public int transparency;
            public short selfIllumination;
            public bool destinationBlend;
            public bool twoSided;
            public bool wireframe;
            public short textureValue;
        }
        public class Material5 : Material3
        {
            public Pair<string, short> lightMap;
            public Material5()
            {
                m_version = Version.mat5;
            }
        }
        /// <summary>
        /// Holds one of two layouts. GetTextureFile reads big whenever it is non-null and falls
        /// back to small only when big is null.
        /// </summary>
        public class Material6 : Material
        {
            public short index;
            public int flags;
            public static int FLAG_BIG = 33554432;
            public Material6() : base(Version.mat6) { }
            public class SmallMaterial : Material5
            {
                public SmallMaterial()
                {
                    m_version = Version.mat6;
                }
                public Pair<string, short> map4, map5;
            };
            /// <summary>
            /// A list of named values plus a technique and shader name, searched by name through
            /// the indexer below.
            /// </summary>
            public class BigMaterial : List<BigMaterial.Value>
            {
                public struct Value
                {
                    public string name;
                    public object value;
                    static public Value empty = new Value();
                }
                public enum ValueType
                {
                    integer = 0,
                    boolean = 1,
                    float1 = 2,
                    float2 = 3,
                    float3 = 4,
                    float4 = 5,
                    text = 8,
                }
                public short technique;
                public string shaderName;

                /// <summary>
                /// Linear search that returns the first entry whose name matches. A missing name
                /// yields Value.empty, whose name and value are both null, so a caller casting
                /// value to string gets null rather than an exception.
                /// </summary>
                public Value this[string name]
                {
                    get
                    {
                        foreach(Value v in this)
                        {
                            if (v.name == name)
                                return v;
                        }
                        return Value.empty;
                    }
                }
            }
            public SmallMaterial small;
            public BigMaterial big;
        }
        #endregion

        public class Materials : List<Material>
        {
            public int version;
        }

        #region Model data
        public class Mesh : List<LOD>, IDisposable
        {
            public float sizeModifier;
            public void Dispose()
            {
                foreach (LOD l in this)
                    l.Dispose();
            }
        }
        public class LOD : IDisposable
        {
            public int size;
            public int flags;
            public Vertices verts = new Vertices( 0);
            public VertexIndicesList indices = new VertexIndicesList();
            public SlimDX.Direct3D9.Mesh mesh; // d3d mesh, destroyed in Dispose()
            public void Dispose()
            {
                verts.Dispose();
                indices.Dispose();
                mesh.Dispose();
            }
        };
        
        // vertex data: float Position, Normal, Vector2(UV)
        public struct Vertex
        {
            /// <summary>
            /// Laid out as 12 bytes of position, 12 bytes of normal and 8 bytes of UV, which gives
            /// sizeBytes 32 and the offsets 0, 12 and 24 used in declaration.
            /// </summary>
            public Vector3 position;
            public Vector3 normal;
            public Vector2 uv;

            static VertexElement[] m_declaration = null;

            static public int sizeBytes { get { return 32; } }
            static public SlimDX.Direct3D9.VertexFormat format { get { return SlimDX.Direct3D9.VertexFormat.Normal | SlimDX.Direct3D9.VertexFormat.Position | SlimDX.Direct3D9.VertexFormat.Texture1; } }
            /// <summary>
            /// Built on first access and cached in m_declaration for every later call. It ends with
            /// VertexDeclarationEnd, as Direct3D 9 declarations require.
            /// </summary>
            static public VertexElement[] declaration
            {
                get
                {
                    if (m_declaration == null)
                    {
                        m_declaration = new VertexElement[] {
				            new VertexElement(0, 0, DeclarationType.Float3, DeclarationMethod.Default, DeclarationUsage.Position, 0),
				            new VertexElement(0, 12, DeclarationType.Float3, DeclarationMethod.Default, DeclarationUsage.Normal, 0),
				            new VertexElement(0, 24, DeclarationType.Float2, DeclarationMethod.Default, DeclarationUsage.TextureCoordinate, 0),
				            VertexElement.VertexDeclarationEnd 
			            };
                    } // if
                    return m_declaration;
                } // get()
            } // declaration
        }; // struct Vertex

        /// <summary>
        /// Records only a vertex count. Its Dispose releases nothing.
        /// </summary>
        public class Vertices : IDisposable
        {
            public enum VertexFlags
            {
                standard = 0x19,
                texture = 0x02,
                weirdStuff = 0x04
            };
            int m_numVerts;
            public int count { get { return m_numVerts; } }
            public void Dispose()
            {
            }
            public Vertices(int count)
            {
                m_numVerts = count;
            }
        };
        public class VertexIndicesList : List<VertexIndices>, IDisposable
        {
            public void Dispose()
            {
                foreach (VertexIndices vi in this)
                    vi.Dispose();
            }
        };
        public class VertexIndices : List<IndicesWithMaterial>, IDisposable
        {
            public enum Flags
            {
                bone = 0x0080,
                laser = 0x0200,
                cockpit = 0x8000,
                x3values = 0x10000000
            };
            public Flags flags;
            public void Dispose()
            {
                foreach (IndicesWithMaterial im in this)
                    im.Dispose();
            }
        }
        public class IndicesWithMaterial : IDisposable
        {
            /// <summary>
            /// Selects the slot in m_dxMaterials and m_dxTextures. An out-of-range value is handled
            /// by GetMat and GetTex.
            /// </summary>
            public int materialIndex;
            int m_count;
            public int subsetID; // drawn with dxMesh.DrawSubset(subsetID);

            public int count { get { return m_count; } }
            public IndicesWithMaterial(int count)
            {
                m_count = count;
            }
            public void Dispose() { }
        };
        public struct X3VectorData
        {
            public int pointIndex; // point for which this data is calculated
            public Vector3 tangent;
        };
        public class X3Vectors : List<X3VectorData>
        {
        };
        #endregion

        SlimDX.Vector3 m_scale;

        SlimDX.Direct3D9.Material[] m_dxMaterials;
        Texture[] m_dxTextures;
        private string m_fileName;
        /// <summary>
        /// Shared by all models and set once in the static constructor. Present applies it on every
        /// draw, while the per-material array filled by CreateMat is read through GetMat.
        /// </summary>
        static SlimDX.Direct3D9.Material m_mat;

        public BoundingBox boundingBox;
        public BoundingSphere boundingSphere;

        static Model()
        {
            m_mat = new SlimDX.Direct3D9.Material();
            m_mat.Diffuse = System.Drawing.Color.White;
            m_mat.Ambient = new SlimDX.Color4(0.5f, 0.5f, 0.5f);
        }
        public Materials materials = new Materials();
        public Mesh mesh = new Mesh();
        public Model(string modelName)
        {
            m_fileName = modelName;
        }
        /// <summary>
        /// Returns the index of the first LOD whose size is below lodLevel, or the last index if no
        /// LOD qualifies. Example: sizes 100, 50, 10 with lodLevel 60 give 1. With lodLevel 5 none
        /// qualify, num reaches 3 and 2 is returned. An empty mesh gives -1.
        /// </summary>
        public int lodToIndex(int lodLevel)
        {
            int num = 0;
            foreach (LOD l in mesh)
            {
                if (l.size < lodLevel)
                    return num;
                ++num;
            }
            return num - 1;
        }
        /// <summary>
        /// Fills both arrays in materials order, so index i in each matches materials[i] and any
        /// materialIndex pointing to it. A texture that cannot be found or loaded leaves a null
        /// slot rather than stopping the loop.
        /// </summary>
        void CreateDXMaterials(Device dev, Hfs fs)
        {
            m_dxMaterials = new SlimDX.Direct3D9.Material[materials.Count];
            m_dxTextures = new Texture[materials.Count];
            int i = 0;
            foreach (Material m in materials)
            {
                m_dxMaterials[i] = CreateMat(m);
                m_dxTextures[i] = CreateTexture(dev, m, fs);
                ++i;
            }
        }
        /// <summary>
        /// Must run after materials, mesh and boundingBox are filled, and before Present, GetMat or
        /// GetTex, which read the arrays built here. Each call multiplies the bounding box by
        /// sizeModifier again.
        /// </summary>
        public void Init(Device dev, Hfs fs)
        {
            CreateDXMaterials(dev, fs);
            m_scale = new Vector3(mesh.sizeModifier);
            boundingBox.Minimum = Vector3.Multiply(boundingBox.Minimum, mesh.sizeModifier);
            boundingBox.Maximum = Vector3.Multiply(boundingBox.Maximum, mesh.sizeModifier);
            SlimDX.Vector3 size = MeshOps.Size(boundingBox);
            // The sphere radius is half the largest extent. Example: sizeModifier 2 turns a box
            // from (-1,-2,0)-(1,2,3) into (-2,-4,0)-(2,4,6). If MeshOps.Size reports (4,8,6), the
            // radius is 4.
            float length = Math.Max(size.X, size.Y);
            length = Math.Max(length, size.Z);
            SlimDX.Vector3 center = MeshOps.Center(boundingBox);
            boundingSphere = new BoundingSphere(center, length / 2);
        }
        public void DeviceLost()
        {
        }
        public void DeviceReset(SlimDX.Direct3D9.Device dev) 
        {
        }

        File GetTextureFile(MaterialWithTexture m, Hfs fs)
        {
            return FindFile("tex\\true\\" + m.texture, fs);
        }
        /// <summary>
        /// Any exception from opening is logged through Trace and turned into null. Callers
        /// therefore test for null instead of catching.
        /// </summary>
        File FindFile(string vfsName, Hfs fs)
        {
            try
            {
                return fs.OpenFile(vfsName);
            }
            catch(Exception ex)
            {
                Trace.AddError("Error opening file: {0}.", ex.Message);
            }
            return null;
        }
        /// <summary>
        /// Big materials name the texture in t_DiffuseTexture. A small material whose texture
        /// passes Conversion.IsInteger uses the tex\true\ lookup. Any other name has its directory
        /// and extension stripped and is opened under dds\, so textures\hull.jpg becomes dds\hull.
        /// A missing t_DiffuseTexture leaves texName null and returns null.
        /// </summary>
        File GetTextureFile(Material6 m, Hfs fs)
        {
            File tf = null;
            string texName = null;
            if (m.big != null)
            {
                texName = (string)m.big["t_DiffuseTexture"].value;
            }
            else if (Conversion.IsInteger(m.small.texture))
            {
                tf = GetTextureFile(m.small, fs);
            }
            else
            {
                texName = m.small.texture;
            }

            if (texName != null)
            {
                texName = Path.GetFileNameWithoutExtension(texName);
                tf = FindFile("dds\\" + texName, fs);
            }
            return tf;
        }
        Texture CreateTexture(Device dev, Material m, Hfs fs)
        {
            File tf;
            // Versions below 6 are mat1, mat3 and mat5, whose classes all derive from
            // MaterialWithTexture, so the cast holds for them.
            if ((int)m.version < 6)
            {
                tf = GetTextureFile((MaterialWithTexture)m, fs);
            }
            else
            {
                tf = GetTextureFile((Material6)m, fs);
            }
            Texture tex = null;
            if (tf != null)
            {
                // The path is captured before loading so the error message can name the file. A
                // failed load is logged and returns null, just like a missing file.
                string path = tf.fileName;
                try
                {
                    return Texture.FromStream(dev, tf);
                }
                catch (Exception ex)
                {
                    Trace.AddError("Error loading texture {0}: {1}", path, ex.Message);
                }
            }
            return tex;
        }
        /// <summary>
        /// Every material gets white diffuse and half-grey ambient, and none of the fields of m are
        /// read.
        /// </summary>
        public SlimDX.Direct3D9.Material CreateMat(Material m)
        {
            SlimDX.Direct3D9.Material mat = new SlimDX.Direct3D9.Material();
            mat.Diffuse = System.Drawing.Color.White;
            mat.Ambient = new SlimDX.Color4(0.5f, 0.5f, 0.5f);
            return mat;
        }
        /// <summary>
        /// An index outside materials gives a default-constructed material instead of throwing.
        /// GetTex returns null in the same case, so that subset is drawn untextured.
        /// </summary>
        SlimDX.Direct3D9.Material GetMat(int matIdx)
        {
            if (matIdx < 0 || matIdx >= materials.Count)
                return new SlimDX.Direct3D9.Material();
            return m_dxMaterials[matIdx];
        }
        Texture GetTex(int matIdx)
        {
            if (matIdx < 0 || matIdx >= materials.Count)
                return null;
            return m_dxTextures[matIdx];
        }
        public void Present(Device device, Matrix worldTransform)
        {
            LOD lod = mesh[0];

            // SlimDX multiplies row vectors, so scaling by sizeModifier is applied before
            // worldTransform. This matches the bounding volumes scaled in Init.
            device.SetTransform(TransformState.World, SlimDX.Matrix.Scaling(scale) * worldTransform);
            device.Material = m_mat;
            foreach (VertexIndices vi in lod.indices)
            {
                // A cockpit-flagged group ends the whole draw through return, so groups after it
                // in the list are not drawn either.
                if ((vi.flags & VertexIndices.Flags.cockpit) > 0)
                    return;

                foreach (IndicesWithMaterial im in vi)
                {
                    // Texture stage 0 is reset for every run from that run's material slot, so a
                    // null slot clears any texture set by the previous run.
                    device.SetTexture(0, GetTex(im.materialIndex));
                    lod.mesh.DrawSubset(im.subsetID);
                }
            }
        }
        /// <summary>
        /// The disposed flag makes repeat calls do nothing. Texture slots left null by failed loads
        /// are skipped.
        /// </summary>
        public void Dispose()
        {
            if (disposed)
                return;
            mesh.Dispose();
            foreach(Texture tex in m_dxTextures)
            {
                if (tex != null)
                    tex.Dispose();
            }
            disposed = true;
        }
        bool disposed = false;
    };
    #endregion
}
