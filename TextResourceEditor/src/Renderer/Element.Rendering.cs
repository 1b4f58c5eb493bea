using System;
using System.Collections.Generic;
using System.Drawing;

namespace GALRALIX.X3E.TextResourceEditor.Renderer
{
	/// <summary>
	/// Itt vannak a rendereléshez kapcsolódó elemek.
	/// </summary>
	internal partial class Element
	{
		#region Helper classes

		/// <summary>
		/// Ha nem fér el egy sorban, akkor sorok szerint rendezem őket.
		/// </summary>
		protected class Row : List<Element>
		{
			public Size size; // a sor összesített mérete

			/// <summary>
			/// Hozzáadja e-t a sorhoz, és aktualizálja a
			/// sor méretét, ha szükséges.
			/// </summary>
			/// <param name="e">Új elem, amit a végére fűz</param>
			public new void Add(Element e)
			{
				base.Add(e);
				// Widths add up and height is the tallest item: 30x12 then 40x16 gives 70x16.
				size.Width += e.size.Width;
				size.Height = Math.Max(size.Height, e.size.Height);
			}
		}

		/// <summary>
		/// A soroknak a listája
		/// </summary>
		protected class RowList : List<Row>
		{
			/// <summary>
			/// Csak az utolsó sort adja ki.
			/// </summary>
			public Row actRow
			{
				get
				{
					if (Count > 0)
					{
						return this[Count - 1];
					}
					else
					{
						return null;
					}
				}
			}

			/// <summary>
			/// Hozzáad egy új üres sort a lista végére.
			/// </summary>
			public void AddNew()
			{
				Add(new Row());
			}
		}

		protected class MeasureParams
		{
			public Point pos;
			public MeasureArguments ma;
			public int availWidth;
			public RowList rows = new RowList();
		}

		private struct Padding
		{
			public int left;
			public int right;
			public int top;
			public int bottom;

			public int horizontal
			{
				get { return left + right; }
			}

			public int vertical
			{
				get { return top + bottom; }
			}
		}
		#endregion

		#region Rendering - Measuring

		/// <summary>
		/// Rekurzív utat járja be, ha szül.
		/// Ha strukt.elem, akkor measure() már nem rekurzív, mert
		/// arra a layout algoritmusa kell,
		/// azonban egy strukt.elemnek lehet szöv.elem. (child)
		/// 
		/// Ezt a rekurzív módszert azért vagyok kénytelen választani,
		/// mert inline elemek esetén nem biztos, hogy strukturális elem a szülő.
		/// Lehet, hogy inline is, aztán két inline + egy block a gyerek.
		/// Mondjuk pont ez akkor, amikor Warning-os az xsd (storyelement)
		/// </summary>
		private void RecursiveMeasure(Element parent, MeasureParams a)
		{
			// actRow is null on an empty list, so a first row is guaranteed before any Add.
			if (a.rows.actRow == null)
			{
				a.rows.AddNew();
			}

			bool overLap;
			foreach (Element e in parent.children)
			{
				if (e is TextElement)
				{
					TextElement te = (TextElement)e;
					te.CreateLines(a.ma.graphics, a.availWidth, a.pos.X, out overLap);
					// Rebuild from X 0 only away from the row start; at 0 a retry would repeat the
					// same input.
					if (overLap && a.pos.X > 0)
					{
						te.CreateLines(a.ma.graphics, a.availWidth, 0, out overLap);
					}

					foreach (Element tl in te.children)
					{
						// Wrap when the line exceeds the remaining width: availWidth 200, X 150
						// and a line of 60 gives 60 > 50.
						if (tl.size.Width > a.availWidth - a.pos.X) // ha kiment, új sorba
						{
							a.pos.Y += a.rows.actRow.size.Height; // előző sor végéhez
							a.pos.X = 0;
							a.ma.width = a.availWidth;
							a.rows.AddNew();
						}

						tl.offset = a.pos;
						a.pos.X += tl.size.Width;
						a.rows.actRow.Add(tl);
					}
				}
				else
				{
					if (e.elementName == "br")
					{
						if (a.rows.actRow.Count == 0)
						{
							// An empty row gets this element's lineHeight so a lone br still moves
							// Y down.
							a.rows.actRow.size = new Size(0, computedStyle.lineHeight);
						}

						a.pos.Y += a.rows.actRow.size.Height;

						a.pos.X = 0;
						a.rows.AddNew();
					}
					else if (e.computedStyle.display == ElementDisplay.block)
					{
						e.Measure(a.ma);
						if (a.rows.actRow.Count > 0)
						{
							a.pos.Y += a.rows.actRow.size.Height;

							a.pos.X = 0;
							a.rows.AddNew();
						}

						e.offset = a.pos;
						a.rows.actRow.Add(e);

						a.pos.Y += a.rows.actRow.size.Height;
						a.pos.X = 0;
						a.rows.AddNew();
					}
					else
					{
						// Inline non-text parents share the same rows and position, so their
						// children flow inline.
						RecursiveMeasure(e, a);
					}
				}
			}
		}

		public virtual void Measure(MeasureArguments args)
		{
			size = Size.Empty;
			MeasureParams mp = new MeasureParams();
			// Cloned because wrapping overwrites ma.width, so the caller's arguments stay
			// unchanged.
			mp.ma = args.Clone();
			mp.availWidth = args.width;

			Measure(mp);
		}

		private Padding GetPadding()
		{
			Padding p = new Padding();
			p.left = (int)computedStyle.Find(StylePropertyNamePart.padding, StylePropertyNamePart.left).value;
			p.right = (int)computedStyle.Find(StylePropertyNamePart.padding, StylePropertyNamePart.right).value;
			p.top = (int)computedStyle.Find(StylePropertyNamePart.padding, StylePropertyNamePart.top).value;
			p.bottom = (int)computedStyle.Find(StylePropertyNamePart.padding, StylePropertyNamePart.bottom).value;
			return p;
		}

		protected void Measure(MeasureParams pars)
		{
			RecursiveMeasure(this, pars);
			foreach (Row r in pars.rows)
			{
				size.Width = Math.Max(size.Width, r.size.Width);
				size.Height += r.size.Height;
			}

			int width = (int)computedStyle.Find(StylePropertyNamePart.width).value;
			if (width > 0)
			{
				// Width is a percentage of the available width: 50 of 333 gives 166.5, rounded to
				// even 166; padding is added later.
				size.Width =(int) Math.Round( width / 100.0 * pars.availWidth);
			}

			Padding padding = GetPadding();
			int space;
			foreach (Row r in pars.rows)
			{
				space = size.Width - r.size.Width;
				foreach (Element e in r)
				{
					// Padding shifts offsets after the rows are built, so alignment works inside
					// the content width.
					e.offset.X += padding.left;
					e.offset.Y += padding.top;
					switch (e.parent.computedStyle.textAlign)
					{
						case TextAlign.center:
							e.offset.X += space / 2;
							break;
						case TextAlign.right:
							// Right alignment keeps each element's distance from the row end
							// against size.Width: width 200, row 120, X 30 gives X 110.
							space = r.size.Width - e.offset.X;
							e.offset = new Point(size.Width - space, e.offset.Y);
							break;
					}
				}
			}
			size.Height += padding.vertical;
			size.Width += padding.horizontal;
		}

		public virtual void Render(RenderArguments args)
		{
			RenderArguments newRa = args.Clone();
			foreach (Element e in children)
			{
				e.Render(newRa);
			}
		}
		#endregion
	}
}
