/*
 * Declares a clipboard contract that holds one object, and an about dialog that shows a plugin
 * registration.
 */
using System.Windows.Forms;
using GALRALIX.UI;
using GALRALIX.X3E.Runtime;

namespace GALRALIX.X3E
{
	public interface IX3Clipboard
	{
		void SetObject(object o);
		object GetObject();
	}

	public interface IX3AboutDialog
	{
		void ShowInfo(IX3PluginRegistration plg);
	}
}
