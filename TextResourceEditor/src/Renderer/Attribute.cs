/*
 * Holds a named attribute whose value stays null unless the two-argument constructor supplies one.
 */
using System;


namespace GALRALIX.X3E.TextResourceEditor.Renderer
{
	internal class Attribute
	{
		public string name { get; private set; }
		public string value = null;

		public Attribute(string name)
		{
			this.name = name;
		}

		public Attribute(string name, string value)
		{
			this.name = name;
			this.value = value;
		}
	}
}
