using System.Windows.Forms;
using GALRALIX.Data;
using GALRALIX.X2Core.Text;
using GALRALIX.X2Core.HFS;
using GALRALIX.X2Core.StringResources;
using GALRALIX.X3E;

namespace GALRALIX.X3E
{
	/// <summary>
	/// Every plugin that wishes to communicate with the X# Editor must implement this interface.
	/// </summary>
	public interface IX3EditorPluginDescriptor
	{
		//Called by the editor as soon as we are loaded into memory.
		void Register(IX3PluginRegistration registration);

		//Editor calls this function to get a new plugin instance.
		IX3EditorPlugin CreatePlugin();
	}
}
