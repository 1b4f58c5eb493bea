/*
 * Supplies the plugin's RTF description. The constructor decompresses the text once from an
 * embedded resource, and later requests return that cached text.
 */
using GALRALIX.X3E.StaticPlugins;
using System;
using System.IO;
using System.IO.Compression;

namespace GALRALIX.X3E.TFileEditor
{
	class AboutDialog: SimpleAbout
	{
		String desc;

		public AboutDialog()
			: base()
		{
			// The resource bytes are gzip-compressed text.
			using ( MemoryStream f = new MemoryStream(Properties.Resources.about) )
			using ( GZipStream gzip = new GZipStream(f, CompressionMode.Decompress))
			using ( StreamReader reader = new StreamReader(gzip) )
				desc = reader.ReadToEnd();
		}

		public override string OnGetPluginRtfDescription(IX3PluginRegistration plg)
		{
			return desc;
		}
	}
}
