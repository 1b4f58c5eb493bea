/*
 * Runs plugin updates on a background thread. It ranks each component's update hosts by response
 * time, then downloads and parses version descriptions and asks the user whether to continue. It
 * downloads changed files, decompressing them when gzipped, checks their MD5, saves them into an
 * update directory, hands them to a FileUpdater and offers a restart. Separately, it fetches a
 * catalogue of installable components asynchronously, caches it beside the executable and flags
 * entries not seen before. The worker thread and the download callbacks share `downloads` and
 * `m_downloadedFiles` under locks, and the wait loops poll `m_abort`, which callers set to stop a
 * run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows.Forms;

using GALRALIX.X3E.Runtime;
using System.Globalization;
using GALRALIX.Data;
using System.IO.Compression;
using GALRALIX.Net;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Collections;
using System.Text;

#pragma warning disable 1591

namespace GALRALIX.X3E.InternetUpdate
{
	internal class UpdateManager : UpdateCommon
	{
		public UpdateManager()
		{
		}

		/// <summary>
		/// Shared download queue. The worker locks it to add or clear entries, and its
		/// `downloadFinished` event drives the per-file processing in `downloads_downloadFinished`.
		/// </summary>
		public DownloadManager downloads = new DownloadManager();

		public Log log = new Log();

		/// <summary>
		/// Holds the user's answer to the restart question from the last run that applied files.
		/// </summary>
		public bool restartRequired;
		private const string SETTINGS_ROOT = "AutomaticUpdates";

		private Thread m_thread;
		/// <summary>
		/// Polled by the wait loops and between stages. Set by AbortUpdate, and by DownloadFiles
		/// when the update directory cannot be created.
		/// </summary>
		private bool m_abort;
		private Status m_state;
		FileUpdater fileUpdater = new FileUpdater();

		/// <summary>
		/// One entry per non-internal component in the current run; SafeUpdate rebuilds it at the
		/// start of each run.
		/// </summary>
		List<ComponentDownloadInfo> componentStats = new List<ComponentDownloadInfo>();

		/// <summary>
		/// Components queued here join only the next run and are then cleared.
		/// </summary>
		private List<ComponentInfo> m_componentsForDownload = new List<ComponentInfo>();

		public void AddComponentForDownload(ComponentInfo ci)
		{
			m_componentsForDownload.Add(ci);
		}

		public enum Status
		{
			iddle = 0,
			updating = 1
		}

		public delegate void StatusChangedHandler(Status state);

		public event StatusChangedHandler stateChanged;

		public Status state
		{
			get { return m_state; }
		}

		public class FileWithStatus
		{
			public ComponentVersion.File file;
			public string fileDataError;
			public bool fileValid;

			public FileWithStatus(ComponentVersion.File f)
			{
				file = f;
			}
			public FileWithStatus(ComponentVersion.File f, bool valid)
			{
				file = f;
				fileValid = valid;
			}
		}

		/// <summary>
		/// Holds one component's state across the stages: its hosts ordered by speed, a cursor into
		/// them, the parsed version snapshot, and the pending version-file download, kept as
		/// `files[0]`.
		/// </summary>
		class ComponentDownloadInfo
		{
			public ComponentInfo component;
			public LogCategory log;
			public UriList updateUrls;

			IEnumerator<Uri> m_it;

			public ComponentVersion versionSnapshot;
			public List<FileDownload> files = new List<FileDownload>();

			public ComponentDownloadInfo(ComponentInfo c)
			{
				component = c;
			}

			public Uri GetNextUri()
			{
				// The enumerator is created lazily, so the first call returns the fastest host and
				// later calls step through the rest; null means every host has been tried.
				if(m_it == null) m_it = updateUrls.GetEnumerator();
				if (m_it.MoveNext())
					return m_it.Current;
				else
					return null;
			}

			/// <summary>
			/// The host most recently handed out by GetNextUri, or null before the first call;
			/// GetVersions issues each retry against it.
			/// </summary>
			public Uri currentUri
			{
				get
				{
					if (m_it == null) return null;
					return m_it.Current;
				}
			}
		}

		enum UpdateResult
		{
			continueUpdate = 0,
			cancelUpdate = 1,
			noNewVersions = 2
		};

		private string updateDirPath
		{
			get { return Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), UPDATE_DIR); }
		}

		private string componentsFileName
		{
			get { return Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), "components.xml"); }
		}

		/// <summary>
		/// Accepts 1 to 10 and throws for anything else. The value is applied to the queue at once
		/// and persisted, so ReadSettings restores it on the next start.
		/// </summary>
		public int maximumConnections
		{
			get { return downloads.maxSimultaneousDownloads; }
			set
			{
				if((value<1) || (value>10)) throw new ArgumentOutOfRangeException();
				downloads.maxSimultaneousDownloads = value;
				SettingsKey k = Program.settings.currentUserRoot.CreateSubKey(SETTINGS_ROOT);
				k.SetValue("MaxConnections", value);
			}
		}

		/// <summary>
		/// Stored per application instance as an invariant-culture string. A missing key or an
		/// unparsable value yields DateTime.MinValue, which makes every frequency in
		/// CheckForNewVersionsIfNeeded trigger a check.
		/// </summary>
		public DateTime lastVersionCheckTime
		{
			get
			{
				SettingsKey k = Program.settings.currentAppInstanceRoot.OpenSubKey(SETTINGS_ROOT);
				string s = (k == null) ? null : k.GetStringValue("LastVersionCheckTime");
				DateTime val = DateTime.MinValue;
				try
				{
					val = DateTime.Parse(s, CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal);
				}
				catch { }
				return val;
			}
			set
			{
				SettingsKey k = Program.settings.currentAppInstanceRoot.CreateSubKey(SETTINGS_ROOT);
				k.SetValue("LastVersionCheckTime", value.ToString(CultureInfo.InvariantCulture));
			}
		}

		/// <summary>
		/// Defaults to true both when the subkey is absent and when the value is missing, and any
		/// nonzero stored value reads as true.
		/// </summary>
		public bool checkForNewVersions
		{
			get
			{
				SettingsKey k = Program.settings.currentUserRoot.OpenSubKey(SETTINGS_ROOT);
				if (k == null) return true;
				return (k.GetIntValue("CheckForNewVersions",1)==0)?false:true;
			}
			set
			{
				SettingsKey k = Program.settings.currentUserRoot.CreateSubKey(SETTINGS_ROOT);
				k.SetValue("CheckForNewVersions", value);
			}
		}

		/// <summary>
		/// Returns false when the subkey is absent, so updates need confirmation until the user
		/// opts in.
		/// </summary>
		public bool downloadAutomatically
		{
			get
			{
				SettingsKey k = Program.settings.currentUserRoot.OpenSubKey(SETTINGS_ROOT);
				if (k == null) return false;
				return (k.GetIntValue("AutomaticDownload"))==0?false:true;
			}
			set
			{
				SettingsKey k = Program.settings.currentUserRoot.CreateSubKey(SETTINGS_ROOT);
				k.SetValue("AutomaticDownload", value);
			}
		}

		public enum CheckFrequency
		{
			daily,
			weekly,
			monthly
		}

		/// <summary>
		/// Stored as its integer value; a missing subkey or value means daily.
		/// </summary>
		public CheckFrequency versionCheckFrequency
		{
			get
			{
				SettingsKey k = Program.settings.currentUserRoot.OpenSubKey(SETTINGS_ROOT);
				if (k == null) return CheckFrequency.daily;
				return (CheckFrequency)k.GetIntValue("CheckFrequency", 0);
			}
			set
			{
				SettingsKey k = Program.settings.currentUserRoot.CreateSubKey(SETTINGS_ROOT);
				k.SetValue("CheckFrequency", (int)value);
			}
		}

		/// <summary>
		/// Only the connection count is loaded eagerly, defaulting to 1; the other settings are
		/// read from storage on each access.
		/// </summary>
		public void ReadSettings()
		{
			SettingsKey k = Program.settings.currentUserRoot.OpenSubKey(SETTINGS_ROOT);
			downloads.maxSimultaneousDownloads = (k == null) ? 1 : k.GetIntValue("MaxConnections", 1);
		}

		/// <summary>
		/// Logs and returns false instead of throwing; DownloadFiles then sets `m_abort` and stops
		/// queueing files.
		/// </summary>
		private bool CreateUpdateDir()
		{
			try {
				Directory.CreateDirectory(updateDirPath);
			}
			catch (Exception e)
			{
				log.Write(null, "Error creating temporary directory for update:\n\n{0}", e.Message);
				return false;
			}
			return true;
		}

		public void StartUpdate()
		{
			m_thread = new Thread(SafeUpdate);
			// A background thread does not keep the process alive at exit. `m_abort` is reset
			// before start so that an earlier abort does not stop the new run.
			m_thread.IsBackground = true;
			m_thread.Name = "Update thread";
			m_abort = false;
			m_thread.Start();
		}

		void SafeUpdate()
		{
			bool createdNew;
			// A named mutex allows one update at a time. If it already existed, `createdNew` is
			// false and this run exits without touching any state.
			Mutex m = new Mutex(false, "x3 editor update", out createdNew);
			if (!createdNew) {
				log.Write(null, "Another update process already running.");
				m.Close();
				return;
			}
			// Clears everything from the previous run before the component list is rebuilt.
			fileUpdater.Clear();
			lock (downloads) {
				downloads.Clear();
			}
			lock (log) {
				log.Clear();
			}
			componentStats.Clear();

			// Installed components plus any queued through AddComponentForDownload; internal
			// components get no entry and are never checked.
			List<ComponentInfo> comps = new List<ComponentInfo>(Program.components);
			comps.AddRange(m_componentsForDownload);
			m_componentsForDownload.Clear();

			foreach (ComponentInfo c in comps)
				if (!c.isInternal)
				{
					ComponentDownloadInfo i = new ComponentDownloadInfo(c);
					i.log = log.CreateCategory(c.pluginName);
					componentStats.Add(i);
				}
			try
			{
				m_state = Status.updating;
				// The event is raised on the worker thread, so handlers that touch UI must marshal
				// to it.
				if (stateChanged != null) stateChanged(Status.updating);
				Update();
			}
			catch(Exception e)
			{
				log.Write(null, "Uncaught exception in update thread: {0}", e.Message);
			}
			finally
			{
				//clean up
				Thread.Sleep(1000);
				// Closes the request and response of every download that is still queued, whatever
				// stage the run stopped at.
				lock (downloads)
				{
					foreach (FileDownload d in downloads)
					{
						if (d.request != null) d.request.Dispose();
						if (d.response != null) d.response.Close();
					}
				}
				m_state = Status.iddle;
				if (stateChanged != null) stateChanged(Status.iddle);
				m.Close();
			}
		}

		/// <summary>
		/// A cancel or a "no new versions" result still records the check time. Otherwise files are
		/// downloaded and verified, registered with FileUpdater and applied, and then versions are
		/// bumped and a restart is offered.
		/// </summary>
		void Update()
		{
			ComponentVersion.FileList files;
			BestHostFinder bhf = new BestHostFinder();
			try
			{
				UpdateResult ur = GetVersions(bhf, out files);
				switch (ur)
				{
					case UpdateResult.cancelUpdate:
						lastVersionCheckTime = DateTime.Now;
						return;
					case UpdateResult.noNewVersions:
						lastVersionCheckTime = DateTime.Now;
						return;
					default:
						if (m_abort) return;
						// Created before any download starts, because the finish callback writes
						// into it from the download side.
						m_downloadedFiles = new Dictionary<string, FileDownload>(files.Count);
						DownloadFiles(bhf, files);
						if (m_abort) return;
						break;
				}
			}
			finally
			{
				if (bhf != null) bhf.Dispose();
			}
			// A single invalid file stops the run before anything is applied, after a dialog has
			// listed the failures.
			if (!CheckFilesAndReport(m_downloadedFiles.Values)) return;

			foreach (FileDownload f in m_downloadedFiles.Values)
				fileUpdater.updateFiles.Add(((FileWithStatus)f.tag).file.fileName);

			try
			{
				fileUpdater.Update();
			}
			catch (Exception e)
			{
				log.Write(null, "Error while updating: {0}", e.Message);
				// Runs on the worker thread, so the message box is shown through Invoke on the
				// main window's thread.
				Program.mainWindow.Invoke((MethodInvoker)delegate { MessageBox.Show(Program.mainWindow, "There was an error while performing automatic update:\n\n" + e.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error); });
				return;
			}

			if(m_abort)
				return;

			// Asked before `pluginVersion` is overwritten, so the dialog can show old and new
			// versions.
			restartRequired = ReportUpdateAndAskForRestart();
			bool success = true;
			foreach(ComponentDownloadInfo c in componentStats)
			{
				if (IsNewer(c))
					c.component.pluginVersion = c.versionSnapshot.version;
				// A component counts as handled if it has no URLs or got a snapshot. For example,
				// if every host of one component failed, success stays false, the check time is
				// not saved, and the next start checks again.
				success &= (c.updateUrls.Count == 0) || (c.versionSnapshot != null);
			}

			if(success)
				lastVersionCheckTime = DateTime.Now;
			if (restartRequired)
				Program.Restart();
		}

		UpdateResult GetVersions(BestHostFinder bhf, out ComponentVersion.FileList files)
		{
			files = null;
			//first stage - determine best url for each component
			foreach (ComponentDownloadInfo c in componentStats)
				c.updateUrls = new UriList(bhf.GetHostsByResponseTime(c.component.updateUrls.ConvertAll(ServerUri), c.log));

			GetComponents();

			//second stage - download all versions, parse them
			GetVersions();
			if (m_abort) return UpdateResult.cancelUpdate;

			//third stage - second pass analysis, prepare combined list of files
			files = MakeFileListFromSnapshots();

			//last stage - ask user if he wants to continue with download
			return ContinueWithDownload();
		}

		private void GetComponents()
		{
			// Loading the cache first makes its entries count as already offered, so only ids that
			// are absent from it get flagged as new after the forced download.
			if (availableComponents == null) LoadComponentsFromCache(); //what was on offer last time is not new
			RequestComponents(true);
			// Spins until the catalogue callback signals the event, or until an abort.
			while (!componentsDownloadedEvent.WaitOne(0, false))
			{
				if (m_abort) break;
			}

			StringBuilder s=new StringBuilder();
			foreach(ComponentListLoader.NewComponentInfo ci in availableComponents)
				if (ci.isNew)
				{
					s.AppendFormat(CultureInfo.InvariantCulture, "{0} - {1}", ci.pluginName, ci.pluginAuthor);
					s.AppendLine();
					s.AppendLine();
					s.AppendLine(ci.pluginDescription);
					s.AppendLine("-------------");
					s.AppendLine();
				}
			if (s.Length == 0) return;

			UpdateDialog ud = new UpdateDialog();
			ud.upperText = "New plugins are available for download - they will not be installed automatically.";
			ud.lowerText = "Open Program update window to select the plugins you want to install.";
			ud.Text = Application.ProductName + " - New plugins available";
			ud.middleText = s.ToString();
			ud.ShowDialog2(Program.mainWindow, MessageBoxButtons.OK);
		}

		/// <summary>
		/// An "add" file whose installed copy differs is either reused from the update directory,
		/// when a verified copy is already there, or queued from its first mirror. A null
		/// placeholder marks each queued file, and WaitForFiles returns once every placeholder is
		/// filled or on abort. "Delete" entries go straight to the FileUpdater.
		/// </summary>
		private void DownloadFiles(BestHostFinder bhf, ComponentVersion.FileList files)
		{
			UriBuilder ub = new UriBuilder();

			downloads.downloadFinished += new DownloadManager.DownloadFinishedHandler(downloads_downloadFinished);
			StringBuilder s = new StringBuilder();

			foreach (ComponentVersion.File fv in files)
			{
				if (fv.action == ComponentVersion.FileAction.add)
				{
					if (DoesLocalFileDiffer(fv))
					{
						if (FileAlreadyDownloaded(fv))
						{
							// The record is keyed by the listed name, which may end in ".gz",
							// while the file entry takes the trimmed name that FileUpdater needs.
							FileDownload fd = new FileDownload(null);
							fd.name = fv.fileName;
							fv.fileName = GzFile.TrimGzExtension(fv.fileName);
							fd.tag = new FileWithStatus(fv, true);
							lock (m_downloadedFiles) m_downloadedFiles[fd.name] = fd;
						}
						else
						{
							if (!CreateUpdateDir()) { m_abort = true; break; }
							// Null marks the file as pending; downloads_downloadFinished replaces
							// it with the finished download.
							lock (m_downloadedFiles) m_downloadedFiles[fv.fileName] = null;
							lock (downloads)
							{
								downloads.Add(fv.fileName, fv.uris[0], new FileWithStatus(fv));
							}
						}
					}
				}
				if (fv.action == ComponentVersion.FileAction.delete)
					fileUpdater.deleteFiles.Add(fv.fileName);
			}
			bhf.Dispose();

			WaitForFiles();
			downloads.downloadFinished -= new DownloadManager.DownloadFinishedHandler(downloads_downloadFinished);
		}

		bool IsNewer(ComponentDownloadInfo c)
		{
			// Strictly greater counts as newer; a component without a snapshot is never newer.
			return (c.versionSnapshot != null) && (c.versionSnapshot.version > c.component.pluginVersion);
		}

		bool FileAlreadyDownloaded(ComponentVersion.File file)
		{
			string p = Path.Combine(updateDirPath, file.fileName);
			p = GzFile.TrimGzExtension(p);
			// The finish callback saves decompressed content under the trimmed name, so the listed
			// MD5 is compared against that saved copy.
			return File.Exists(p) && (MD5Checksum.CalculateFromFile(p).ToString() == file.md5);
		}

		UpdateResult ContinueWithDownload()
		{
			StringBuilder s = new StringBuilder();
			bool newer = false;
			// Stops at the first component with a newer version; only whether one exists matters
			// here.
			foreach (ComponentDownloadInfo c in componentStats)
			{
				newer = IsNewer(c);
				if (newer) break;
			}

			if (!newer)
				return UpdateResult.noNewVersions;
			else
				if (downloadAutomatically)
					return UpdateResult.continueUpdate;
				else
				{
					UpdateDialog ud = new UpdateDialog();
					ud.TopMost = true;
					ud.Text = string.Format("{0} - Updates available", Application.ProductName);
					ud.upperText = "New versions are available:";
					ud.lowerText = "Do you want to download them now?";
					foreach (ComponentDownloadInfo c in componentStats) 
						if (IsNewer(c))
						{
							s.AppendFormat("{0} - ver. {1}\r\n", c.component.pluginName, c.versionSnapshot.version);
							s.AppendLine();
							if (c.versionSnapshot.changelog != null)
							{
								string cl = c.versionSnapshot.changelog.Trim();
								cl = cl.Replace("\n", "\r\n");
								s.Append(cl);
							}
							s.AppendLine();
							s.AppendLine();
						}
					
					ud.middleText = s.ToString();
					// Any answer other than Yes, including closing the dialog, cancels the run.
					if (ud.ShowDialog2(Program.mainWindow, MessageBoxButtons.YesNo) != DialogResult.Yes)
						return UpdateResult.cancelUpdate;
					else
						return UpdateResult.continueUpdate;
				}
		}

		/// <summary>
		/// Returns the AND of every file's `fileValid`, which is true for an empty list. The dialog
		/// is shown only when at least one file failed.
		/// </summary>
		bool CheckFilesAndReport(IEnumerable<FileDownload> files)
		{
			bool valid = true;
			foreach (FileDownload d in files)
			{
				FileWithStatus fws = (FileWithStatus)d.tag;
				valid &= fws.fileValid;
			}

			StringBuilder s = new StringBuilder();
			UpdateDialog ud = new UpdateDialog();

			ud.Text = string.Format("{0} - Update finished", Application.ProductName);
			if (!valid)
			{
				ud.upperText = "Some of the files failed to download:";
				ud.lowerText = "Depending on the errors, you may try to perform the update again.";
				foreach (FileDownload d in files)
				{
					FileWithStatus fws = (FileWithStatus)d.tag;
					if (!fws.fileValid)
						s.AppendLine(d.name);
				}

				ud.middleText = s.ToString();
				ud.ShowDialog2(Program.mainWindow, MessageBoxButtons.OK);
			}

			return valid;
		}

		bool ReportUpdateAndAskForRestart()
		{
			StringBuilder s = new StringBuilder();
			UpdateDialog ud = new UpdateDialog();

			ud.upperText = "The following components were updated:";
			ud.lowerText = string.Format("In order to use the updates, {0} has to be restarted. Do you want to restart now?", Application.ProductName);
			foreach (ComponentDownloadInfo c in componentStats)
			{
				if (IsNewer(c))
					s.AppendFormat("{0}: {1} -> {2}\r\n", c.component.pluginName, c.component.pluginVersion, c.versionSnapshot.version);
			}

			ud.middleText = s.ToString();
			return ud.ShowDialog2(Program.mainWindow, MessageBoxButtons.YesNo) == DialogResult.Yes;
		}

		/// <summary>
		/// The extension check is a case-sensitive string comparison, so "a.GZ" is not treated as
		/// compressed. TrimGzExtension turns "lib\x.dll.gz" into "lib\x.dll".
		/// </summary>
		class GzFile
		{
			private static string EXTENSION=".gz";
			public static bool IsGz(string fileName)
			{
				return string.Compare(Path.GetExtension(fileName), EXTENSION) == 0;
			}
			public static string TrimGzExtension(string fileName)
			{
				if (IsGz(fileName))
					return fileName.Substring(0,fileName.Length - EXTENSION.Length);
				else
					return fileName;
			}
		}


		/// <summary>
		/// Keyed by the file name as listed in the version description. A null value means the file
		/// is still pending, and every access is locked because the worker and the finish callback
		/// share it.
		/// </summary>
		Dictionary<string,FileDownload> m_downloadedFiles = null;

		/// <summary>
		/// Runs once per finished download. It decompresses ".gz" data, verifies the MD5 and saves
		/// the file. On a missing response or a checksum mismatch, it drops the failing mirror and
		/// requeues the file from the next one. Once no mirror remains, it records the entry with
		/// `fileValid` false, so WaitForFiles stops waiting.
		/// </summary>
		void downloads_downloadFinished(FileDownload file)
		{
			bool bad = false;
			FileWithStatus fi = (FileWithStatus)file.tag;
			string origName = fi.file.fileName;
			if (file.response != null)
			{
				Stream inputStream = file.response.GetResponseStream();
				string sourceExtension = Path.GetExtension(fi.file.fileName);

				if (GzFile.IsGz(fi.file.fileName))
				{
					Stream oldStream = inputStream;
					inputStream = DecompressStream(inputStream);
					// DecompressStream returns its input unchanged when the data isn't gzip, so
					// the name is trimmed only when decompression really happened.
					if (oldStream != inputStream)
					{
						oldStream.Close();
						fi.file.fileName = GzFile.TrimGzExtension(fi.file.fileName);
					}
				}

				fi.fileValid = MD5Checksum.CalculateFromStream(inputStream).ToString() == fi.file.md5;

				if (fi.fileValid)
				{
					// Computing the checksum consumed the stream, so it is rewound before being
					// saved.
					inputStream.Position = 0;
					try
					{
						SaveFile(fi.file.fileName, inputStream);
					}
					catch(Exception e)
					{
						// A save failure is recorded as an invalid file rather than a retry, so
						// `bad` stays false and the entry is filled in.
						fi.fileValid = false;
						fi.fileDataError = "Error saving file - see log";
						log.Write(null, "Error saving file: {0}", e.Message);
					}
				}
				else
				{
					fi.fileDataError = "Checksum failed";
					log.Write(null, "Checksum failed: {0}", fi.file.fileName);
					bad = true;
				}
				inputStream.Close();
			}
			else
				bad = true;
			if(bad)
			{
				if (fi.file.uris.Count > 0)
				{
					fi.file.uris.RemoveAt(0);
					if (fi.file.uris.Count > 0)
					{
						// Restores the listed name, which the gzip branch may have trimmed, so the
						// retry decompresses and trims again. Each attempt gets a fresh
						// FileWithStatus.
						fi.file.fileName = origName;
						downloads.Add(origName, fi.file.uris[0], new FileWithStatus(fi.file));
					}
					else
						bad = false;
				}
				else
					bad = false; //no more mirrors
			}
			// Filling the placeholder is what ends the wait in WaitForFiles for this file.
			if(!bad)
				lock (m_downloadedFiles) m_downloadedFiles[origName] = file;
		}

		Stream DecompressStream(Stream input)
		{
			// With `leaveOpen` set to true, closing the GZipStream leaves the input open; the
			// caller closes it after seeing that a new stream came back. The data is inflated
			// fully into memory in 1 MiB chunks. If reading fails, the partial buffer is dropped
			// and the original stream is returned instead.
			GZipStream s = new GZipStream(input, CompressionMode.Decompress, true);
			Stream ms = new MemoryStream();
			int cnt;
			byte[] buf = new byte[1024*1024];
			try
			{
				while ((cnt = s.Read(buf, 0, buf.Length)) > 0)
					ms.Write(buf,0,cnt);
			}
			catch
			{
				ms.Close();
				ms = input;
			}
			finally
			{
				s.Close();
				ms.Position = 0;
			}
			return ms;
		}


		private void SaveFile(string name, Stream stream)
		{
			// Both paths are made absolute and the name must resolve inside the update directory.
			// For example, "..\app.exe" resolves beside the executable and throws an IOException,
			// which the caller turns into an invalid file.
			string path = Path.GetFullPath(Path.Combine(updateDirPath, name));
			string root = Path.GetFullPath(updateDirPath).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
			if (!path.StartsWith(root, StringComparison.OrdinalIgnoreCase))
				throw new IOException("Invalid file name: " + name);
			Directory.CreateDirectory(Path.GetDirectoryName(path));

			// The whole stream is buffered using its Length, then written in one call, replacing
			// any earlier copy.
			byte[] buf = new byte[stream.Length];
			stream.Read(buf, 0, buf.Length);
			stream.Close();
			File.WriteAllBytes(path, buf);
		}

		private bool DoesLocalFileDiffer(ComponentVersion.File file)
		{
			string name = Path.GetDirectoryName(Application.ExecutablePath);

			string path = Path.Combine(name, file.fileName);
			path = GzFile.TrimGzExtension(path);
			// A missing installed file counts as different; otherwise the MD5 of the installed
			// copy, under its ".gz"-trimmed name, is compared with the listed checksum.
			return (!File.Exists(path)) || (MD5Checksum.CalculateFromFile(path).ToString() != file.md5);
		}

		/// <summary>
		/// Works in rounds. Each pending component parses the response from its previous request,
		/// if there was one, and leaves the set on success. On failure it moves to its next host,
		/// and leaves the set with a log entry once its hosts run out. The components still pending
		/// request from their current host, and the round waits for the downloads. For hosts [A, B]
		/// where A serves bad XML: round one requests A, round two moves to B, and round three
		/// parses B and finishes.
		/// </summary>
		void GetVersions()
		{
			List<ComponentDownloadInfo> cs = new List<ComponentDownloadInfo>(componentStats);
			do
			{
				for (int i = 0; i < cs.Count; )
				{
					bool removeComponent = false;
					bool loadedOK = false;
					ComponentDownloadInfo c = cs[i];
					if (c.files.Count > 0 && c.files[0].response != null)
					{
						if (LoadVersionFromStream(c))
							loadedOK = true;
					}
					// The finished download is dropped so that the next round sees only the
					// request issued for it.
					c.files.Clear();
					if (!loadedOK)
					{
						Uri u = c.GetNextUri();
						if (u == null)
						{
							removeComponent = true;
							if (c.updateUrls.Count == 0)
								c.log.Write("No update URL specified - skipping.");
							else
								c.log.Write("All URLs exausted without success - skipping.");
						}
					}
					if (removeComponent || loadedOK)
						cs.RemoveAt(i);
					else
						i++;
				}
				foreach (ComponentDownloadInfo c in cs)
					StartGetVersion(c, c.currentUri);
				WaitForDownloads();
			} while (cs.Count > 0);
		}

		/// <summary>
		/// Merges the file lists of all newer snapshots by name. The first occurrence sets the
		/// checksum and action, and a later "add" overrides an earlier "delete". Each host of the
		/// component contributes a mirror made from that host and the directory of its version-file
		/// path, joined with the file name, in host-speed order, so `uris[0]` is on the fastest
		/// host.
		/// </summary>
		ComponentVersion.FileList MakeFileListFromSnapshots()
		{
			ComponentVersion.FileList files = new ComponentVersion.FileList();
			foreach(ComponentDownloadInfo c in componentStats)
				if(IsNewer(c))
					foreach (ComponentVersion.File f in c.versionSnapshot.files)
					{
					    ComponentVersion.File cv = files.Find(f.fileName);
						if(cv == null)
						{
							cv = new ComponentVersion.File();
							cv.fileName = f.fileName;
							cv.md5 = f.md5;
							cv.action = f.action;
							files.Add(cv);
						}
						if(f.action == ComponentVersion.FileAction.add)
						{
							cv.action = f.action;
							cv.md5 = f.md5;
						}
						foreach(Uri u in c.updateUrls)
						{
							UriBuilder ub = new UriBuilder(u.Scheme, u.Host, u.Port);
							ub.Path = Path.Combine(Path.GetDirectoryName(u.AbsolutePath), cv.fileName);
							cv.uris.Add(ub.Uri);
						}
					}
			return files;
		}

		bool LoadVersionFromStream(ComponentDownloadInfo c)
		{
			ComponentVersionChain cv;
			try
			{
                // A parse failure returns false, so GetVersions tries the next host.
                cv = ComponentVersionLoader.Load(c.component.pluginID, c.files[0].response.GetResponseStream());
			}
			catch (Exception e)
			{
				c.log.Write("Error parsing XML: {0}", e.Message);
				return false;
			}
			string msg;
			if (cv.latestVersion == null)
				msg = "no version record provided, skipping update.";
			else
			{
				if (cv.latestVersion.version != c.component.pluginVersion)
					msg = string.Format("latest version is {0}, yours is {1}.", cv.latestVersion.version, c.component.pluginVersion);
				else
					msg = "versions are the same.";
				// Only logged here; the decision to update is made later by IsNewer, and the
				// snapshot is stored even when no update is needed.
				if (cv.latestVersion.version <= c.component.pluginVersion)
					msg += " No update is necessary.";
			}
			c.log.Write("Version info loaded, {0}", msg);
			c.versionSnapshot = cv.GetVersionSnapshot();
			return true;
			
		}


		/// <summary>
		/// Polls every 200 ms until no queued download is incomplete, counting all queue entries
		/// rather than only this round's, or until an abort.
		/// </summary>
		void WaitForDownloads()
		{
			int cnt;
			do
			{
				cnt = 0;
				foreach (FileDownload d in downloads)
				if (!d.isCompleted)
					cnt++;
				if(cnt>0) Thread.Sleep(200);
			} while ((!m_abort) && (cnt > 0));
		}

		/// <summary>
		/// Polls every 200 ms until no null placeholder remains in `m_downloadedFiles`, or until an
		/// abort.
		/// </summary>
		void WaitForFiles()
		{
			int cnt;
			do
			{
				cnt = 0;
				lock (m_downloadedFiles)
				foreach(var p in m_downloadedFiles)
				if (p.Value == null)
					cnt++;
				if (cnt > 0) Thread.Sleep(200);
			} while ((!m_abort) && (cnt > 0));
		}
		
		
		void StartGetVersion(ComponentDownloadInfo component, Uri uri)
		{
			log.Write(component.component.pluginName, "Fetching version information from {0}...", uri);
			lock (downloads)
			{
				// The returned download becomes `files[0]`, which the next GetVersions round
				// examines.
				component.files.Add(downloads.Add(component.component.pluginName + " version", uri));
			}
		}

		public void DeletePendingFiles()
		{
			fileUpdater.DeletePendingFiles();
		}


		public void AbortUpdateAndWait()
		{
			// Setting the flag before aborting the downloads makes the wait loops exit once their
			// downloads stop; Join then blocks until the worker ends.
			m_abort = true;
			//wait for halt
			downloads.AbortAll();
			Join();
		}

		public void AbortUpdate()
		{
			m_abort = true;
			downloads.AbortAll();
		}


		public void Join()
		{
			// Waits in 200 ms slices until the worker ends; does nothing if StartUpdate was never
			// called.
			if (m_thread != null)
				while (m_thread.IsAlive)
				{
					m_thread.Join(200);
				}
		}

		public void CheckForNewVersionsIfNeeded()
		{
			if (checkForNewVersions == false) return;
			DateTime lastCheck = lastVersionCheckTime;
			CheckFrequency checkFreq = versionCheckFrequency;
			bool doCheck = false;
			DateTime now = DateTime.Now;
			// Daily and weekly compare elapsed time, while monthly compares calendar months. For
			// example, a last check on January 31 triggers a monthly check on February 1, but a
			// weekly check only from February 7 onward.
			switch (checkFreq)
			{
				case CheckFrequency.daily:
					{
						TimeSpan t = now - lastCheck;
						doCheck = (t.TotalDays >= 1);
						break;
					}
				case CheckFrequency.weekly:
					{
						TimeSpan t = now - lastCheck;
						doCheck = (t.TotalDays >= 7);
					}
					break;
				case CheckFrequency.monthly:
					{
						doCheck = (now.Year != lastCheck.Year || now.Month != lastCheck.Month);
					}
					break;
			}
			if(doCheck) StartUpdate();
		}

		public void RequestComponents()
		{
			RequestComponents(false);
		}

		/// <summary>
		/// Without force, a readable cache is loaded and signalled synchronously. Otherwise an
		/// asynchronous request starts, but only if none is in flight, and the event stays reset
		/// until its callback finishes.
		/// </summary>
		public void RequestComponents(bool forceDownload)
		{
			bool downloaded = false;
			if (componentsDownloadedEvent == null)
				componentsDownloadedEvent = new ManualResetEvent(false);
			if (forceDownload == false)
				if (LoadComponentsFromCache())
					downloaded = true;
			if ((!downloaded) && (componentRequest == null))
			{
				RequestComponentFromUrl(COMPONENTS_URLS.GetEnumerator());
			}
			if (downloaded)
			{
				componentsDownloadedEvent.Set();
				if (ComponentsDownloaded != null)
					ComponentsDownloaded();
			}
		}

		/// <summary>
		/// Advances the shared enumerator and returns false once the URLs are exhausted. The
		/// enumerator travels as the async state so the callback can move to the next URL.
		/// </summary>
		bool RequestComponentFromUrl(IEnumerator<string> url)
		{
			if (url.MoveNext() == false) return false;
			componentException = null;
			componentRequest = HttpRequest.Create(ServerUri(new Uri(url.Current)));
			componentsDownloadedEvent.Reset();
			componentRequest.BeginGetResponse(ComponentsProgressCallback, url);
			return true;
		}

		private bool LoadComponentsFromCache()
		{
			// Any failure, such as a missing file or a parse error, returns false so that the
			// caller downloads instead.
			try
			{
				using (Stream s = File.OpenRead(componentsFileName))
				{
					LoadComponents(s, true);
					return true;
				}
			}
			catch
			{
				return false;
			}
		}


		void ComponentsProgressCallback(IAsyncResult result)
		{
			if(result.IsCompleted)
			{
				try
				{
					componentRequest.EndGetResponse(result);
					using (Stream s = componentRequest.response.GetResponseStream())
					{
						// The catalogue is parsed first, then the stream is rewound and its bytes
						// are written as the new cache, so only a catalogue that parsed gets
						// cached.
						LoadComponents(s, false);
						s.Position = 0;
						byte[] buf = new byte[s.Length];
						s.Read(buf, 0, buf.Length);
						File.WriteAllBytes(componentsFileName, buf);
					}
				}
				catch(Exception e)
				{
					// When another URL remains, the callback returns at once, leaving the event
					// reset for the new request.
					if (RequestComponentFromUrl((IEnumerator<string>)result.AsyncState))
						return;
					componentException = e;
					// With every URL failed, the exception is kept and the list is emptied so that
					// waiting code still finishes.
					availableComponents = new List<ComponentListLoader.NewComponentInfo>();
				}
				componentRequest.Dispose();
				componentRequest = null;
				// Signalled on both success and final failure, releasing the wait loop in
				// GetComponents.
				componentsDownloadedEvent.Set();
				if (ComponentsDownloaded != null)
					ComponentsDownloaded();
			}
		}

		/// <summary>
		/// Skips components that are already installed. Entries loaded from the cache are kept
		/// without being flagged, while a downloaded entry is flagged new when its id was not in
		/// the previous list. For example, a previous list {A} and a download {A, B} with neither
		/// installed flags only B.
		/// </summary>
		private void LoadComponents(Stream stream, bool fromCache)
		{
			List<ComponentListLoader.NewComponentInfo> cil = ComponentListLoader.Load(stream);
			if (availableComponents == null)
				availableComponents = new List<ComponentListLoader.NewComponentInfo>();
			List<ComponentListLoader.NewComponentInfo> oldComponents =
				new List<ComponentListLoader.NewComponentInfo>(availableComponents);

			availableComponents = new List<ComponentListLoader.NewComponentInfo>();
			foreach (ComponentListLoader.NewComponentInfo ci in cil)
			{
				if (Program.components.Find(ci.pluginID) != null) continue;
				if (fromCache)
					availableComponents.Add(ci);
				else
				{
					bool isNew = oldComponents.Find(delegate(ComponentListLoader.NewComponentInfo x) { return x.pluginID == ci.pluginID; }) == null;
					availableComponents.Add(ci);
					ci.isNew = isNew;
				}
			}
		}

		/// <summary>
		/// Null until the first cache load or download.
		/// </summary>
		public List<ComponentListLoader.NewComponentInfo> availableComponents { get; private set; }

		/// <summary>
		/// Cleared at each request and set only after every catalogue URL has failed.
		/// </summary>
		public Exception componentException { get; private set; }

		// "UpdateServer" in settings.xml beside the exe (e.g. the stand-in stubs/UpdateServer) replaces the *.example hosts.
		static Uri ServerUri(Uri u)
		{
			SettingsKey k = Program.settings.currentAppInstanceRoot.OpenSubKey(SETTINGS_ROOT);
			string server = (k == null) ? "" : k.GetStringValue("UpdateServer");
			// An empty setting, or a host without that suffix, leaves the URI unchanged. Otherwise
			// the original file name is resolved relative to the configured server, so a server
			// value without a trailing "/" has its last path segment replaced.
			if (server == "" || !u.Host.EndsWith(".example")) return u;
			return new Uri(new Uri(server), Path.GetFileName(u.AbsolutePath));
		}

		/// <summary>
		/// Tried in list order by RequestComponentFromUrl.
		/// </summary>
		private static readonly List<string> COMPONENTS_URLS = new List<string>() { "http://plugins-host.example/install/x3e2/updates/components.xml" };

		public event ComponentsHandler ComponentsDownloaded;

		public delegate void ComponentsHandler() ;
		private HttpRequest componentRequest;
		/// <summary>
		/// Created lazily by RequestComponents, reset while a catalogue request is in flight, and
		/// set once the catalogue is loaded or all URLs have failed.
		/// </summary>
		private ManualResetEvent componentsDownloadedEvent;
	}
}

#pragma warning restore 1591
