using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using GALRALIX.Data;
using GALRALIX.X3E;
using GALRALIX.X3E.InternetUpdate;
using GALRALIX.X3E.Stubs;
using Xunit;

// Program update against the stand-in server (stubs/UpdateServer) on a free local port; the update runs on its thread
// with a main window on a UI thread, as in the program, and the test answers its dialogs.
[Collection("Program")]
public class UpdateTests : IDisposable
{
	/// <summary>
	/// Static, so every test in the class shares one folder name; it marks the files put on the
	/// server and so the folder they are installed into.
	/// </summary>
	static readonly string DIR = "x3e-update-" + Guid.NewGuid().ToString("N");
	string m_serverDir = Path.Combine(Path.GetTempPath(), DIR);
	string m_exeDir = Path.GetDirectoryName(Application.ExecutablePath);
	UpdateServer m_server;
	UpdateManager m_manager = new UpdateManager();
	ComponentInfo m_component = new ComponentListLoader.NewComponentInfo();
	Form m_main = new Form();

	public UpdateTests()
	{
		Program.settings = new InternalSettings();
		// Fresh XML-backed settings for each test, so a server address or check time set by one
		// test does not reach the next.
		Program.settings.Init(new XmlSettings().root);
		Program.settings.currentAppInstanceRoot = new SettingsKey(new XmlSettings().root);
		m_server = new UpdateServer(m_serverDir, FreePort());
		SetServer(m_server.address);
		m_manager.downloadAutomatically = true;
		m_component.pluginID = "TestComp";
		m_component.pluginName = "Test component";
		m_component.pluginVersion = new Version(1, 0);
		m_component.updateUrls.Add("updates.example/install/x3e2/updates/TestComp.xml");
		Program.components.Clear();
		Program.components.Add(m_component);
		AddServerFile("TestComp/1.1.0.0/" + DIR + "/new.txt", "new version");
		Thread ui = new Thread(() => Application.Run(m_main));
		ui.SetApartmentState(ApartmentState.STA);
		ui.Start();
		while (!m_main.IsHandleCreated) Thread.Sleep(50);
		Program.mainWindow = m_main;
	}

	public void Dispose()
	{
		// Closing on the UI thread ends Application.Run and with it that thread.
		m_main.Invoke((MethodInvoker)m_main.Close);
		Program.mainWindow = null;
		Program.components.Clear();
		m_server.Dispose();
		Directory.Delete(m_serverDir, true);
		if (Directory.Exists(Path.Combine(m_exeDir, DIR))) Directory.Delete(Path.Combine(m_exeDir, DIR), true);
		File.Delete(Path.Combine(m_exeDir, "components.xml"));
	}

	static int FreePort()
	{
		// Port 0 lets the OS pick an unused port; the listener stops at once so the server can
		// bind it.
		TcpListener l = new TcpListener(IPAddress.Loopback, 0);
		l.Start();
		int port = ((IPEndPoint)l.LocalEndpoint).Port;
		l.Stop();
		return port;
	}

	void SetServer(string address)
	{
		Program.settings.currentAppInstanceRoot.CreateSubKey("AutomaticUpdates").SetValue("UpdateServer", address);
	}

	void AddServerFile(string path, string text)
	{
		path = Path.Combine(m_serverDir, path);
		Directory.CreateDirectory(Path.GetDirectoryName(path));
		// Overwrites an existing file, which the checksum test uses in the middle of an update.
		File.WriteAllText(path, text);
	}

