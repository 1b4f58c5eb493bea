using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Windows.Forms;
using GALRALIX.Data;
using GALRALIX.X3E;

// What the plugin tests share.
static class PluginTestSupport
{
	static Dictionary<string, Assembly> s_plugins;

	// A plugin is <Name>.plugin beside the tests, which the runtime does not probe for (and Mono's shadow copy cannot
	// load from its path): each is loaded once, from its bytes.
	public static void ResolvePlugins()
	{
		if (s_plugins != null)
			return;
		s_plugins = new Dictionary<string, Assembly>();
		AppDomain.CurrentDomain.AssemblyResolve += (s, e) =>
		{
			string name = new AssemblyName(e.Name).Name, path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name + ".plugin");
			Assembly plugin;
			if (!s_plugins.TryGetValue(name, out plugin) && File.Exists(path))
				s_plugins[name] = plugin = Assembly.Load(File.ReadAllBytes(path));
			return plugin;
		};
	}

	// no game profile: the default compression of the game version
	public static void UseDefaultGameProfiles()
	{
		if (Program.settings.gameProfiles == null)
			Program.settings.gameProfiles = new GameProfiles(Program.settings);
	}

	// settings kept in memory
	public static Settings NewSettings()
	{
		Settings settings = new Settings();
		settings.Init(new XmlSettings().root);
		return settings;
	}

	// the first control of type T under parent (that match accepts)
	public static T Find<T>(Control parent, Func<T, bool> match = null) where T : Control
	{
		foreach (Control c in parent.Controls)
		{
			T found = c as T;
			if (found == null || (match != null && !match(found)))
				found = Find<T>(c, match);
			if (found != null)
				return found;
		}
		return null;
	}
}

// The host as a plugin sees it: properties kept in values; a clipboard's SetObject/GetObject keep its object.
class FakeHost : RealProxy
{
	public Dictionary<string, object> values = new Dictionary<string, object>();
	public FakeHost(Type type) : base(type) { }
	public override IMessage Invoke(IMessage msg)
	{
		IMethodCallMessage call = (IMethodCallMessage)msg;
		string name = call.MethodName.StartsWith("get_") || call.MethodName.StartsWith("set_") ? call.MethodName.Substring(4) : "object";
		object ret = null;
		if (call.MethodName.StartsWith("set_") || call.MethodName == "SetObject")
			values[name] = call.Args[0];
		else if (call.MethodName.StartsWith("get_") || call.MethodName == "GetObject")
			values.TryGetValue(name, out ret);
		return new ReturnMessage(ret, null, 0, call.LogicalCallContext, call);
	}
}
