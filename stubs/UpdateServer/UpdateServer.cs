// STAND-IN for the X3 Editor 2 update server (the *.example hosts in the components' updateUrls and in
// UpdateManager.COMPONENTS_URLS, which can't be reached). It serves over HTTP on this machine, from a folder laid out as
//   <folder>/<componentID>/<version>/<files, as they lie in the program folder>
//   <folder>/<componentID>/about.txt   (optional: name, author, description lines - for components.xml)
// these paths:
//   /components.xml  the components on offer (read by ComponentListLoader), each with its version XML's address
//   /<name>.xml      the version XML (read by ComponentVersionLoader): x3eComponents/component/version/file(name, md5, action)
//   /<file>.gz       the file from the newest version that has it, gzip-compressed
// The program is pointed at it by the value AutomaticUpdates/UpdateServer in settings.xml beside X3Editor2.exe.
// Usage: mono UpdateServer.exe <folder> [port]
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace GALRALIX.X3E.Stubs
{
	public class UpdateServer : IDisposable
	{
		HttpListener m_listener = new HttpListener();
		string m_folder;

		public string address { get; private set; }

		public UpdateServer(string folder, int port)
		{
			m_folder = folder;
			address = string.Format("http://127.0.0.1:{0}/", port);
			m_listener.Prefixes.Add(address);
			m_listener.Start();
			new Thread(Serve) { IsBackground = true }.Start();
		}

		static void Main(string[] args)
		{
			if (args.Length < 1)
			{
				Console.WriteLine("Usage: mono UpdateServer.exe <folder> [port]");
				return;
			}
			UpdateServer server = new UpdateServer(Path.GetFullPath(args[0]), args.Length > 1 ? int.Parse(args[1]) : 8080);
			Console.WriteLine("Serving {0} at {1} - set AutomaticUpdates/UpdateServer to {1} in settings.xml beside X3Editor2.exe.", server.m_folder, server.address);
			Thread.Sleep(Timeout.Infinite);
		}

		void Serve()
		{
			while (m_listener.IsListening)
			{
				HttpListenerContext ctx;
				try { ctx = m_listener.GetContext(); }
				catch (Exception) { return; }
				try { Answer(ctx); }
				catch (Exception e) { Console.WriteLine("{0}: {1}", ctx.Request.Url, e.Message); }
				ctx.Response.Close();
			}
		}

		void Answer(HttpListenerContext ctx)
		{
			string path = Uri.UnescapeDataString(ctx.Request.Url.AbsolutePath).TrimStart('/');
			byte[] data = null;
			string file;
			if (path == "components.xml")
				data = Encoding.UTF8.GetBytes(ComponentsXml(ctx.Request.Url.GetLeftPart(UriPartial.Authority)).ToString());
			else if (path.EndsWith(".xml"))
				data = Encoding.UTF8.GetBytes(VersionXml().ToString());
			else if (path.EndsWith(".gz") && NewestFiles().TryGetValue(path.Substring(0, path.Length - 3), out file))
				data = Gzip(File.ReadAllBytes(file));
			Console.WriteLine("{0} {1}", data == null ? 404 : 200, path);
			ctx.Response.StatusCode = data == null ? 404 : 200;
			ctx.Response.ContentType = path.EndsWith(".xml") ? "text/xml" : "application/x-gzip";
			if (data == null) return;
			ctx.Response.ContentLength64 = data.Length;
			ctx.Response.OutputStream.Write(data, 0, data.Length);
		}

		IEnumerable<string> Components()
		{
			return Directory.GetDirectories(m_folder).OrderBy(d => d);
		}

		static IEnumerable<string> Versions(string component)
		{
			Version v;
			return Directory.GetDirectories(component).Where(d => Version.TryParse(Path.GetFileName(d), out v)).OrderBy(d => Version.Parse(Path.GetFileName(d)));
		}

		static string[] Files(string version)
		{
			return Directory.GetFiles(version, "*", SearchOption.AllDirectories);
		}

		static string Relative(string version, string file)
		{
			return file.Substring(version.Length + 1).Replace('\\', '/');
		}

		XElement ComponentsXml(string authority)
		{
			XElement root = new XElement("x3eComponents", new XAttribute("version", "1.0"));
			foreach (string c in Components())
			{
				string id = Path.GetFileName(c), about = Path.Combine(c, "about.txt");
				string[] lines = File.Exists(about) ? File.ReadAllLines(about) : new string[0];
				root.Add(new XElement("component", new XAttribute("id", id),
					new XAttribute("name", lines.Length > 0 ? lines[0] : id),
					new XAttribute("author", lines.Length > 1 ? lines[1] : ""),
					new XElement("description", string.Join("\n", lines.Skip(2))),
					new XElement("update", new XAttribute("url", authority + "/" + Uri.EscapeDataString(id) + ".xml"))));
			}
			return root;
		}

		XElement VersionXml()
		{
			XElement root = new XElement("x3eComponents", new XAttribute("version", "1.0"));
			foreach (string c in Components())
				root.Add(new XElement("component", new XAttribute("id", Path.GetFileName(c)),
					Versions(c).Select(v => new XElement("version", new XAttribute("id", Path.GetFileName(v)),
						Files(v).Select(f => new XElement("file",
							new XAttribute("name", Relative(v, f) + ".gz"),
							new XAttribute("md5", Md5(f)),
							new XAttribute("action", "add")))))));
			return root;
		}

		Dictionary<string, string> NewestFiles()
		{
			Dictionary<string, string> files = new Dictionary<string, string>();
			foreach (string c in Components())
				foreach (string v in Versions(c))
					foreach (string f in Files(v))
						files[Relative(v, f)] = f;
			return files;
		}

		static string Md5(string file)
		{
			using (MD5 md5 = MD5.Create())
				return string.Concat(md5.ComputeHash(File.ReadAllBytes(file)).Select(b => b.ToString("X2")));
		}

		static byte[] Gzip(byte[] data)
		{
			MemoryStream ms = new MemoryStream();
			using (GZipStream gz = new GZipStream(ms, CompressionMode.Compress))
				gz.Write(data, 0, data.Length);
			return ms.ToArray();
		}

		public void Dispose()
		{
			m_listener.Close();
		}
	}
}
