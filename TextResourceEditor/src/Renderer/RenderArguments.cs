/*
 * Carries a Graphics for rendering; Clone copies shallowly, so the copy uses the same Graphics.
 */
using System;
using System.Drawing;


namespace GALRALIX.X3E.TextResourceEditor.Renderer
{
	internal class RenderArguments : ICloneable
	{
		public Graphics graphics = null;

		public RenderArguments Clone()
		{
			return (RenderArguments) MemberwiseClone();
		}


		#region ICloneable Members
		object ICloneable.Clone()
		{
			return Clone();
		}
		#endregion
	}
}
