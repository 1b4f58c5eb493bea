using System;
using GALRALIX.X3E;

namespace GALRALIX.X3E.BodCompiler
{
	internal class Settings
	{
		public Mode mode;
		public bool limitThreads;
		public int maxThreadCount;

		#region SubSettings
		public Subsettings compile = new Subsettings();
		public Subsettings decompile = new Subsettings();

		public class Subsettings
		{
			public string extension;
			public bool overwriteAll;

			public
			static Subsettings Load(SettingsKey root, string defaultExtension)
			{
				Subsettings cfg = new Subsettings();
				// With no subkey, the extension takes the given default and overwriteAll stays
				// false.
				if (root != null)
				{
					cfg.extension = root.GetStringValue("Extension", defaultExtension);
					cfg.overwriteAll = (root.GetIntValue("OverwriteAll") != 0);
				}
				else
				{
					cfg.extension = defaultExtension;
				}

				return cfg;
			}

			public
			void Save(SettingsKey root)
			{
				root.SetValue("Extension", extension);
				root.SetValue("OverwriteAll", overwriteAll);
			}
		}
		#endregion

		#region Load/Store

		public
		static Settings Load(SettingsKey root)
		{
			Settings cfg = new Settings();
			cfg.InternalLoad(root);
			return cfg;
		}

		public
		void LoadThreadInfo(SettingsKey root)
		{
			limitThreads = root.GetIntValue("LimitThreads", 0) != 0;
			// If no count is stored, it defaults to the processor count.
			maxThreadCount = root.GetIntValue("MaxThreadCount", Environment.ProcessorCount);
		}

		private
		void InternalLoad(SettingsKey root)
		{
			try
			{
				// Matching is case-insensitive, and any value that fails to parse falls back to
				// compile.
				mode = (Mode) Enum.Parse(typeof(Mode),
					root.GetStringValue("mode", Mode.compile.ToString()),
					true
				);
			}
			catch
			{
				mode = Mode.compile;
			}

			using (SettingsKey sub = root.OpenSubKey(Mode.compile.ToString()))
			{
				// A missing subkey passes null, so the default extension applies.
				compile = Subsettings.Load(sub, "bob");
			}

			using (SettingsKey sub = root.OpenSubKey(Mode.decompile.ToString()))
			{
				decompile = Subsettings.Load(sub, "bod");
			}
		}
		
		public
		void SaveThreadInfo(SettingsKey root)
		{
			// Save does not write these values, so callers must call this method to persist the
			// thread limits.
			root.SetValue("LimitThreads", limitThreads);
			root.SetValue("MaxThreadCount", maxThreadCount);
		}

		public
		void Save(SettingsKey root)
		{
			root.SetValue("Mode", mode.ToString());

			using (SettingsKey sub = root.CreateSubKey(Mode.compile.ToString()))
			{
				compile.Save(sub);
			}

			using (SettingsKey sub = root.CreateSubKey(Mode.decompile.ToString()))
			{
				decompile.Save(sub);
			}
		}
		#endregion

		public enum Mode
		{
			none,
			compile,
			decompile
		}
	}
}
