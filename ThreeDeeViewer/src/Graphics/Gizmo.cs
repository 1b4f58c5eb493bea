/*
 * Abstract GraphicObject subtype that can only be created through derived classes.
 */
using SlimDX;
using SlimDX.Direct3D9;

namespace GALRALIX.X3E.ThreeDeeViewer.Graphics
{
	abstract class Gizmo : GraphicObject
	{
		protected Gizmo()
		{
		}
	}
}
