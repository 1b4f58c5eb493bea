/*
 * Keeps style properties in a list keyed by property name: lookups search linearly by name
 * equality, and setting a property replaces the entry with the same name or appends a new one.
 * Style is a plain list for declared properties. ComputedStyle adds a font built from the font
 * family, size, style, weight and text decoration entries, plus layout accessors that cast entries
 * to their enums. Init must run before font or lineHeight is used, and Dispose releases the font.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace GALRALIX.X3E.TextResourceEditor.Renderer
{
	/// <summary>List of style properties.</summary>
	class StylePropertyList : List<StyleProperty>
	{
		/// <summary>
		/// Returns null when no entry has that name; the inherited integer indexer still reaches
		/// entries by position.
		/// </summary>
		public StyleProperty this[StylePropertyName name]
		{ get { return this.Find(name); } }

		public StyleProperty Find(StylePropertyNamePart first)
		{ return this.Find(new StylePropertyName(first)); }

		public StyleProperty Find(StylePropertyNamePart first, StylePropertyNamePart second)
		{ return this.Find(new StylePropertyName(first, second)); }

		public StyleProperty Find(StylePropertyNamePart first, StylePropertyNamePart second,
			StylePropertyNamePart third)
		{
			return this.Find(new StylePropertyName(first, second, third));
		}

		public StyleProperty Find(StylePropertyName name)
		{
			int i = this.IndexOf(name);
			if (i < 0) return null;
			return this[i];
		}

		/// <summary>
		/// Compares names with ==, so a match depends on how StylePropertyName defines that
		/// operator.
		/// </summary>
		public int IndexOf(StylePropertyName name)
		{ return this.FindIndex(p => p.name == name); }

		public int IndexOf(StyleProperty prop)
		{ return this.IndexOf(prop.name); }

		public void SetProperty(StylePropertyName name, object value)
		{ this.SetProperty(new StyleProperty(name, value)); }

		public void SetProperty(StylePropertyNamePart first, object value)
		{ this.SetProperty(new StyleProperty(new StylePropertyName(first), value)); }

		public void SetProperty(StylePropertyNamePart first, StylePropertyNamePart second,
			object value)
		{ this.SetProperty(new StyleProperty(new StylePropertyName(first, second), value)); }

		/// <summary>
		/// Replaces an existing entry with the same name in place, so its position is kept;
		/// otherwise the property is appended at the end.
		/// </summary>
		public void SetProperty(StyleProperty prop)
 		{
			int i = this.IndexOf(prop);
			if (i >= 0)
				this[i] = prop;
			else
				this.Add(prop);
		}
	}

	/// <summary>List of style properties.</summary>
	class Style : StylePropertyList { }

	/// <summary>List of computed style properties. This means that all properties
	/// are converted to their final types and values. It also means that properties
	/// not specified in stylesheet appear here. Some of the properties are specific
	/// only to rendering.</summary>
	class ComputedStyle : StylePropertyList, IDisposable
	{
		public Font font { get; private set; }
		/// <summary>
		/// Throws if read before Init has created the font or after Dispose has cleared it.
		/// </summary>
		public int lineHeight { get { return font.Height; } }
		public PointF dpi { get; private set; }

		// Dispose resources.
		public void Dispose()
		{
			if (this.font != null) this.font.Dispose();
			this.font = null;
		}

		#region Font

		/// <summary>
		/// Needs font style, font weight and text decoration entries to exist, since a missing
		/// entry makes Find return null and reading value throws. Example: italic, bold and
		/// underline combine into Italic | Bold | Underline.
		/// </summary>
		private System.Drawing.FontStyle GetFontStyle()
		{
			FontStyle style = (FontStyle)this.Find(
				StylePropertyNamePart.font, StylePropertyNamePart.style).value;
			FontWeight weight = (FontWeight)this.Find(
				StylePropertyNamePart.font, StylePropertyNamePart.weight).value;
			TextDecoration decoration = (TextDecoration)this.Find(
				StylePropertyNamePart.text, StylePropertyNamePart.decoration).value;

			System.Drawing.FontStyle res = System.Drawing.FontStyle.Regular;
			switch (style)
			{
				case FontStyle.normal: res = System.Drawing.FontStyle.Regular; break;
				case FontStyle.italic: res = System.Drawing.FontStyle.Italic; break;
			}
			if (weight == FontWeight.bold) res |= System.Drawing.FontStyle.Bold;
			if (decoration == TextDecoration.underline) res |= System.Drawing.FontStyle.Underline;
			return res;
		}

		#endregion


		#region Init

		/// <summary>
		/// Convert.ToSingle accepts numeric values of other types as the size, such as the float
		/// font size set by the renderer window.
		/// </summary>
		public void Init(Graphics gr)
		{
			this.dpi = new PointF(gr.DpiX, gr.DpiY);
			string family = (string)this.Find(
				StylePropertyNamePart.font, StylePropertyNamePart.family).value;
			float size = Convert.ToSingle(this.Find(
				StylePropertyNamePart.font, StylePropertyNamePart.size).value);
			this.font = new Font(family, size, GetFontStyle(), GraphicsUnit.Point);
		}

		#endregion

		/// <summary>Style relevant to layout.</summary>
		public TextAlign textAlign
		{ get { return (TextAlign)this.Find(StylePropertyNamePart.text,
			StylePropertyNamePart.align).value; } }
		public ElementDisplay display
		{ get { return (ElementDisplay)this.Find(StylePropertyNamePart.display).value; } }
	}
}
