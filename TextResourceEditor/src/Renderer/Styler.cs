namespace GALRALIX.X3E.TextResourceEditor.Renderer
{
	/// <summary>
	/// Ez állítja be a style-okat.
	/// </summary>
	static class Styler
	{
		/// <summary>
		/// Writes the element's own declared style; ComputeStyle applies it last, so these override
		/// defaults and inherited values.
		/// </summary>
		private static void SetRulesForElement(Element e)
		{
			// Ehelyett lehetne Selectort csinálni, de úgy az már bonyolultabb,
			// okosabb lenne csak osztályokat létrehozni,
			// nekem most nem ez a feladatom.

			if (e.elementName == "#document")
			{
				// Width is a percentage of the available width; 100 fills it.
				e.style.SetProperty(StylePropertyNamePart.width, 100);
			}
			else if (e.elementName == "b")
			{
				e.style.SetProperty(StylePropertyNamePart.font, StylePropertyNamePart.weight, FontWeight.bold);
			}
			else if (e.elementName == "i")
			{
				e.style.SetProperty(StylePropertyNamePart.font, StylePropertyNamePart.style, FontStyle.italic);
			}
			else if (e.elementName == "center")
			{
				e.style.SetProperty(StylePropertyNamePart.text, StylePropertyNamePart.align, TextAlign.center);
			}
			else if (e.elementName == "left")
			{
				e.style.SetProperty(StylePropertyNamePart.text, StylePropertyNamePart.align, TextAlign.left);
			}
			else if (e.elementName == "right")
			{
				e.style.SetProperty(StylePropertyNamePart.text, StylePropertyNamePart.align, TextAlign.right);
			}
			else if (e.elementName == "justify")
			{
				e.style.SetProperty(StylePropertyNamePart.text, StylePropertyNamePart.align, TextAlign.justify);
			}
			else if (e.elementName == "author" || e.elementName == "title")
			{
				e.style.SetProperty(StylePropertyNamePart.display, ElementDisplay.block);
				e.style.SetProperty(StylePropertyNamePart.padding, StylePropertyNamePart.bottom, 5); // px
			}
			else if (e.elementName == "text")
			{
				e.style.SetProperty(StylePropertyNamePart.display, ElementDisplay.block);
				e.style.SetProperty(StylePropertyNamePart.width, 100);
			}
			else if (e.elementName == "br")
			{
				e.style.SetProperty(StylePropertyNamePart.display, ElementDisplay.block); // mert csak így tudom jól kezelni
			}
			else if (e.elementName == "select")
			{
				e.style.SetProperty(StylePropertyNamePart.text, StylePropertyNamePart.decoration, TextDecoration.underline);
			}
		}

		private static bool IsInherited(StyleProperty prop)
		{
			return IsInherited(prop.name);
		}

		private static bool IsInherited(StylePropertyName name)
		{
			// Only color, font and text properties pass to children; width, display and padding
			// fall back to defaults.
			bool isInherited = false;
			if (name.first == StylePropertyNamePart.color ||
				name.first == StylePropertyNamePart.font ||
				name.first == StylePropertyNamePart.text)
			{
				isInherited = true;
			}

			return isInherited;
		}

		/// <summary>
		/// Computation means, that we define what style we will use.
		/// (gyerek-szülő kapcs. és default beállítás után megvan, hogy mit fogunk használni)
		/// </summary>
		public static void ComputeStyle(Element e)
		{
			// The parent must already be computed, since its computedStyle is read below, so
			// styles are computed top-down.
			SetRulesForElement(e); // css directives for this element type

			// Category: Computed
			e.computedStyle = CreateDefaultStyle(); // at first create style with default rules

			// Category: Inherited
			if (e.parent != null)
			{
				foreach (StyleProperty prop in e.parent.computedStyle)
				{
					if (IsInherited(prop))
					{
						e.computedStyle.SetProperty(prop); // else: prop-val stays as default
					}
				}
			}

			foreach (StyleProperty prop in e.style)
			{
				e.computedStyle.SetProperty(prop);
			}
		}

		private static ComputedStyle CreateDefaultStyle()
		{
			ComputedStyle s = new ComputedStyle();

			// col
			s.SetProperty(StylePropertyNamePart.color, "black");

			// font
			s.SetProperty(StylePropertyNamePart.font, StylePropertyNamePart.family, "Arial");
			s.SetProperty(StylePropertyNamePart.font, StylePropertyNamePart.size, 12);
			s.SetProperty(StylePropertyNamePart.font, StylePropertyNamePart.style, FontStyle.normal);
			s.SetProperty(StylePropertyNamePart.font, StylePropertyNamePart.weight, FontWeight.normal);

			// text
			s.SetProperty(StylePropertyNamePart.text, StylePropertyNamePart.decoration, TextDecoration.none);
			s.SetProperty(StylePropertyNamePart.text, StylePropertyNamePart.align, TextAlign.left);

			// layout
			s.SetProperty(StylePropertyNamePart.width, 0); // 0 means default width => "widthless elements"
			s.SetProperty(StylePropertyNamePart.display, ElementDisplay.inline);

			// padding
			s.SetProperty(StylePropertyNamePart.padding, StylePropertyNamePart.top, 0);
			s.SetProperty(StylePropertyNamePart.padding, StylePropertyNamePart.bottom, 0);
			s.SetProperty(StylePropertyNamePart.padding, StylePropertyNamePart.left, 0);
			s.SetProperty(StylePropertyNamePart.padding, StylePropertyNamePart.right, 0);

			return s;
		}
	}
}