	// Runs a check like "Check now" and answers each dialog; returns the dialogs' texts.
	List<string> RunUpdate(Func<UpdateDialog, DialogResult> answer)
	{
		List<string> texts = new List<string>();
		HashSet<Form> answered = new HashSet<Form>();
		m_manager.StartUpdate();
		// Join blocks, so it runs on its own thread while this one keeps polling for dialogs.
		Thread joiner = new Thread(m_manager.Join);
		joiner.Start();
		while (joiner.IsAlive)
		{
			// Application.OpenForms is read on the UI thread, where the dialogs live.
			Form[] forms = (Form[])m_main.Invoke(new Func<Form[]>(() => Application.OpenForms.Cast<Form>().ToArray()));
			foreach (UpdateDialog d in forms.OfType<UpdateDialog>())
				if (answered.Add(d))
				{
					texts.Add(d.upperText + "\n" + d.middleText);
					DialogResult r = answer(d);
					// Setting DialogResult on a modal form closes it, which lets the update thread
					// go on.
					d.Invoke((MethodInvoker)delegate { d.DialogResult = r; });
				}
			Thread.Sleep(100);
		}
		return texts;
	}

	string Log()
	{
		// Each log section c lends its name to every entry, giving "name: text" lines.
		return string.Join("\n", m_manager.log.SelectMany(c => c.Select(e => c.name + ": " + e.text)));
	}

	string InstalledFile { get { return Path.Combine(m_exeDir, DIR, "new.txt"); } }

	[Fact]
	public void NewerVersionIsDownloadedCheckedAndInstalled()
	{
		List<string> dialogs = RunUpdate(d => DialogResult.No);

		Assert.Contains("latest version is 1.1.0.0, yours is 1.0.", Log());
		// The install happens although the single dialog is answered No, since downloads are
		// automatic here.
		Assert.Equal("new version", File.ReadAllText(InstalledFile));
		Assert.False(Directory.Exists(Path.Combine(m_exeDir, "Updates")));
		Assert.Equal(new Version(1, 1, 0, 0), m_component.pluginVersion);
		Assert.Contains("Test component: 1.0 -> 1.1.0.0", Assert.Single(dialogs));
		Assert.False(m_manager.restartRequired);
	}

	[Fact]
	public void SameVersionDownloadsNothing()
	{
		// Equal to the server's version, so no .gz file is fetched and no dialog appears.
		m_component.pluginVersion = new Version(1, 1, 0, 0);

		Assert.Empty(RunUpdate(d => DialogResult.No));
		Assert.Contains("versions are the same. No update is necessary.", Log());
		Assert.DoesNotContain(m_manager.downloads, d => d.name.EndsWith(".gz"));
		Assert.False(File.Exists(InstalledFile));
	}

	[Fact]
	public void WrongMd5IsReportedAndNothingInstalled()
	{
		// Turned off so a "New versions" dialog appears and the callback can act before the
		// download starts.
		m_manager.downloadAutomatically = false;
		List<string> dialogs = RunUpdate(d =>
		{
			// the file changes on the server after its md5 was announced
			if (d.upperText.StartsWith("New versions")) AddServerFile("TestComp/1.1.0.0/" + DIR + "/new.txt", "tampered");
			return DialogResult.Yes;
		});

		// The offer dialog and then the failure report.
		Assert.Equal(2, dialogs.Count);
		Assert.Contains("Some of the files failed to download:\n" + DIR + "/new.txt.gz", dialogs[1]);
		Assert.Equal("Checksum failed", ((UpdateManager.FileWithStatus)m_manager.downloads.Single(d => d.name.EndsWith(".gz")).tag).fileDataError);
		Assert.Contains("Checksum failed: " + DIR + "/new.txt", Log());
		Assert.False(File.Exists(InstalledFile));
		Assert.Equal(new Version(1, 0), m_component.pluginVersion);
	}

