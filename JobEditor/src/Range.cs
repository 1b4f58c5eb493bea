/*
 * A List of int with one extra constructor that fills an inclusive span.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using GALRALIX.X2Core.Text;
using GALRALIX.X2Core.X2FD;
using GALRALIX.X2Core.StringResources;
using System.Windows.Forms;
using GALRALIX.X2Core;
using GALRALIX.X3E.JobEditor.Properties;

namespace GALRALIX.X3E.JobEditor
{
	internal class Range : List<int>
	{
		public Range()
		{}

		public Range(IEnumerable<int> source)
			: base(source)
		{}

		public Range(int capacity)
			: base(capacity)
		{}

		/// <summary>
		/// The span is inclusive: Range(3, 6) holds 3, 4, 5, 6. Range(5, 4) is empty, and Range(5,
		/// 3) asks for capacity -1, which List rejects.
		/// </summary>
		public Range(int from, int to)
			: base(to - from + 1)
		{
			while (from <= to) Add(from++);
		}
	}
}
