using System;
using System.Collections.Generic;
using System.Text;
using System.Drawing;
using GALRALIX.X3E.TextResourceEditor.Renderer;

namespace GALRALIX.X3E.TextResourceEditor
{
	/// <summary>Parses EgoML text.</summary>
	class EgoMLParser
	{
		public const string TEST_STRING =
			"[center][b]Argon Navy Merchant Marine Program[/b][/center]\n\n" +
			"[justify][b]From:[/b]   Admiralty of the Argon Navy\n" +
			"[b]To:[/b]              %s\n" +
			"[b]Re:[/b]             Merchant Marine Military Personnel Program\n\n" +
			"The Admiralty of the Argon Navy regret to inform you that the Merchant Marine Military Personnel program has been suspended.  No military personnel transports are currently operating anywhere in Argon controlled space.";

		/// <summary>Reads single tag. Returns <see cref="Tag.Empty"/> if not possible.</summary>
		private Tag TryReadTag(string text, ref int index)
		{
			// On failure index is left unchanged. On success index ends on the closing ']', and
			// the caller's loop steps past it. A '[' met before any ']' means no tag.
			if (text[index] != '[') return Tag.Empty;

			string sTag = null;
			int i;
			for (i = index + 1; i < text.Length; i++)
			{
				char c = text[i];
				if (c == ']')
				{
					sTag = text.Substring(index + 1, i - index - 1);
					break;
				}
				else if (c == '[')
				{
					i = index;
					break;
				}
			}

			if (sTag == null) return Tag.Empty;

			index = i;
			// "[/b]" is a stop tag b, and "[br/]" is both start and stop br. "[]" has an empty but
			// non-null name, so it ends the pending text and is otherwise dropped.
			bool isStart = sTag.Length > 0 && sTag[0] != '/';
			bool isStop = false;
			if (sTag.Length > 0)
			{
				if (sTag[0] == '/')
				{
					sTag = sTag.Substring(1);
					isStop = true;
				}
				else if (sTag[sTag.Length - 1] == '/')
				{
					sTag = sTag.Substring(0, sTag.Length - 1);
					isStop = true;
				}
			}
			return new Tag(sTag, isStart, isStop);
		}

		/// <summary>Reads specialized secondary color tag. Returns
		/// <see cref="ColorInfo.Empty"/> if not possible.</summary>
		private ColorInfo TryReadColor(string text, ref int index)
		{
			// ESC is equal to \033; to make MSVS recognize this tag too,
			// \033 prefix is used instead of ESC
			// we support the following tags:
			//  \033R for red
			//  \033G for green
			//  \033B for blue
			//  \033Y for yellow
			//  \033C for cyan
			//  \033M for magenta
			//  \033W for white
			//  \033X for reset to default
			ColorInfo ci = ColorInfo.Empty;

			// Needs the four characters \033 plus one code letter. An unknown letter returns Empty
			// and leaves index unchanged; a match moves index past all five characters.
			if (text[index] == '\\' && text.Length - index >= 5)
			{
				string prefix = text.Substring(index, 4);
				if (prefix == @"\033")
				{
					char c = text[index + 4];
					switch (c)
					{
						case 'B': ci.color = Color.Blue; break;
						case 'G': ci.color = Color.Green; break;
						case 'C': ci.color = Color.Cyan; break;
						case 'M': ci.color = Color.Magenta; break;
						case 'R': ci.color = Color.Red; break;
						case 'W': ci.color = Color.White; break;
						case 'X': ci.isReset = true; break;
						case 'Y': ci.color = Color.Yellow; break;
					}
				}
			}
			if (!ci.isEmpty)
				index += 5;
			return ci;
		}

		private struct Tag
		{
			public string name;
			public bool isStart;
			public bool isStop;
			public string attributes { get; private set; }

