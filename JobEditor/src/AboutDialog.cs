/*
 * Supplies the plugin's about description by decompressing a gzip-compressed embedded resource
 * once in the constructor and returning that same text for every plugin asked about.
 */
using System.IO;
using System.IO.Compression;

namespace GALRALIX.X3E.JobEditor
{
	internal class AboutDialog : StaticPlugins.SimpleAbout
	{
		private string desc;

		public AboutDialog()
		{
			using(MemoryStream ms1 = new MemoryStream(Properties.Resources.about))
			using(GZipStream gzip = new GZipStream(ms1, CompressionMode.Decompress))
			using(StreamReader r = new StreamReader(gzip))
				desc = r.ReadToEnd();
		}

        public override string OnGetPluginRtfDescription(IX3PluginRegistration plg)
        {
            return desc;
        }
	}
}
