/*
 * Declares combo box contracts for creating an item from an object, measuring and owner-drawing an
 * item, and exposing a settable record count.
 */
using System.Drawing;
using System.Windows.Forms;

namespace GALRALIX.UI
{
	public interface IComboBoxTraits
	{
		ComboBoxItem CreateItem(object o);
	}

	internal interface IComboboxBoxItem
	{
		Size Measure();
		void Render(DrawItemEventArgs args);
	}

	public interface IHasRecordCount
	{
		int RecordCount { get; set; }
	}
}
