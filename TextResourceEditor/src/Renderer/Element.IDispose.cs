using System;

namespace GALRALIX.X3E.TextResourceEditor.Renderer
{
	/// <summary>
	/// A memóriafelasználás csökkentése miatt az új fa elkészülte
	/// után tehát nem kell a régit megtartani.
	/// 
	/// Ez nem protected, mert a rekurzió elejét akarjuk kezelni itt.
	/// </summary>
	internal partial class Element
	{
		void IDisposable.Dispose()
		{
			Dispose();
		}

		/// <summary>
		/// Disposes the whole subtree depth-first, then empties the list, so children are never
		/// reused afterwards.
		/// </summary>
		public virtual void Dispose()
		{
			foreach (Element e in children)
			{
				e.Dispose();
			}
			children.Clear();

			if (computedStyle != null)
			{
				computedStyle.Dispose();
			}
			computedStyle = null;
		}
	}
}
