/*
 * Draws Windows-style 3D borders by calling the native user32 DrawEdge function. The device
 * context's raw handle is taken, the rectangle is copied into a native layout, and the style and
 * side flags are passed through as integers.
 */
using System;
using System.Drawing;
using System.Windows.Forms.VisualStyles;
using System.Runtime.InteropServices;

namespace GALRALIX.UI
{
	internal static class EdgeRenderer
	{
		#region Draw Edge

		#region Supporting Types

		/// <summary>
		/// The fields must stay in left, top, right, bottom order, because the native call reads
		/// them in that sequence.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		private struct RECT
		{
			public int left;
			public int top;
			public int right;
			public int bottom;
		}

		#region Style

		[Flags]
		private enum Style: int
		{
			RaisedOuter = 0x0001,
			SunkenOuter = 0x0002,
			RaisedInner = 0x0004,
			SunkenInner = 0x0008
		}

		#endregion Style

		#region Edges

		[Flags]
		public enum Edges: int
		{
			Left = 0x0001,
			Top = 0x0002,
			Right = 0x0004,
			Bottom = 0x0008,
			Rectangle = 0x000f
		}

		#endregion Edges

		#region EdgeStyle

		public enum EdgeStyle: int
		{
			/// <summary>
			/// Each style pairs one outer bit with one inner bit, so Etched is 0x0002 | 0x0004 =
			/// 0x0006.
			/// </summary>
			Raised = (int)(Style.RaisedInner | Style.RaisedOuter),
			Sunken = (int)(Style.SunkenInner | Style.SunkenOuter),
			Etched = (int)(Style.SunkenOuter | Style.RaisedInner),
			Bump = (int)(Style.RaisedOuter | Style.SunkenInner)
		}

		#endregion EdgeStyle

		#endregion Supporting Types

		#region Draw Edge Implementation

		[DllImport("user32")]
		private static extern bool DrawEdge(IntPtr hDC, ref RECT rect, int edge, int flags);

		public static void DrawEdge(System.Drawing.IDeviceContext dc, Rectangle rect, Edges edge, EdgeStyle style)
		{
			DrawEdge(dc, rect, edge, style, EdgeEffects.None);
		}

		public static void DrawEdge(IDeviceContext dc, Rectangle rect, Edges edge, EdgeStyle style, EdgeEffects effects)
		{
			IntPtr hdc = dc.GetHdc();

			//Create a call-compatible rectangle from the one provided
			RECT r = new RECT() {left = rect.Left, top = rect.Top, right = rect.Right, bottom = rect.Bottom};

			//Call the underlying DrawEdge
			DrawEdge(hdc, ref r, (int)style, (int)edge | (int)effects);

			// This pairs with the GetHdc call above, so the context can be used normally again.
			dc.ReleaseHdc();
		}

		#endregion Draw Edge Implementation

		#endregion DrawEdge
	}
}
