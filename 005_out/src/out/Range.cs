using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using GALRALIX.X2Core.Text;
using GALRALIX.X2Core.X2FD;
using GALRALIX.X2Core.X2CatFile;
using GALRALIX.X2Core.RefDoc;
using GALRALIX.X2Core.ModData;
using GALRALIX.X2Core.Objects;
using GALRALIX.X2Core.Objects.Racing;
using GALRALIX.X2Core.Objects.LabelScript;
using GALRALIX.X2Core.Objects.Plotting;
using GALRALIX.X2Core.Objects.Drawing;
using GALRALIX.X2Core.Objects.Drawing.Races;
using GALRALIX.X2Core.Objects.Drawing.LabelScript;
using GALRALIX.X2Core.Objects.Drawing.Question;
using GALRALIX.X2Core.StringResources;
using GALRALIX.X2Core.Plotting;
using GALRALIX.X2Core.Plotting.SNF;
using GALRALIX.X2Core.PublicTextDatabase;
using GALRALIX.X2Core.StartableItemListing;
using GALRALIX.X2Core.Settings;
using GALRALIX.X2Core.WordFilter;
using GALRALIX.X2Core.ModPackManagement;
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

		public Range(int from, int to)
			: base(to - from + 1)
		{
			while (from <= to) Add(from++);
		}
	}
}
