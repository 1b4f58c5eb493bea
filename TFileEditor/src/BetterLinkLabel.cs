using System.Windows.Forms;

namespace GALRALIX.X3E.TFileEditor
{
	/// <summary>
	/// The link labels of the ship view (they use only LinkLabel's own members).
	/// </summary>
	internal class BetterLinkLabel : LinkLabel
	{
	}
}