	[Fact]
	public void ServerDownIsLogged()
	{
		// A port freed by FreePort has no listener, so every connection is refused.
		SetServer("http://127.0.0.1:" + FreePort() + "/");

		Assert.Empty(RunUpdate(d => DialogResult.No));
		Assert.Contains("Test component: All URLs exausted without success - skipping.", Log());
		Assert.False(File.Exists(InstalledFile));

		// a server that closes the connection in the middle of its header is given up, not waited for
		TcpListener closing = new TcpListener(IPAddress.Loopback, 0);
		closing.Start();
		// Reads the request, sends only a status line and closes the socket; the loop ends when
		// Stop makes AcceptSocket throw, and the background flag keeps the thread from holding the
		// process open.
		new Thread(() =>
		{
			try
			{
				while (true)
					using (Socket s = closing.AcceptSocket())
					{
						s.Receive(new byte[4096]);
						s.Send(System.Text.Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\n"));
					}
			}
			catch (SocketException) { }
		}) { IsBackground = true }.Start();
		SetServer("http://127.0.0.1:" + ((IPEndPoint)closing.LocalEndpoint).Port + "/");
		// A 60-second limit on a task makes a hanging update fail the assertion instead of
		// blocking the run.
		System.Threading.Tasks.Task<List<string>> run = System.Threading.Tasks.Task.Run(() => RunUpdate(d => DialogResult.No));
		Assert.True(run.Wait(60000), "the update still waits for the closed connection");
		Assert.Empty(run.Result);
		closing.Stop();
		Assert.Contains("Test component: All URLs exausted without success - skipping.", Log());
	}

	[Fact]
	public void OfferedPluginIsListedAndInstalled()
	{
		// The about text gives name, a second line and description; the plugin's file sits under
		// version 0.5.0.0.
		AddServerFile("NewPlugin/about.txt", "New plugin\nSomeone\nDoes new things.");
		AddServerFile("NewPlugin/0.5.0.0/" + DIR + "/plugin.txt", "plugin");
		// At the server's version, so only the offered plugin is installed.
		m_component.pluginVersion = new Version(1, 1, 0, 0);
		ManualResetEvent loaded = new ManualResetEvent(false);
		m_manager.ComponentsDownloaded += () => loaded.Set();
		// Listing runs asynchronously; the event signals once availableComponents is filled.
		m_manager.RequestComponents(true);
		Assert.True(loaded.WaitOne(10000));

		ComponentListLoader.NewComponentInfo offered = Assert.Single(m_manager.availableComponents);
		Assert.Equal("New plugin", offered.pluginName);
		Assert.Equal("Does new things.", offered.pluginDescription);
		m_manager.AddComponentForDownload(offered);
		RunUpdate(d => DialogResult.No);
		Assert.Equal("plugin", File.ReadAllText(Path.Combine(m_exeDir, DIR, "plugin.txt")));
	}

	[Fact]
	public void StartCheckFollowsFrequency()
	{
		m_component.pluginVersion = new Version(1, 1, 0, 0);
		m_manager.versionCheckFrequency = UpdateManager.CheckFrequency.weekly;
		// Two days since the last check is within a week, so the weekly setting starts nothing and
		// the log stays empty.
		m_manager.lastVersionCheckTime = DateTime.Now.AddDays(-2);
		m_manager.CheckForNewVersionsIfNeeded();
		m_manager.Join();
		Assert.Empty(m_manager.log);

		// Under daily the same two days are overdue, so a check runs and stamps
		// lastVersionCheckTime with the current time.
		m_manager.versionCheckFrequency = UpdateManager.CheckFrequency.daily;
		m_manager.CheckForNewVersionsIfNeeded();
		m_manager.Join();
		Assert.Contains("versions are the same.", Log());
		Assert.True(m_manager.lastVersionCheckTime > DateTime.Now.AddMinutes(-1));
	}

	[Fact]
	public void PendingDeletesAreReadFromTheProgramFolder()
	{
		string cwd = Environment.CurrentDirectory, locked = Path.Combine(m_exeDir, DIR + ".tmp");
		File.WriteAllText(locked, "");
		// The delete list names the file relative to the program folder.
		File.WriteAllText(Path.Combine(m_exeDir, "_delete.files"), DIR + ".tmp\n");
		// With the current directory elsewhere, the relative name resolves only against the
		// program folder.
		Environment.CurrentDirectory = Path.GetTempPath();
		try
		{
			m_manager.DeletePendingFiles();
		}
		finally
		{
			// The current directory is process-wide, so it is put back even if the call throws.
			Environment.CurrentDirectory = cwd;
		}
		Assert.False(File.Exists(locked));
		Assert.False(File.Exists(Path.Combine(m_exeDir, "_delete.files")));
	}
}
