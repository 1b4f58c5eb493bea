/*
 * Vertex layouts for Direct3D 9 buffers, each pairing its fields with the matching vertex format
 * flags and its marshalled size in bytes.
 */
using System.Runtime.InteropServices;
using SlimDX.Direct3D9;
using SlimDX;

namespace GALRALIX.X3E.ThreeDeeViewer.Graphics
{
	static class Vertex
	{
		public struct Position
		{
			public Vector3 position;

			public Position(float x, float y, float z)
			{
				position = new Vector3(x, y, z);
			}

			public static VertexFormat format {
				get { return VertexFormat.Position; }
			}

			public static int sizeInBytes {
				// Marshal.SizeOf measures the unmanaged layout, here 12 bytes for the three floats
				// of the Vector3.
				get { return Marshal.SizeOf(typeof(Position)); }
			}
		}

		public struct PositionColored
		{
			public Vector3 position;
			public int color;	// Diffuse is a packed 32-bit colour
			public PositionColored(float x, float y, float z, Color4 c)
			{
				position = new Vector3(x, y, z);
				// ToArgb packs the four float channels into one 32-bit integer.
				color = c.ToArgb();
			}
			public static VertexFormat format {
				get { return VertexFormat.Position | VertexFormat.Diffuse; }
			}
			public static int sizeInBytes {
				// 16 bytes: 12 for the position plus 4 for the packed colour.
				get { return Marshal.SizeOf(typeof(PositionColored)); }
			}
		}
	}
}