			public Tag(string text, bool start, bool stop)
				: this()
			{
				this.isStart = start;
				this.isStop = stop;

				int i;
				// The name runs up to the first whitespace. Everything after it, including that
				// whitespace, becomes the attributes.
				for (i = 0; i < text.Length; i++)
					if (Char.IsWhiteSpace(text, i)) break;

				name = text.Substring(0, i);
				attributes = text.Substring(i);
			}

			/// <summary>
			/// The default struct has a null name, which is what isEmpty tests.
			/// </summary>
			public static readonly Tag Empty = new Tag();

			public bool isEmpty { get { return this.name == null; } }
		}

		private struct ColorInfo
		{
			public Color color;
			public bool isReset;
			
			public ColorInfo(bool empty)
			{
				color = Color.Empty;
				isReset = false;
			}

			public static ColorInfo Empty = new ColorInfo(true);

			public bool isEmpty
			{ get { return !this.isReset && this.color.IsEmpty; } }
		}

		#region Publics

		public static Document Parse(string text)
		{
			EgoMLParser parser = new EgoMLParser();
			return parser._Parse(text);
		}

		#endregion

		private Element CreateColorElement(ColorInfo ci)
		{
			Element elem = new Element("span");
			elem.style.SetProperty(new StyleProperty(
				StylePropertyNamePart.color, ci.color));
			return elem;
		}

		/// <summary>
		/// The document stays at the bottom of the stack and is never popped. Text collects in
		/// sbTmp and goes to the element on top whenever a tag or colour code ends it.
		/// </summary>
		private Document _Parse(string text)
		{
			Stack<Element> stack = new Stack<Element>();
			Tag brTag = new Tag("br", true, true);
			// ciStack is the colour span currently open on the stack. ciCur is a colour code just
			// read that has not yet become a span.
			ColorInfo ciStack = ColorInfo.Empty;
			ColorInfo ciCur = ColorInfo.Empty;

			Document doc = new Document();
			stack.Push(doc);

			// StringBuilder is faster than += and optimizes memory usage.
			StringBuilder sbTmp = new StringBuilder(text.Length);

			for (int i = 0; i < text.Length; i++)
			{
				// convert \r\n to [br]
				Tag tag = TryReadTag(text, ref i);
				// "\r\n" counts as a single [br], and so does a lone '\r' or '\n'.
				if (tag.isEmpty && (text[i] == '\r' || text[i] == '\n'))
				{
					if (text[i] == '\r' && i < text.Length - 1 && text[i + 1] == '\n')
						i++;  // let the following '\n' be ignored
					tag = brTag;
				}

				// read secondary color tags if necessary
				if (tag.isEmpty)
				{
					ciCur = TryReadColor(text, ref i);
					if (!ciCur.isEmpty)
					{
						// A new colour code first closes the open colour span and flushes its text
						// into it, so colour spans never nest.
						if (!ciStack.isEmpty && stack.Count > 1)
						{
							if (sbTmp.Length > 0)
								stack.Peek().children.Add(new TextElement(sbTmp.ToString()));
							sbTmp.Length = 0;
							stack.Pop();
							ciStack = ColorInfo.Empty;
						}

						if (ciCur.isReset)
						{
							ciCur = ColorInfo.Empty;
							ciStack = ciCur;
							// TryReadColor moved i past the code. Stepping back one lets the
							// loop's i++ land on the next character. Example: a code at 10 leaves
							// i at 15; i-- makes it 14, and the loop continues at 15.
							i--;
							continue;
						}
						else
						{
							// we need to process color tag as whole element, so let's
							// make it return originally read info later
							tag = new Tag("_color", true, false);
							// The code becomes a start tag "_color". Because ciCur is set, the
							// start branch builds a colour span instead of an element named
							// _color.
							i--;
						}
					}
				}

				// process tag or text content
				if (tag.isEmpty && i < text.Length)
				{
					// add plain text
					sbTmp.Append(text[i]);
				}
				else
				{
					// terminate current text
					if (sbTmp.Length > 0)
						stack.Peek().children.Add(new TextElement(sbTmp.ToString()));
					sbTmp.Length = 0;

					if (tag.isStart)
					{
						Element elem;
						if (!ciCur.isEmpty)
							elem = CreateColorElement(ciCur);
						else if (tag.name == "text")
							elem = new Column();
						else
							elem = new Element(tag.name);
						// get attributes
						CreateAttributes(tag, elem);

						// get style
						// default style
						CreateStyle(elem);

						// color
						if (!ciStack.isEmpty && stack.Count > 1)
							stack.Pop();
						stack.Peek().children.Add(elem);
						stack.Push(elem);
						if (!ciStack.isEmpty)
						{
							elem = CreateColorElement(ciStack);
							stack.Peek().children.Add(elem);
							stack.Push(elem);
						}
						// The span just pushed becomes the open colour that later tags close and
						// reopen.
						if (!ciCur.isEmpty)
						{
							ciStack = ciCur;
							ciCur = ColorInfo.Empty;
						}
					}
					if (tag.isStop)
					{
						if (!ciStack.isEmpty && stack.Count > 1)
							stack.Pop();
						// A stop tag pops only when its name matches the element on top. Any other
						// stop tag is ignored, and the document itself is never popped.
						if (stack.Count > 1 && tag.name == stack.Peek().elementName)
							stack.Pop();
						if (!ciStack.isEmpty)
						{
							Element elem = CreateColorElement(ciStack);
							stack.Peek().children.Add(elem);
							stack.Push(elem);
						}
					}
				}
			}

			// Text still pending goes to whatever element is open. Unclosed tags are not an error.
			if (sbTmp.Length > 0)
				stack.Peek().children.Add(new TextElement(sbTmp.ToString()));

			return doc;
		}

