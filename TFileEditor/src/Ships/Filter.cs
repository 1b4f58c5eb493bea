/*
 * Find panel for ships that adds a class choice built from the class names. A ship passes when the
 * text test passes and, unless "(all)" is chosen, its raw class maps to the chosen name's index.
 */
using System.Windows.Forms;

using GALRALIX.X3E.TObjects;

namespace GALRALIX.X3E.TFileEditor.Ships
{
	/// <summary>
	/// Find panel for ships: text and ship class.
	/// </summary>
	internal class Filter : BasicFilter, ITFileFilter
	{
		private ComboBox m_class;
		private ShipView.ClassNames m_classNames;

		public void Init(ITFileViewHost host, ShipView.ClassNames classNames)
		{
			Init(host);
			m_classNames = classNames;
			m_class = AddChoice("Class:", classNames.names);
		}

		bool ITFileFilter.Filter(TObject o)
		{
			// The combo index is one more than the name index because entry 0 is "(all)".
			return base.Filter(o) && (m_class.SelectedIndex <= 0 || m_classNames.GetIndexFromRawValue(((TShip)o).shipClass) == m_class.SelectedIndex - 1);
		}
	}
}
