/*
 * Typed list view traits: the interface's untyped CreateListItem casts the object to T and
 * forwards it to the abstract typed overload.
 */
using System.Windows.Forms;

namespace GALRALIX.UI
{
	// Strongly typed traits interface
	abstract class OwnerDrawListViewTraits<T> : IOwnerDrawListViewTraits
	{
		public abstract void CreateListItem (OwnerDrawListView.Item item, T o);
		void IOwnerDrawListViewTraits.CreateListItem (OwnerDrawListView.Item item, object o)
			{
			CreateListItem (item, (T)o);
			}
	}
}
