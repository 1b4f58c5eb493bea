// Stand-in for SlimDX.DirectInput (see Maths.cs): only the cooperative levels the viewer asks for.
using System;

namespace SlimDX.DirectInput
{
	[Flags]
	public enum CooperativeLevel { Nonexclusive = 2, Background = 8 }
}
