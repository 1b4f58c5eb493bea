/*
 * Builds a fixed window of 400 by 150 pixels, centred on the screen, with no control box and no
 * taskbar button. A large bold title with the product name and version fills it. A 24-pixel label
 * docked at the bottom shows whatever progressText is set to.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace GALRALIX.X3E
{
	/// <summary>
	/// Window shown while the program starts: the product name and what is being done.
	/// </summary>
	internal class SplashWindow : Form
	{
		Label m_title;
		Label m_progress;

		public SplashWindow()
		{
			m_title = new Label();
			m_title.Dock = DockStyle.Fill;
			m_title.TextAlign = ContentAlignment.MiddleCenter;
			m_title.Font = new Font(Font.FontFamily, 18, FontStyle.Bold);
			m_title.Text = String.Format("{0} {1}", Application.ProductName, Application.ProductVersion);

			m_progress = new Label();
			m_progress.Dock = DockStyle.Bottom;
			m_progress.Height = 24;
			m_progress.TextAlign = ContentAlignment.MiddleLeft;

			Controls.Add(m_title);
			Controls.Add(m_progress);

			FormBorderStyle = FormBorderStyle.FixedSingle;
			ControlBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterScreen;
			ClientSize = new Size(400, 150);
			Text = Application.ProductName;
		}

		public string progressText
		{
			get { return m_progress.Text; }
			set { m_progress.Text = value; }
		}
	}
}
