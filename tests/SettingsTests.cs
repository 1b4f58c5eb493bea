/*
 * Round-trips one setting through InternalSettings. The XDG config and data variables point at a
 * fresh temp folder, the value is saved by Close, and a second instance reads it back.
 */
using System;
using System.IO;
using GALRALIX.X3E;
using Xunit;

public class SettingsTests
{
	[Fact]
	public void SettingsOpenAndSaveRoundTrip()
	{
		string dir = Path.Combine(Path.GetTempPath(), "x3e-settings-" + Guid.NewGuid().ToString("N"));
		// Both old values are kept; if one was unset, restoring null removes the variable again.
		string oldConfig = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME"), oldData = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
		Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(dir, "config"));
		Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(dir, "data"));
		var saved = Program.settings;
		try
		{
			// the settings classes reach the open settings through Program.settings
			Program.settings = new InternalSettings();
			Program.settings.Open();
			Program.settings.recentEntriesCount = 7;
			Program.settings.Close();

			Program.settings = new InternalSettings();
			Program.settings.Open();
			Assert.Equal(7, Program.settings.recentEntriesCount);
			Program.settings.Close();
			// After Close there is a settings.xml in two places under the temp folder.
			Assert.Equal(2, Directory.GetFiles(dir, "settings.xml", SearchOption.AllDirectories).Length);
		}
		finally
		{
			Program.settings = saved;
			Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", oldConfig);
			Environment.SetEnvironmentVariable("XDG_DATA_HOME", oldData);
			Directory.Delete(dir, true);
		}
	}
}
