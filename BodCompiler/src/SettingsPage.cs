using System;
using System.Drawing;
using System.Windows.Forms;

namespace GALRALIX.X3E.BodCompiler
{
	/// <summary>Thread limit of the conversion (LimitThreads, MaxThreadCount).</summary>
	internal class SettingsPage : UserControl, IX3SettingsPage
	{
		private CheckBox m_limit = new CheckBox { Text = "Limit the number of worker threads to", AutoSize = true, Location = new Point(8, 10) };
		/// <summary>
		/// The maximum is the core count, since a conversion never starts more threads than that.
		/// </summary>
		private NumericUpDown m_count = new NumericUpDown { Minimum = 1, Maximum = Environment.ProcessorCount, Location = new Point(8, 36) };
		private Settings m_settings = new Settings();
		private IX3SettingsManager m_manager;

		public SettingsPage()
		{
			Controls.Add(m_limit);
			Controls.Add(m_count);
			m_limit.CheckedChanged += delegate { m_count.Enabled = m_limit.Checked; };
		}

		void IX3SettingsPage.OnCreated(IX3SettingsManager manager)
		{
			m_manager = manager;
			manager.pageName = manager.plugin.pluginName;
			m_settings.LoadThreadInfo(manager.settings.currentUserRoot);
			// The stored count is clamped, so 16 on a 4-core machine shows 4 and 0 shows 1.
			m_count.Value = Math.Max(m_count.Minimum, Math.Min(m_count.Maximum, m_settings.maxThreadCount));
			m_limit.Checked = m_settings.limitThreads;
			m_count.Enabled = m_limit.Checked;
		}

		void IX3SettingsPage.OnDisplayed()
		{
		}

		void IX3SettingsPage.OnClosing()
		{
			m_settings.limitThreads = m_limit.Checked;
			m_settings.maxThreadCount = (int)m_count.Value;
			// Saved on close. MainWindow rereads these values at the start of each conversion.
			m_settings.SaveThreadInfo(m_manager.settings.currentUserRoot);
		}
	}
}
