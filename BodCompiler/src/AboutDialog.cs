/*
 * Builds the about-box text: the converter's compiler version, a blank line, then the plug-in
 * description.
 */
using System;
using System.Windows.Forms;
using System.Drawing.Imaging;
using GALRALIX.X3E;
using GALRALIX.X3E.StaticPlugins;

namespace GALRALIX.X3E.BodCompiler
{
	internal class AboutDialog : SimpleAbout
	{
		public
		override string OnGetPluginTextDescription(IX3PluginRegistration plg)
		{
			return String.Format("Compiler version: {0}\r\n\r\n{1}",
				GALRALIX.X2Core.ThreeDeeConverter.GetVersion().ToString(),
				plg.pluginDescription
			);
		}
	}
}
