/*
 * A leaf holding one line of text, drawn with TextRenderer in the computed style's font at its
 * absolute location. It uses a colour cached whenever a non-null computed style is assigned. Its
 * Measure override does nothing, so measuring leaves its size and offset unchanged.
 */
using System.Drawing;
using System.Windows.Forms;

namespace GALRALIX.X3E.TextResourceEditor.Renderer
{
	/// <summary>
	/// Olyan szöveget reprezentál, ami csak egyetlen sorból áll.
	/// </summary>
	internal class TextLine: Element
	{
		/// <summary>
		/// Flag-ek a TextRenderer-hez
		/// </summary>
		public const TextFormatFlags FLAGS =
			TextFormatFlags.ExpandTabs |
			TextFormatFlags.NoPrefix |
			TextFormatFlags.PreserveGraphicsClipping |
			TextFormatFlags.PreserveGraphicsTranslateTransform |
			TextFormatFlags.NoPadding;

		#region Fields

		public string text;

		Color color;
		#endregion

		#region IDispose

		public override void Dispose()
		{
			// Clearing the style first makes the base Dispose see null, so it skips disposing the
			// style object.
			computedStyle = null;
			base.Dispose();
		}
		#endregion

		#region Methods

		public override string ToString()
		{
			return "#line: " + text;
		}
		#endregion

		#region Protected methods

		protected override void OnStyleChanged()
		{
			// The colour may already be a Color, or a name string such as the default "black",
			// which Color.FromName converts.
			object val = computedStyle.Find(StylePropertyNamePart.color).value;

			if (val is Color)
			{
				color = (Color)val;
			}
			else
			{
				color = Color.FromName((string)val);
			}
		}
		#endregion

		#region Compute methods

		public override void Measure(MeasureArguments args)
		{
		}
		#endregion


		#region Rendering

		public override void Render(RenderArguments args)
		{
			// Because the location comes from the rectangle, it includes every ancestor's offset.
			TextRenderer.DrawText(args.graphics, text, computedStyle.font,
				 rectangle.Location, color, FLAGS);
		}
		#endregion
	}
}
