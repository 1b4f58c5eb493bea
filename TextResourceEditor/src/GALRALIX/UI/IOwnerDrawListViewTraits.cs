using System;
using System.Windows.Forms;

namespace GALRALIX.UI
{
	/// <summary>Control to display less generalized grid lines - only horizontal or
	/// vertital. Setting it to <see cref="GridLineStyle.Both"/> results in standard
	/// both-horizontal-and-vertical grid-ed control.</summary>
	[Flags]
	enum GridLineStyle
	{
		/// <summary>
		/// Both equals Horizontal | Vertical, so test each direction with a bit check, not with
		/// equality.
		/// </summary>
		None = 0, Horizontal = 1, Vertical = 2, Both = 3
	}

	/// <summary>Interface that extends <see cref="OwnerDrawListView"/> with ability to create
	/// items on background thread.</summary>
	interface IOwnerDrawListViewTraits
	{
		void CreateListItem(OwnerDrawListView.Item item, object o);
	}
}
