/*
 * Shows a splash window on a background thread while the starting thread keeps working and posts
 * progress text to it. Start runs ShowDialog on that thread, and HandleCreated signals
 * m_windowReady. The progressText setter and Stop wait on that signal before marshalling their
 * calls onto the splash thread with Invoke. Stop closes the window, joins the thread and discards
 * the event, so the splash cannot be started again.
 */
using System;
using System.Threading;
using System.Windows.Forms;

namespace GALRALIX.X3E
{
	internal class SplashScreen
	{
		SplashWindow m_splash;
		ManualResetEvent m_windowReady;
		Thread m_thread;

		public string progressText
		{
			get {return m_splash.progressText;}
			set
			{
				if (m_splash == null)
					throw new InvalidOperationException("The SplashScreen was stopped.");
				m_windowReady.WaitOne();
				m_splash.Invoke(new TextDelegate(delegate(string v){
					m_splash.progressText = v;
				}), value);
			}
		}

		public SplashScreen()
		{
			m_thread = new Thread(ThreadProc);
			m_thread.IsBackground = true;
			m_thread.Name = "Splash thread";
			m_windowReady = new ManualResetEvent(false);
			m_splash = new SplashWindow();
			m_splash.HandleCreated += new EventHandler(m_splash_HandleCreated);
		}

		public void Start()
		{
			if (m_thread == null)
				throw new InvalidOperationException("The SplashScreen can only be started once in its lifetime.");
			m_thread.Start();
		}

		void m_splash_HandleCreated(object sender, EventArgs e)
		{
			m_windowReady.Set();
		}

		public void Stop()
		{
			if (m_windowReady == null)
				return;
			m_windowReady.WaitOne();
			m_splash.Invoke(new VoidDelegate(delegate(){
				m_splash.Close();
			}));
			m_thread.Join();
			m_thread = null;
			m_windowReady.Close();
			m_windowReady = null;
		}

		delegate void TextDelegate(string s);
		delegate void VoidDelegate();

		/// <summary>
		/// Once the dialog closes, the window is disposed and m_splash is nulled, so later
		/// progressText writes throw InvalidOperationException.
		/// </summary>
		void ThreadProc()
		{
			m_splash.ShowDialog();
			m_splash.Dispose();
			m_splash = null;
		}
	}
}
