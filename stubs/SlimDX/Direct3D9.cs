// Stand-in for SlimDX.Direct3D9 (see Maths.cs): the device takes every call and draws nothing; textures and
// materials only hold what they are given; the mesh keeps its vertices, faces and subsets for ray tests.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

namespace SlimDX.Direct3D9
{
	public enum FillMode { Point = 1, Wireframe = 2, WireFrame = 2, Solid = 3 }
	public enum TransformState { Projection = 3, World = 256 }
	public enum RenderState { FillMode = 8, Lighting = 137, Ambient = 139 }
	public enum LightType { Point = 1, Directional = 3 }
	public enum PrimitiveType { LineList = 2 }
	[Flags] public enum ClearFlags { Target = 1, ZBuffer = 2 }
	[Flags] public enum VertexFormat { Position = 0x002, Normal = 0x010, Diffuse = 0x040, Texture1 = 0x100 }
	[Flags] public enum MeshFlags { Use32Bit = 0x001, Managed = 0x220 }
	public enum DeclarationType : byte { Float2 = 1, Float3 = 2, Unused = 17 }
	public enum DeclarationMethod : byte { Default = 0 }
	public enum DeclarationUsage : byte { Position = 0, Normal = 3, TextureCoordinate = 5 }

	public enum Format
	{
		R8G8B8 = 20, A8R8G8B8 = 21, X8R8G8B8 = 22, R5G6B5 = 23, X1R5G5B5 = 24, A1R5G5B5 = 25,
		A4R4G4B4 = 26, R3G3B2 = 27, A8R3G3B2 = 29, X4R4G4B4 = 30, A2B10G10R10 = 31, A8B8G8R8 = 32,
		A2R10G10B10 = 35, A16B16G16R16 = 36, D16Lockable = 70, D32 = 71, D15S1 = 73, D24S8 = 75, D24X8 = 77,
		D24X4S4 = 79, D16 = 80, D32SingleLockable = 82, D24SingleS8 = 83,
	}

	public class Buffer
	{
	}

	public struct VertexElement
	{
		public short Stream, Offset;
		public DeclarationType Type;
		public DeclarationMethod Method;
		public DeclarationUsage Usage;
		public byte UsageIndex;

		public static readonly VertexElement VertexDeclarationEnd =
			new VertexElement(255, 0, DeclarationType.Unused, DeclarationMethod.Default, 0, 0);

		public VertexElement(short stream, short offset, DeclarationType type, DeclarationMethod method,
			DeclarationUsage usage, byte usageIndex)
		{
			Stream = stream;
			Offset = offset;
			Type = type;
			Method = method;
			Usage = usage;
			UsageIndex = usageIndex;
		}
	}

	public struct Material
	{
		public Color4 Diffuse, Ambient;
	}

	public struct Light
	{
		public LightType Type;
		public Color4 Diffuse;
		public Vector3 Direction, Position;
		public float Range;
	}

	public class PresentParameters
	{
		public int BackBufferWidth, BackBufferHeight;
	}

	/// <summary>
	/// Every member of this stub Device is empty: nothing is cleared, drawn or presented, and
	/// DrawSubset on Mesh likewise draws nothing. In SlimDX these calls go to Direct3D 9.
	/// </summary>
	public class Device : IDisposable
	{
		public Device(IntPtr windowHandle, PresentParameters presentParameters)
		{
		}

		public Material Material { get; set; }

		public void Reset(PresentParameters presentParameters) { }
		public void Clear(ClearFlags flags, Color4 color, float z, int stencil) { }
		public void BeginScene() { }
		public void EndScene() { }
		public void Present() { }
		public void SetTransform(TransformState state, Matrix value) { }
		public void SetRenderState(RenderState state, int value) { }
		public void SetRenderState(RenderState state, bool value) { }
		public void SetTexture(int sampler, Texture texture) { }
		public void SetLight(int index, Light light) { }
		public void EnableLight(int index, bool enable) { }
		public void DrawUserPrimitives<T>(PrimitiveType type, int primitiveCount, T[] data) where T : struct { }
		public void Dispose() { }
	}

	public class Texture : IDisposable
	{
		/// <summary>
		/// The stream is ignored and an empty texture is returned. SlimDX instead loads the image
		/// from the stream into a texture on the device.
		/// </summary>
		public static Texture FromStream(Device device, Stream stream)
		{
			return new Texture();
		}

		public void Dispose() { }
	}

	// Holds the vertex bytes laid out by the declaration, the triangle list and each face's subset.
	public class Mesh : IDisposable
	{
		byte[] m_vertices;
		int[] m_indices;
		int[] m_attributes;
		int m_stride, m_positionOffset;

		/// <summary>
		/// The device and flags are ignored. The mesh keeps its data in managed arrays instead of
		/// Direct3D buffers.
		/// </summary>
		public Mesh(Device device, int faceCount, int vertexCount, MeshFlags options, VertexElement[] declaration)
		{
			m_indices = new int[faceCount * 3];
			m_attributes = new int[faceCount];
			foreach (VertexElement e in declaration)
			{
				if (e.Stream == 0 && e.Type != DeclarationType.Unused)
					m_stride = Math.Max(m_stride, e.Offset + (e.Type == DeclarationType.Float2 ? 8 : 12));
				if (e.Usage == DeclarationUsage.Position && e.Type == DeclarationType.Float3)
					m_positionOffset = e.Offset;
			}
			m_vertices = new byte[vertexCount * m_stride];
		}

		public void SetVertexData<T>(T[] data) where T : struct
		{
			GCHandle h = GCHandle.Alloc(data, GCHandleType.Pinned);
			try
			{
				Marshal.Copy(h.AddrOfPinnedObject(), m_vertices, 0, Math.Min(m_vertices.Length, data.Length * Marshal.SizeOf(typeof(T))));
			}
			finally
			{
				h.Free();
			}
		}

		public void SetIndexData(int[] data)
		{
			Array.Copy(data, m_indices, Math.Min(data.Length, m_indices.Length));
		}

		public void SetAttributeData(int[] data)
		{
			Array.Copy(data, m_attributes, Math.Min(data.Length, m_attributes.Length));
		}

		public void DrawSubset(int subset) { }

		Vector3 Position(int index)
		{
			int o = index * m_stride + m_positionOffset;
			return new Vector3(BitConverter.ToSingle(m_vertices, o), BitConverter.ToSingle(m_vertices, o + 4),
				BitConverter.ToSingle(m_vertices, o + 8));
		}

		// The nearest face the ray hits, from either side.
		public bool Intersects(Ray ray, out float distance)
		{
			distance = float.MaxValue;
			float d;
			for (int i = 0; i + 2 < m_indices.Length; i += 3)
			{
				if (Ray.Intersects(ray, Position(m_indices[i]), Position(m_indices[i + 1]), Position(m_indices[i + 2]), out d)
					&& d < distance)
					distance = d;
			}
			bool hit = distance != float.MaxValue;
			if (!hit)
				distance = 0;
			return hit;
		}

		public void Dispose() { }
	}
}
