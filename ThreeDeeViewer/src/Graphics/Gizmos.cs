using System.Collections.Generic;
using System.Drawing;
using SlimDX;
using SlimDX.Direct3D9;
using GALRALIX.SOLVETOR;

namespace GALRALIX.X3E.ThreeDeeViewer.Graphics
{
	// A gizmo drawn as coloured lines in its own space, unlit.
	abstract class LineGizmo : Gizmo
	{
		protected List<Vertex.PositionColored> m_lines = new List<Vertex.PositionColored>();

		protected void AddLine(Vector3 a, Vector3 b, Color4 color)
		{
			m_lines.Add(new Vertex.PositionColored(a.X, a.Y, a.Z, color));
			m_lines.Add(new Vertex.PositionColored(b.X, b.Y, b.Z, color));
		}

		/// <summary>
		/// Lighting is switched off because the vertices carry their colour and no normal, and
		/// switched back on for the objects drawn after. A LineList takes two vertices per line.
		/// </summary>
		public override void Present(Device device, Engine.WorldTransformations transforms)
		{
			if (!visible)
			{
				return;
			}
			device.SetTransform(TransformState.World, GetGlobalTransform(transforms));
			device.SetRenderState(RenderState.Lighting, false);
			device.DrawUserPrimitives(PrimitiveType.LineList, m_lines.Count / 2, m_lines.ToArray());
			device.SetRenderState(RenderState.Lighting, true);
		}
	}

	// Square grid on the XZ plane, 20000 wide, a line every 1000.
	class Grid : LineGizmo
	{
		public Grid(Device device)
		{
			// i runs from -10 to 10, giving 21 lines along Z and 21 along X; i = 3 puts them at x
			// = 3000 and z = 3000. The centre lines (i = 0) are darker.
			for (int i = -10; i <= 10; i++)
			{
				Color4 color = (i == 0 ? Color.DimGray : Color.DarkGray);
				AddLine(new Vector3(i * 1000, 0, -10000), new Vector3(i * 1000, 0, 10000), color);
				AddLine(new Vector3(-10000, 0, i * 1000), new Vector3(10000, 0, i * 1000), color);
			}
		}
	}

	// The edges of a box of the given size around transform.position.
	class SelectionBox : LineGizmo
	{
		/// <summary>
		/// The box is a unit cube, so the scale is the edge length on each axis.
		/// </summary>
		public Vector3 size
		{
			get { return transform.scale; }
			set { transform.scale = value; }
		}

		public SelectionBox(Device device)
		{
			// The corners of a unit cube from -0.5 to 0.5, with bit 0 for X, bit 1 for Y and bit 2
			// for Z. An edge is added only towards a corner where a clear bit is set, so each of
			// the 12 edges appears once: corner 0 gives three, corner 7 none.
			for (int i = 0; i < 8; i++)
			{
				Vector3 a = new Vector3((i & 1) - 0.5f, ((i >> 1) & 1) - 0.5f, ((i >> 2) & 1) - 0.5f);
				for (int bit = 1; bit < 8; bit <<= 1)
				{
					if ((i & bit) == 0)
					{
						Vector3 b = a;
						if (bit == 1) b.X += 1; else if (bit == 2) b.Y += 1; else b.Z += 1;
						AddLine(a, b, Color.Yellow);
					}
				}
			}
		}
	}

	// The X (red), Y (green) and Z (blue) axes from the gizmo's origin.
	class AxisGizmo : LineGizmo
	{
		protected const float LENGTH = 1000;
		protected static readonly Vector3[] axes = { new Vector3(1, 0, 0), new Vector3(0, 1, 0), new Vector3(0, 0, 1) };
		protected static readonly Color4[] colors = { Color.Red, Color.Lime, Color.Blue };

		public AxisGizmo(Device device)
		{
			for (int i = 0; i < 3; i++)
			{
				AddLine(Vector3.Zero, axes[i] * LENGTH, colors[i]);
			}
		}
	}

	// The axes with arrow heads: the handle to move an object along an axis.
	class MovingGizmo : AxisGizmo
	{
		public MovingGizmo(Device device)
			: base(device)
		{
			// Each head is two strokes from the tip back to 85% of the length, offset by 5% along
			// the next axis. For X that is from (1000,0,0) to (850,±50,0).
			for (int i = 0; i < 3; i++)
			{
				Vector3 tip = axes[i] * LENGTH;
				Vector3 back = axes[i] * (LENGTH * 0.85f);
				Vector3 side = axes[(i + 1) % 3] * (LENGTH * 0.05f);
				AddLine(tip, back + side, colors[i]);
				AddLine(tip, back - side, colors[i]);
			}
		}
	}
}
