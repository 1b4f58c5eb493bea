using System;

namespace GALRALIX.X3E.ToolCommon
{
	/// <summary>
	/// An object of an editor's object list: it has a number, a name to show and can be copied.
	/// </summary>
	internal abstract class ListObject<T> : ICloneable
	{
		public int index;

		public abstract string name { get; set; }

		public abstract object CloneObject();

		/// <summary>
		/// Lets MainWindow copy and paste any list object without knowing its type.
		/// </summary>
		object ICloneable.Clone()
		{
			return CloneObject();
		}

		public override string ToString()
		{
			return name;
		}
	}
}
