/*
 * Ordered attribute list with lookup by name, ignoring case.
 */
using System;
using System.Collections.Generic;


namespace GALRALIX.X3E.TextResourceEditor.Renderer
{
	internal class AttributeList : List<Attribute>
	{
		public Attribute this[string name]
		{
			get
			{
				return Find(name);
			}
		}

		public Attribute Find(string name)
		{
			// Yields the first match, or null if no name matches.
			return Find(delegate(Attribute a) { return String.Compare(a.name, name, true) == 0; } );
		}
	}
}
