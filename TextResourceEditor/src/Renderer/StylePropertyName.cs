/*
 * Holds a style property name as up to three parts, with unused parts set to
 * StylePropertyNamePart.none, and compares names part by part so that equality and the hash code
 * agree, which lets the struct serve as a key in hashed collections.
 */
namespace GALRALIX.X3E.TextResourceEditor.Renderer
{
	/// <summary>Name of a style property made of up to three parts (e.g. font-size, padding-left).</summary>
	struct StylePropertyName
	{
		public StylePropertyNamePart first;
		public StylePropertyNamePart second;
		public StylePropertyNamePart third;

		/// <summary>
		/// Missing parts are filled with none, so a name built from one part equals the same part
		/// passed with two explicit none parts.
		/// </summary>
		public StylePropertyName(StylePropertyNamePart first)
			: this(first, StylePropertyNamePart.none, StylePropertyNamePart.none)
		{
		}

		public StylePropertyName(StylePropertyNamePart first, StylePropertyNamePart second)
			: this(first, second, StylePropertyNamePart.none)
		{
		}

		public StylePropertyName(StylePropertyNamePart first, StylePropertyNamePart second,
			StylePropertyNamePart third)
		{
			this.first = first;
			this.second = second;
			this.third = third;
		}

		public static bool operator ==(StylePropertyName a, StylePropertyName b)
		{
			return a.first == b.first && a.second == b.second && a.third == b.third;
		}

		public static bool operator !=(StylePropertyName a, StylePropertyName b)
		{
			return !(a == b);
		}

		public override bool Equals(object obj)
		{
			// Null or a boxed value of any other type gives false.
			return obj is StylePropertyName && this == (StylePropertyName)obj;
		}

		public override int GetHashCode()
		{
			// Each part gets its own byte, so parts 1, 2 and 3 hash to 0x030201; part values below
			// 256 keep every name's hash distinct.
			return (int)first | (int)second << 8 | (int)third << 16;
		}
	}
}
