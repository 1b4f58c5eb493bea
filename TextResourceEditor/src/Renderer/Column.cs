/*
 * Lays out a "text" element in side-by-side columns. Measure sizes all rows at the width of one
 * column and puts them in the first column. Wrap then shifts rows between neighbouring columns to
 * even out their heights, and Measure moves each column's elements right and up into place. Col
 * keeps a running height so Wrap can compare columns without re-summing rows. The element's height
 * becomes that of the tallest column, and its width the full available width.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using GALRALIX.Collections;

namespace GALRALIX.X3E.TextResourceEditor.Renderer
{
	class Column : Element
	{
		public Column ()
			: base ("text")
			{
			}

		public override void Measure (MeasureArguments args)
			{
			// Get column count
			var attr = attributes["cols"];
			// A missing cols attribute means one column; values below 1 are raised to 1.
			int cols = attr != null ? Conversion.atoi (attr.value) : 1;
			if (cols < 1) 
				cols = 1;
			// Compute available width per column
			int availWidth = (args.width - ((cols - 1) * 10)) / cols;
            // measure normally
			var p = new MeasureParams ();
			p.ma = args.Clone();
			p.availWidth = availWidth;
			size = Size.Empty;

			Measure (p);

			// Estimate column balance
			size = Size.Empty;
            BetterList<Col> text_cols = new BetterList<Col> ();
			for (int i = 0; i < cols; i++) 
				text_cols.Add (new Col ());

            // Every row starts in the first column; only Wrap spreads them out.
            foreach (var row in p.rows) {
                text_cols.First.Add (row);
                }

            // Balance columns if required
            if (text_cols.Count > 1)
                Wrap (text_cols);

            // Reposition inside each column
            var offset = Point.Empty;
            foreach (var col in text_cols) {
                foreach (var row in col) {
                    foreach (var element in row) {
                        element.offset.X += offset.X;
                        // Rows were measured as one stack, so each later column's elements move up
                        // by the heights of the columns before it and right by a column width plus
                        // gap.
                        element.offset.Y -= offset.Y;
                        }
                    }
                size.Height = Math.Max (size.Height, col.height);
                offset.Y += col.height;
                offset.X += availWidth + 10;
                }

            size.Width = args.width;
			}

		class Col : BetterList<Row>
			{
			public int height {
				get;
				private set;
				}

			/// <summary>
			/// height is the sum of row heights only while rows change through these Add, Insert
			/// and Remove methods.
			/// </summary>
			new public void Add (Row row)
				{
				height += row.size.Height;
				base.Add (row);
				}

			new public void Insert (int index, Row row)
				{
				height += row.size.Height;
				base.Insert (index, row);
				}

			new public void Remove (Row row)
				{
				height -= row.size.Height;
				base.Remove (row);
				}
			}

        void Wrap (BetterList<Col> columns)
            {
			if (columns.Count < 2 || columns.First.Count == 0)
				return;

			// Collapse down
			bool collapsed;
			do {
				collapsed = false;
				for (int i = 0; i < columns.Count - 1; i++) {
					Col to = columns[i];
					Col from = columns[i+1];
					// Shifts only when the source stays at least as tall as the target afterwards,
					// e.g. 100 with a last row of 20 against 40 moves (80 >= 60), then 80 against
					// 60 stops.
					while (to.Count > 0 && to.height - to.Last.size.Height >= from.height + to.Last.size.Height) { // unconditionally shift last row if shifting will result in balance
						Row row = to.Last;
						to.Remove (row);
						from.Insert (0, row);
						collapsed = true;
						}
                    }
				}
			while (collapsed);

			// If left column is longer than right, move last of left to top of right
			int j;
			Row r;
			if (columns.First.height > columns.Last.height) {
				for (j = 0; j < columns.Count - 1; j++) {
					Col to = columns[j];
					Col from = columns[j+1];
					if (to.height > from.height) {
						r = to.Last;
						to.Remove (r);
						from.Insert (0, r);
						}
					}
				}

			// if any column is shorter than the one on the left, pull down help
			bool mustPull = false;
			for (int i = 0; i < columns.Count - 1; i++) {
				Col to = columns[i];
				Col from = columns[i+1];
				if (to.height < from.height) {
					mustPull = true;
					break;
					}
				}
			if (mustPull) {
				// Walks right to left, moving the first row of the right column to the end of any
				// shorter left neighbour.
				for (int i = columns.Count - 2; i >= 0; i--) {
					Col to = columns[i];
					Col from = columns[i+1];
					if (to.height < from.height) {
						var row = from.First;
						from.Remove (row);
						to.Add (row);
						}
					}
				}
            }
		}
	}
