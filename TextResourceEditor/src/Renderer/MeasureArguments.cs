/*
 * Carries a Graphics and a width for measuring; Clone is shallow, so copies share the same
 * Graphics.
 */
using System;
using System.Drawing;


namespace GALRALIX.X3E.TextResourceEditor.Renderer
{
	internal class MeasureArguments : ICloneable
	{
		public Graphics graphics = null;
		public int width = 0;

		public MeasureArguments Clone()
		{
			return (MeasureArguments) MemberwiseClone();
		}


		#region ICloneable Members
		object ICloneable.Clone()
		{
			return Clone();
		}
		#endregion
	}
}
