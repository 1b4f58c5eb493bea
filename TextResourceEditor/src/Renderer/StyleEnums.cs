/*
 * Value sets for rendering style properties: named colors, display mode, font style and weight,
 * text alignment and decoration, and the name parts that combine into style property names.
 */
namespace GALRALIX.X3E.TextResourceEditor.Renderer
{
	/// <summary>Named colors.</summary>
	enum ColorName
	{
		black = 0,
		blue = 1,
		cyan = 2,
		green = 3,
		magenta = 4,
		red = 5,
		yellow = 6,
		white = 7,
		reset = 8
	}

	enum ElementDisplay
	{
		inline = 0,
		block = 1
	}

	enum FontStyle
	{
		normal = 0,
		italic = 1
	}

	enum FontWeight
	{
		normal = 0,
		bold = 1
	}

	/// <summary>Parts of a style property name.</summary>
	enum StylePropertyNamePart
	{
		/// <summary>
		/// Parts combine up to three at a time, such as font then family, into one property name.
		/// </summary>
		none = 0,
		font = 1,
		color = 2,
		text = 3,
		width = 4,
		display = 5,
		padding = 6,
		family = 7,
		size = 8,
		style = 9,
		align = 10,
		weight = 11,
		decoration = 12,
		left = 13,
		top = 14,
		right = 15,
		bottom = 16
	}

	enum TextAlign
	{
		left = 0,
		right = 1,
		center = 2,
		justify = 3
	}

	enum TextDecoration
	{
		none = 0,
		underline = 1
	}
}
