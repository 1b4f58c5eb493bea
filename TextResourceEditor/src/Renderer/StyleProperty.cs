/*
 * Pairs a style property name with an untyped value; the part-based constructors build the name
 * from one, two or three name parts, such as font and size.
 */
namespace GALRALIX.X3E.TextResourceEditor.Renderer
{
	class StyleProperty
	{
		public StylePropertyName name;
		/// <summary>
		/// Stored as object, so readers cast it back to the expected enum, string or number.
		/// </summary>
		public object value;

		public StyleProperty(StylePropertyName name, object value)
		{
			this.name = name;
			this.value = value;
		}

		public StyleProperty(StylePropertyNamePart first, object value)
		{
			name = new StylePropertyName(first);
			this.value = value;
		}

		public StyleProperty(StylePropertyNamePart first, StylePropertyNamePart second,
			object value)
		{
			name = new StylePropertyName(first, second);
			this.value = value;
		}

		public StyleProperty(StylePropertyNamePart first, StylePropertyNamePart second,
			StylePropertyNamePart third, object value)
		{
			name = new StylePropertyName(first, second, third);
			this.value = value;
		}
	}
}
