/*
 * Maps Direct3D 9 surface formats to bit counts: depth bits, stencil bits, and bits per colour
 * channel; any format not listed gives 0.
 */
using SlimDX.Direct3D9;

namespace GALRALIX.SOLVETOR
{
	static class BitExtractor
	{
		public static int GetDepthBits(Format format)
		{

			switch (format) {
			case Format.D32: return 32;
			case Format.D24X8: return 24;
			case Format.D24X4S4: return 24;
			case Format.D24SingleS8: return 24;
			case Format.D16: return 16;
			case Format.D16Lockable: return 16;
			case Format.D15S1: return 15;
			case Format.D32SingleLockable: return 32;
			case Format.D24S8: return 24;
			default: return 0;
			}
		}

		/// <summary>
		/// Depth-only formats such as D32 or D16 fall to the default and give 0 stencil bits.
		/// </summary>
		public static int GetStencilBits(Format format)
		{
			switch (format) {
			case Format.D15S1: return 1;
			case Format.D24X4S4: return 4;
			case Format.D24S8: return 8;
			case Format.D24SingleS8: return 8;
			default: return 0;
			}
		}

		/// <summary>
		/// Gives bits for one colour channel, not for the whole pixel: R5G6B5 gives 5 though its
		/// green channel has 6, and R3G3B2 gives 2 though red and green have 3.
		/// </summary>
		public static int GetColorBits(Format format)
		{
			switch (format) {
			case Format.A8R8G8B8: return 8;
			case Format.X8R8G8B8: return 8;
			case Format.A8B8G8R8: return 8;
			case Format.R8G8B8: return 8;
			case Format.R5G6B5: return 5;
			case Format.X1R5G5B5: return 5;
			case Format.A1R5G5B5: return 5;
			case Format.A4R4G4B4: return 4;
			case Format.X4R4G4B4: return 4;
			case Format.R3G3B2: return 2;
			case Format.A8R3G3B2: return 2;
			case Format.A2B10G10R10: return 10;
			case Format.A2R10G10B10: return 10;
			case Format.A16B16G16R16: return 16;
			default: return 0;
			}
		}
	}
}
