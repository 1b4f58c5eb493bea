/*
 * Queues HTTP downloads and runs at most maxSimultaneousDownloads of them at once. Each download
 * is a FileDownload that records its request and then its response or exception. Add starts a
 * download only when a slot is free; otherwise the download waits with no asyncRequest. When a
 * download finishes, DownloadCallback stores its result, raises downloadFinished and starts the
 * first waiting download. Add, DownloadCallback and GetFirstInactiveDownload lock the list.
 * AbortAll, Clear and Dispose release the requests.
 */
using System;
using System.IO;
using System.Net;
using System.Collections.Generic;
using GALRALIX.Net;

namespace GALRALIX.X3E.InternetUpdate {
	/// <summary>
	/// A download is waiting while asyncRequest is null, running while that request is incomplete,
	/// and finished once response or exception is set, or once aborted is set.
	/// </summary>
	class FileDownload {
		private Uri m_uri;
		public string name;
		public IAsyncResult asyncRequest;
		public DateTime dowloadStart;
		public object tag;
		public WebResponse response;
		public Exception exception;
		public bool aborted;

		public Uri requestUri {
			get {
				return m_uri;
			}
		}

		/// <summary>
		/// An aborted download counts as completed even while its request is still running.
		/// </summary>
		public bool isCompleted {
			get {
				return aborted || (asyncRequest != null && asyncRequest.IsCompleted && (response != null || exception != null)); // the request completes before DownloadCallback stores its result
			}
		}

		public HttpRequest request {
			get {
				if (asyncRequest == null) {
					return null;
				}
				// StartDownload stores the request both as asyncRequest and as the state passed to
				// BeginGetResponse, so AsyncState gives it back.
				return (HttpRequest)asyncRequest.AsyncState;
			}
		}

		public FileDownload(Uri uri) {
			m_uri = uri;
		}
	}

	class DownloadManager : IEnumerable<FileDownload>, IDisposable {
		public delegate void DownloadFinishedHandler(FileDownload file);

		private List<FileDownload> m_downloads = new List<FileDownload>();
		/// <summary>
		/// Zero is refused by the setter; only AbortAll writes 0 here, and only for a moment.
		/// </summary>
		private int m_maxSimultaneousDownloads = 1;
		public int timeout = 20000;

		public int maxSimultaneousDownloads {
			get {
				return m_maxSimultaneousDownloads;
			}
			set {
				if (value <= 0) {
					throw new ArgumentOutOfRangeException("count must be greater than zero.");
				}
				m_maxSimultaneousDownloads = value;
			}
		}

		/// <summary>
		/// Counts started downloads whose request is not complete; waiting and finished downloads
		/// are excluded.
		/// </summary>
		public int activeDownloads {
			get {
				int count = 0;
				foreach (FileDownload dl in m_downloads) {
					if (dl.asyncRequest != null && !dl.asyncRequest.IsCompleted) {
						count++;
					}
				}
				return count;
			}
		}

		public IEnumerator<FileDownload> GetEnumerator() {
			return m_downloads.GetEnumerator();
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
			return GetEnumerator();
		}

		public FileDownload Add(string name, Uri url) {
			return Add(name, url, null);
		}

		public FileDownload Add(string name, Uri url, object tag) {
			FileDownload dl = new FileDownload(url);
			dl.name = name;
			dl.tag = tag;

			lock(m_downloads) {
				m_downloads.Add(dl);
			}

			// Example: with the limit at 1 and one download running, a new download only joins the
			// list and is started later by DownloadCallback.
			if(activeDownloads < maxSimultaneousDownloads) {
				StartDownload(dl);
			}

			return dl;
		}

		private void StartDownload(FileDownload dl) {
			// Restarting a download drops the old request and its results first. Clearing
			// asyncRequest before Abort means a late callback from the old request matches no
			// download and stores nothing.
			if (dl.asyncRequest != null) {
				HttpRequest request = dl.request;
				dl.asyncRequest = null;
				request.Abort();
				request.Dispose();
				dl.response = null;
				dl.exception = null;
			}

			HttpRequest req = HttpRequest.Create(dl.requestUri);
			req.Timeout = timeout;
			ComponentInfo info = Program.components.Count > 0 ? Program.components[0] : null;
			if (info != null) {
				req.Headers["User-Agent"] = string.Format("{0}/{1}", info.pluginName, info.pluginVersion);
			}

			dl.dowloadStart = DateTime.Now;
			dl.asyncRequest = req; // before it starts: a quick response finds its download in DownloadCallback
			req.BeginGetResponse(DownloadCallback, req);
		}

		private void DownloadCallback(IAsyncResult result) {
			HttpRequest req = (HttpRequest)result.AsyncState;

			// dl stays null when the download was restarted or cleared. The result is then
			// discarded, but a waiting download is still started below.
			FileDownload dl = null;
			lock (m_downloads) {
				foreach(FileDownload item in m_downloads) {
					if(ReferenceEquals(item.asyncRequest, result)) {
						dl = item;
						break;
					}
				}
			}

			WebResponse resp = null;
			try {
				resp = req.EndGetResponse(result);
			} catch(WebException ex) {
				if (dl != null) {
					dl.exception = ex;
				}
			} catch(Exception ex) {
				if (dl != null) {
					dl.exception = ex;
				}
			}

			// On failure resp is null and exception is set. downloadFinished runs on the thread of
			// the asynchronous callback.
			if (dl != null) {
				dl.response = resp;
				if(downloadFinished != null) {
					downloadFinished(dl);
				}
			}

			// Each finished request starts at most one waiting download, keeping the number
			// running within the limit.
			if(activeDownloads < maxSimultaneousDownloads) {
				FileDownload inactive = GetFirstInactiveDownload();
				if(inactive != null) {
					StartDownload(inactive);
				}
			}
		}

		public event DownloadFinishedHandler downloadFinished;

		private FileDownload GetFirstInactiveDownload() {
			lock (m_downloads) {
				foreach (FileDownload item in m_downloads) {
					if (item.asyncRequest == null) {
						return item;
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Disposes requests but, unlike Clear, does not close responses.
		/// </summary>
		public void Dispose() {
			foreach(FileDownload dl in m_downloads) {
				if (dl.request != null) {
					dl.request.Dispose();
				}
			}
			
			m_downloads.Clear();
		}

		/// <summary>
		/// Polls every 200 ms. Waiting downloads do not count, so this returns while they are still
		/// queued.
		/// </summary>
		public void WaitForDownloadsInProgeress() {
			while(activeDownloads > 0) {
				System.Threading.Thread.Sleep(200);
			}
		}

		public void AbortAll() {
			int backup = m_maxSimultaneousDownloads;
			// A limit of 0 makes callbacks triggered by the aborts below start no waiting
			// download, because activeDownloads is never below 0.
			m_maxSimultaneousDownloads = 0;

			foreach(FileDownload dl in m_downloads) {
				dl.aborted = true;
				if (dl.request != null) {
					dl.request.Abort();
				}
			}
			WaitForDownloadsInProgeress();
			m_maxSimultaneousDownloads = backup;
		}

		/// <summary>
		/// Releases each request and closes each response, then forgets all downloads, including
		/// waiting ones.
		/// </summary>
		public void Clear() {
			foreach(FileDownload dl in this) {
				if(dl.request != null) {
					dl.request.Dispose();
				}
				if(dl.response != null) {
					dl.response.Close();
				}
			}
			m_downloads.Clear();
		}
	}
}