		/// <summary>Create default style for certain tag</summary>
		private void CreateStyle(Element e)
		{
			switch (e.elementName)
			{
				// Tags named after a colour, such as [red], use their own name as the colour
				// value.
				default: return;

				case "red":
				case "green":
				case "blue":
				case "cyan":
				case "magenta":
				case "white":
				case "yellow":
					e.style.SetProperty(new StyleProperty(StylePropertyNamePart.color, e.elementName));
					break;
			}
		}

		/// <summary>
		/// Reads pairs of the form name=value separated by spaces. A value in single quotes may
		/// contain spaces. Example: " a=1 b='x y'" gives a = "1" and b = "x y". Text after the last
		/// '=' with no further '=' is ignored.
		/// </summary>
		private void CreateAttributes(Tag tag, Element e)
		{
			// split text into attributes - this algorithm doesn't show degraded
			// performance with lots of atributes like parsing into string[]
			for (int i = 0; i < tag.attributes.Length; i++)
			{
				// read attribute name
				int first = i;
				while (i < tag.attributes.Length)
					if (tag.attributes[i] == '=') break; else i++;
				if (i == tag.attributes.Length) return;
				int last = i;

				Renderer.Attribute a = new Renderer.Attribute(tag.attributes.Substring(first, last - first).Trim());

				// read attribute value
				bool isText = false;
				i++;
				while (i < tag.attributes.Length)
				{
					if (tag.attributes[i] == '\'')
					{
						isText = !isText;
						if (!isText) break;
					}
					if (!isText && tag.attributes[i] == ' ') break;
					i++;
				}
				// When the value runs to the end, this step back keeps the substring below inside
				// the string. Example: "a=1" ends with i at 2, giving "1".
				if (i == tag.attributes.Length) i--;

				// parse value
				string sVal = tag.attributes.Substring(last + 1, i - last).Trim();
				if (sVal.Length > 1 && sVal[0] == '\'')
					sVal = sVal.Substring(1, sVal.Length - 2);
				a.value = sVal;

				// store it
				e.attributes.Add(a);
			}
		}
	}
}
