using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace GALRALIX.X3E.TextResourceEditor.Renderer
{
	/// <summary>
	/// Plain text of an element. Measuring word-wraps it into <see cref="TextLine"/> children.
	/// </summary>
	internal class TextElement : Element
	{
		static readonly Regex s_words = new Regex(@"\s*\S+\s*|\s+");

		public string text;

		public TextElement(string text)
		{
			this.text = text;
		}

		/// <summary>
		/// Breaks the text into lines: the first one gets availWidth - startX, the others availWidth.
		/// overlap tells that not even the first word fitted into the first line.
		/// </summary>
		public void CreateLines(Graphics gr, int availWidth, int startX, out bool overlap)
		{
			children.Clear();
			overlap = false;
			string line = "";
			int width = availWidth - startX;
			foreach (Match word in s_words.Matches(text))
			{
				string candidate = line + word.Value;
				if (line.Length > 0 && Measure(gr, candidate.TrimEnd()).Width > width)
				{
					AddLine(gr, line.TrimEnd());
					width = availWidth;
					candidate = word.Value.TrimStart();
				}
				else if (line.Length == 0 && children.Count == 0 && Measure(gr, candidate.TrimEnd()).Width > width)
					overlap = true;
				line = candidate;
			}
			if (line.Length > 0)
				AddLine(gr, line);
		}

		// measured with a bar after the text, as Mono leaves trailing white space out
		private Size Measure(Graphics gr, string s)
		{
			Size size = TextRenderer.MeasureText(gr, s + "|", computedStyle.font, new Size(int.MaxValue, int.MaxValue), TextLine.FLAGS);
			size.Width -= TextRenderer.MeasureText(gr, "|", computedStyle.font, new Size(int.MaxValue, int.MaxValue), TextLine.FLAGS).Width;
			return size;
		}

		private void AddLine(Graphics gr, string s)
		{
			TextLine line = new TextLine();
			line.text = s;
			line.size = Measure(gr, s);
			line.size.Height = System.Math.Max(line.size.Height, computedStyle.lineHeight);
			children.Add(line);
			line.computedStyle = computedStyle;
		}

		public override string ToString()
		{
			return "#text: " + text;
		}
	}
}
