using System.Drawing;
using System.Resources;

namespace GALRALIX.X3E.BodCompiler
{
	/// <summary>BOD compiler plug-in descriptor: batch conversion of BOD text to BOB binaries and back.</summary>
	public class BodCompilerDescriptor : IX3EditorPluginDescriptor
	{
		void IX3EditorPluginDescriptor.Register(IX3PluginRegistration registration)
		{
			registration.pluginID = "BodCompiler";
			registration.pluginName = "BOD Compiler";
			registration.pluginDescription = "Compiles BOD text bodies and scenes to BOB binaries and decompiles them back.";
			registration.features = PluginFeatures.menuInvoke;
			// GetObject returns an object, so the cast fails if the "BodCompiler" resource is not
			// an Icon.
			registration.pluginIcon = (Icon)new ResourceManager("GALRALIX.X3E.BodCompiler.Properties.Resources",
				typeof(BodCompilerDescriptor).Assembly).GetObject("BodCompiler");
			registration.RegisterAboutDialog(typeof(AboutDialog));
			// The settings path is built from pluginID, so renaming the ID moves where the page is
			// registered.
			registration.RegisterSettingsPage("plugins/" + registration.pluginID, typeof(SettingsPage));
		}

		/// <summary>
		/// Every call creates a new, independent window.
		/// </summary>
		IX3EditorPlugin IX3EditorPluginDescriptor.CreatePlugin()
		{
			return new MainWindow();
		}
	}
}
