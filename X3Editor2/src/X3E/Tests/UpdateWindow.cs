/*
 * A test form that starts HTTP downloads of the typed address through HttpRequest. It lists each
 * download with its status, progress bar, speed, remaining time and size, and shows the headers
 * and body of the selected one. Download adds a FileDownload to m_downloads and starts an
 * asynchronous response. The callback marshals completion to the UI thread, where the response or
 * exception is stored on that FileDownload. A 500 ms timer recomputes statistics and row text for
 * every download and stops once all requests have completed. Closing can abort running requests
 * and wait for them, and the last address is kept in the "browser" registry key.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using GALRALIX.Net;

namespace GALRALIX.X3E.Tests
{
	public class UpdateWindow : System.Windows.Forms.Form
	{
		IContainer components;
		private Button btnDownload;
		private TextBox addressEdit;
		private ListView headerView;
		private Label label1;
		private CheckBox chkGZip;
		private GroupBox groupBox1;
		private CheckBox chkDeflate;
		private ColumnHeader columnHeader1;
        private ColumnHeader columnHeader2;
		private RichTextBox richTextBox1;
        private BufferedView downloadView;
        private ColumnHeader columnHeader3;
        private ColumnHeader columnHeader4;
        private ColumnHeader columnHeader5;
        private ColumnHeader columnHeader6;
        private ColumnHeader columnHeader7;
		private Timer m_timer;

		#region Construction & Destruction

		/// <summary>
		/// Every started download stays in this list for the life of the form, and its list row
		/// holds the same object in its Tag.
		/// </summary>
		List<FileDownload> m_downloads = new List<FileDownload>();

		public UpdateWindow()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

            // One progress bar object is shared and redrawn for each row's Progress cell in
            // downloadView_DrawSubItem. It is disposed in Dispose.
            m_progressBar = new UI.ProgressBarLite();
			m_progressBar.borderColor = Color.Black;
			m_progressBar.backgroundColor = SystemColors.Window;
			m_progressBar.foregroundColor = Color.LightSlateGray;
			m_progressBar.font = new Font(Font.FontFamily, 7);

			// Starts disabled. Download enables it, and m_timer_Tick disables it once no request
			// is still running.
			m_timer = new Timer();
			m_timer.Interval = 500;
			m_timer.Tick +=new EventHandler(m_timer_Tick);
			m_timer.Enabled = false;

			// Restores the address that OnClosing saved as the key's default value. The key is
			// absent until the form has been closed once.
			var key = Program.settings.currentUserRoot.OpenSubKey("browser");
			if (key != null)
			{
				addressEdit.Text = (string)key.GetValue(null);
			}

		}

		/// <summary>
		/// A download counts as running only once its request has begun and its async result is not
		/// yet completed.
		/// </summary>
		bool StillDownloading()
		{
			foreach (FileDownload dl in m_downloads)
			{
				if (dl.asyncRequest != null && !dl.asyncRequest.IsCompleted)
					return true;
			}
			return false;
		}

		protected override void OnClosing(CancelEventArgs e)
		{
			// Set before waiting so that OnDownloadCallback stops invoking onto the UI thread,
			// which is blocked in the sleep loop below.
			m_closing = true;
			if (StillDownloading())
			{
                switch (MessageBox.Show(this, "Download(s) is in progress. Quit anyway?", null, MessageBoxButtons.YesNo, MessageBoxIcon.Question))
                {
					case DialogResult.Yes:
						foreach (FileDownload dl in m_downloads)
						{
							if (dl.asyncRequest != null)
								dl.request.Abort();
						}
						// Polls every 200 ms until each aborted request reports completion.
						while (true)
						{
							bool isCompleted = true;
							foreach (FileDownload dl in m_downloads)
							{
								isCompleted &= dl.asyncRequest == null || dl.asyncRequest.IsCompleted;
							}
							if (!isCompleted)
							{
								System.Threading.Thread.Sleep(200);
								continue;
							}

							//the download thread is killed and it is safe to close the form now
							break;
						} 
						break;

					default:
						e.Cancel = true;
						break;
				}
			}

			if (!e.Cancel)
			{
				// The address is saved only when the close actually goes ahead.
				var key = Program.settings.currentUserRoot.CreateSubKey("browser");
				key.SetValue(null, addressEdit.Text);
			}

			// Clears the flag again if the user chose not to quit, so completion callbacks resume
			// updating downloads.
			m_closing = !e.Cancel;
			base.OnClosing(e);
		}

		#endregion

        protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Clean up any components being used.
				if (components != null)
				{
					components.Dispose();
				}

				m_progressBar.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Implementation

        private void InitializeComponent()
        {
            this.btnDownload = new System.Windows.Forms.Button();
            this.addressEdit = new System.Windows.Forms.TextBox();
            this.headerView = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.label1 = new System.Windows.Forms.Label();
            this.chkGZip = new System.Windows.Forms.CheckBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.chkDeflate = new System.Windows.Forms.CheckBox();
            this.richTextBox1 = new System.Windows.Forms.RichTextBox();
            this.downloadView = new GALRALIX.X3E.Tests.BufferedView();
            this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader7 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader5 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader6 = new System.Windows.Forms.ColumnHeader();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnDownload
            // 
            this.btnDownload.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnDownload.Location = new System.Drawing.Point(512, 11);
            this.btnDownload.Name = "btnDownload";
            this.btnDownload.Size = new System.Drawing.Size(79, 21);
            this.btnDownload.TabIndex = 1;
            this.btnDownload.Text = "Open";
            this.btnDownload.UseVisualStyleBackColor = true;
            this.btnDownload.Click += new System.EventHandler(this.btnDownload_Click);
            // 
            // addressEdit
            // 
            this.addressEdit.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.addressEdit.Location = new System.Drawing.Point(12, 12);
            this.addressEdit.Name = "addressEdit";
            this.addressEdit.Size = new System.Drawing.Size(494, 20);
            this.addressEdit.TabIndex = 0;
            this.addressEdit.KeyDown += new System.Windows.Forms.KeyEventHandler(this.addressEdit_KeyDown);
            // 
            // headerView
            // 
            this.headerView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2});
            this.headerView.Location = new System.Drawing.Point(12, 201);
            this.headerView.Name = "headerView";
            this.headerView.Size = new System.Drawing.Size(579, 158);
            this.headerView.TabIndex = 2;
            this.headerView.UseCompatibleStateImageBehavior = false;
            this.headerView.View = System.Windows.Forms.View.Details;
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "Name";
            this.columnHeader1.Width = 161;
            // 
            // columnHeader2
            // 
            this.columnHeader2.Text = "Value";
            this.columnHeader2.Width = 346;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 185);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(77, 13);
            this.label1.TabIndex = 6;
            this.label1.Text = "HTTP headers";
            // 
            // chkGZip
            // 
            this.chkGZip.AutoSize = true;
            this.chkGZip.Location = new System.Drawing.Point(6, 19);
            this.chkGZip.Name = "chkGZip";
            this.chkGZip.Size = new System.Drawing.Size(49, 17);
            this.chkGZip.TabIndex = 0;
            this.chkGZip.Text = "GZip";
            this.chkGZip.UseVisualStyleBackColor = true;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.chkDeflate);
            this.groupBox1.Controls.Add(this.chkGZip);
            this.groupBox1.Location = new System.Drawing.Point(12, 38);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(192, 47);
            this.groupBox1.TabIndex = 8;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Accept-Encoding";
            // 
            // chkDeflate
            // 
            this.chkDeflate.AutoSize = true;
            this.chkDeflate.Location = new System.Drawing.Point(92, 19);
            this.chkDeflate.Name = "chkDeflate";
            this.chkDeflate.Size = new System.Drawing.Size(60, 17);
            this.chkDeflate.TabIndex = 1;
            this.chkDeflate.Text = "Deflate";
            this.chkDeflate.UseVisualStyleBackColor = true;
            // 
            // richTextBox1
            // 
            this.richTextBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.richTextBox1.Location = new System.Drawing.Point(12, 365);
            this.richTextBox1.Name = "richTextBox1";
            this.richTextBox1.ReadOnly = true;
            this.richTextBox1.Size = new System.Drawing.Size(579, 180);
            this.richTextBox1.TabIndex = 9;
            this.richTextBox1.Text = "";
            // 
            // downloadView
            // 
            this.downloadView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader3,
            this.columnHeader4,
            this.columnHeader7,
            this.columnHeader5,
            this.columnHeader6});
            this.downloadView.FullRowSelect = true;
            this.downloadView.Location = new System.Drawing.Point(12, 91);
            this.downloadView.Name = "downloadView";
            this.downloadView.OwnerDraw = true;
            this.downloadView.Size = new System.Drawing.Size(579, 91);
            this.downloadView.TabIndex = 10;
            this.downloadView.UseCompatibleStateImageBehavior = false;
            this.downloadView.View = System.Windows.Forms.View.Details;
            this.downloadView.DrawColumnHeader += new System.Windows.Forms.DrawListViewColumnHeaderEventHandler(this.downloadView_DrawColumnHeader);
            this.downloadView.SelectedIndexChanged += new System.EventHandler(this.downloadView_SelectedIndexChanged);
            this.downloadView.DrawSubItem += new System.Windows.Forms.DrawListViewSubItemEventHandler(this.downloadView_DrawSubItem);
            // 
            // columnHeader3
            // 
            this.columnHeader3.Text = "File";
            this.columnHeader3.Width = 161;
            // 
            // columnHeader4
            // 
            this.columnHeader4.Text = "Progress";
            this.columnHeader4.Width = 173;
            // 
            // columnHeader7
            // 
            this.columnHeader7.Text = "Speed";
            // 
            // columnHeader5
            // 
            this.columnHeader5.Text = "Remaining";
            this.columnHeader5.Width = 78;
            // 
            // columnHeader6
            // 
            this.columnHeader6.Text = "Size";
            this.columnHeader6.Width = 84;
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(603, 570);
            this.Controls.Add(this.downloadView);
            this.Controls.Add(this.richTextBox1);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.headerView);
            this.Controls.Add(this.addressEdit);
            this.Controls.Add(this.btnDownload);
            this.Name = "Form1";
            this.Text = "Form1";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

		private void btnDownload_Click(object sender, EventArgs e)
		{
			Download();
        }

		/// <summary>
		/// An empty address is ignored. Each call starts a new download and adds a row, and earlier
		/// rows and downloads remain.
		/// </summary>
		void Download()
		{
			if (string.IsNullOrEmpty(addressEdit.Text))return;
			var builder = new UriBuilder(addressEdit.Text);

			var req = HttpRequest.Create(builder.Uri);

			headerView.Items.Clear();
			richTextBox1.Text = null;

			// The header lists the checked encodings. Both checked gives "gzip, deflate", only
			// Deflate gives "deflate", and neither gives "identity".
			string acceptEncoding = null;

			if (chkGZip.Checked)
				acceptEncoding += "gzip";
			if (chkDeflate.Checked)
			{
				if (acceptEncoding != null)
					acceptEncoding += ", ";
				acceptEncoding += "deflate";
			}
			if (acceptEncoding == null)
				acceptEncoding = "identity";

			if (acceptEncoding != null)
				req.Headers["Accept-Encoding"] = acceptEncoding;

			FileDownload dl = new FileDownload();
			m_downloads.Add(dl);
			m_timer.Enabled = true;

			dl.dowloadStart = DateTime.Now;
			dl.lastSpeedCalculation = dl.dowloadStart;
			// The request object is passed as the async state so that DownloadCompleted can end
			// the call on it.
			dl.asyncRequest = req.BeginGetResponse(OnDownloadCallback, req);

			// Four empty sub-items plus the item text give the five columns File, Progress, Speed,
			// Remaining and Size, which UpdateDownloadStrip fills by index.
			var item = new ListViewItem();
			item.SubItems.Add("");
			item.SubItems.Add("");
			item.SubItems.Add("");
			item.SubItems.Add("");
			item.Tag = dl;

			downloadView.Items.Add(item);

			m_timer.Enabled = true;
		}

		/// <summary>
		/// True while the form is closing. OnDownloadCallback checks it to skip invoking onto the
		/// UI thread.
		/// </summary>
		bool m_closing;

		void OnDownloadCallback(IAsyncResult result)
		{
			if (!result.IsCompleted || m_closing)
				return;

			// Invoke runs DownloadCompleted on the UI thread and passes the async result as the
			// sender.
			Invoke(new EventHandler(DownloadCompleted), result, EventArgs.Empty);
		}

		/// <summary>
		/// Finds the owning download by the identity of its async result, then stores either the
		/// response or the exception. A cancellation caused by aborting is not recorded as an
		/// error.
		/// </summary>
		private void DownloadCompleted(object sender, EventArgs eventArgs)
		{
			var result = (IAsyncResult)sender;
			var req = (HttpRequest)result.AsyncState;

			FileDownload download = null; // Find the download this event regards
			foreach (var d in m_downloads)
			{
				if (object.ReferenceEquals(d.asyncRequest, result))
				{
					download = d;
					break;
				}
			}

			System.Net.WebResponse resp = null;

			try { resp = req.EndGetResponse((IAsyncResult)sender); }
			catch (System.Net.WebException webEx)
			{
				if (webEx.Status != System.Net.WebExceptionStatus.RequestCanceled && download != null)
				{
					download.exception = webEx;
				}
			}
			catch (Exception ex) 
			{
				if (download != null)
					download.exception = ex;
			}

			if(download!=null)
                download.response = resp;
        }

		private ListViewItem FindListItem(FileDownload d)
		{
			foreach (ListViewItem item in downloadView.Items)
			{
				if ((FileDownload)item.Tag == d)
					return item;
			}
			return null;
		}

		/// <summary>
		/// Refreshes statistics and row text for every download, then stops the timer once every
		/// async request has completed.
		/// </summary>
		private void m_timer_Tick(object sender, EventArgs e)
		{
			bool closeTimer = true;
			foreach (var download in m_downloads)
			{
				CalculateDownloadStats(download);
				UpdateDownloadStrip(download);
                closeTimer &= download.asyncRequest.IsCompleted;
			}
			downloadView.Refresh();
			if (closeTimer)
				m_timer.Enabled = false;
		}

		private void UpdateDownloadStrip(FileDownload d)
		{
			var item = FindListItem(d);
			var req = d.request;

			// url
            item.Text = Path.GetFileName(req.RequestUri.AbsolutePath);

			// completed %
			string status = null;

			switch (d.request.requestStatus)
			{
				case HttpRequest.RequestStatus.resolvingDNS: status = "Resolving hostname..."; break;
				case HttpRequest.RequestStatus.connecting: status = "Connecting to remote host..."; break;
				case HttpRequest.RequestStatus.downloadingHeader: status = "Requesting URI..."; break;
            }

			// Precedence for the Progress text: an exception message overrides "Completed", which
			// overrides the connection phase. During content download none of these apply, and the
			// cell is drawn as a bar instead.
			if (d.response != null)
				status = "Completed";
			if (d.exception != null)
				status = d.exception.Message;

				item.SubItems[1].Text = status;

            // speed
			if ((int)d.request.requestStatus >= (int) HttpRequest.RequestStatus.downloadingContent && d.request.requestStatus != HttpRequest.RequestStatus.completed)
			{
				// Speed and remaining time are shown only from downloadingContent up to, but not
				// including, completed. This relies on the order of the RequestStatus values.
				item.SubItems[2].Text = string.Format("{0}/s", FormatSize(d.speed));
				item.SubItems[3].Text = string.Format("{0} m {1} s", (int)d.remainingTime.TotalMinutes, d.remainingTime.Seconds);
			}
			else
			{
				item.SubItems[2].Text = null;
				item.SubItems[3].Text = null;
			}

			// The total size is known from the content phase on and stays visible after
			// completion.
			if ((int)d.request.requestStatus >= (int) HttpRequest.RequestStatus.downloadingContent)
			{
				item.SubItems[4].Text = FormatSize(req.bytesTotal);
			}
			else
				item.SubItems[4].Text = null;

		}

		/// <summary>
		/// Binary prefixes, each step dividing by 1024. Sizes past the last prefix keep "Ti".
		/// </summary>
		static readonly string[] PREFIXES = new string[] { "", "Ki", "Mi", "Gi", "Ti" };

		/// <summary>
		/// Example: 102400 becomes 100 with "Ki", giving "100 KiB". Exactly 1024 stays "1024 B"
		/// because the loop needs a value above 1024. An infinite value, as a zero duration
		/// produces, formats as an empty string.
		/// </summary>
		string FormatSize(double speed)
		{
			int pos = 0;
			while (speed > 1024 && pos < PREFIXES.Length - 1)
			{
				speed /= 1024;
				pos++;
			}
			if (speed == double.PositiveInfinity)
				return "";
			return string.Format("{0:0.#} {1}B", speed, PREFIXES[pos]);
        }

		/// <summary>
		/// Skips everything when no new bytes arrived since the last tick, so speed, progress and
		/// remaining time keep their previous values. Speed is the bytes since the last calculation
		/// divided by the time since then: 51200 bytes in 0.5 s gives 102400 B/s.
		/// </summary>
		private void CalculateDownloadStats(FileDownload dl)
		{
			var req = dl.request;
			var nBytes = (int)(req.bytesReceived - dl.lastByteSize);
			if (nBytes == 0)return;

			var duration = DateTime.Now - dl.lastSpeedCalculation;
			dl.speed = nBytes / duration.TotalSeconds;
			dl.lastSpeedCalculation = DateTime.Now;
			dl.lastByteSize = req.bytesReceived;

			long numBytes = req.bytesTotal;
			// With no known total, progress shows halfway: 3000 bytes received count against 6000.
			// The next check keeps progress at most 1 when more bytes arrive than announced.
			if (numBytes == 0)
				numBytes = 2 * req.bytesReceived;

			if (numBytes < req.bytesReceived)
				numBytes = req.bytesReceived;

			dl.progress = numBytes == 0 ? 0 : (float)req.bytesReceived / (float)numBytes;

			duration = DateTime.Now - dl.dowloadStart;
			
			// remaining time
			var totalSpeed = dl.lastByteSize / duration.TotalSeconds;
			// Remaining time uses the average speed since the start. For example, 250000 of
			// 1000000 bytes after 5 s gives 50000 B/s, a 20 s total and 15 s left.
			var totalTime = new TimeSpan(0, 0, (int)(dl.request.bytesTotal / totalSpeed));
			dl.remainingTime = dl.dowloadStart + totalTime - DateTime.Now;
		}

		private void addressEdit_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Return)
			{
				e.Handled = true;
				Download();
			}
		}

		private void downloadView_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (downloadView.SelectedItems.Count > 0)
			{
				ShowDownload((FileDownload)downloadView.SelectedItems[0].Tag);
			}
		}

		/// <summary>
		/// Header rows come from the request's own response. The body text comes from the response
		/// stored by DownloadCompleted and is read only after the request has completed.
		/// </summary>
		private void ShowDownload(FileDownload fileDownload)
		{
			headerView.Items.Clear();
			if (fileDownload.request.response != null)
			{
				var resp = fileDownload.request.response;
				foreach (string key in resp.Headers.Keys)
				{
					ListViewItem item = new ListViewItem(new string[] {key, resp.Headers[key]});
					headerView.Items.Add(item);
				}

				if (fileDownload.asyncRequest.IsCompleted && fileDownload.response != null)
				{
					Stream strm = fileDownload.response.GetResponseStream();
					// Rewinds so that the whole body is read from its start each time the item is
					// selected.
					strm.Position = 0;
					var reader = new StreamReader(strm);
					richTextBox1.Text = reader.ReadToEnd();
				}
				else
					richTextBox1.Text = null;
			}
		}


		UI.ProgressBarLite m_progressBar;

		/// <summary>
		/// Only the Progress column is custom drawn, and only once content is downloading without
		/// an error. Every other cell, and the status text before that point, use default drawing.
		/// </summary>
		private void downloadView_DrawSubItem(object sender, DrawListViewSubItemEventArgs e)
		{
			e.DrawDefault = true;
			if (e.SubItem != null && e.ColumnIndex == 1)
			{
				var fd = (FileDownload)e.Item.Tag;

				if ((int) fd.request.requestStatus < (int) HttpRequest.RequestStatus.downloadingContent || fd.exception != null)
					return;

				Rectangle rcSub = e.SubItem.Bounds;

				if ((e.ItemState & ListViewItemStates.Selected) > 0)
				{
					e.Graphics.FillRectangle(SystemBrushes.Highlight, e.SubItem.Bounds);
				}


				// A one-pixel inset is filled with the window color, then a further inset holds
				// the bar. A 173x17 cell becomes a 172x16 area and a 169x13 bar.
				rcSub.X += 1;
				rcSub.Width -= 1;
				rcSub.Y += 1;
				rcSub.Height -= 1;
				e.Graphics.FillRectangle(SystemBrushes.Window, rcSub);

				rcSub.X += 1;
				rcSub.Width -= 2 + 1;
				rcSub.Y += 1;
				rcSub.Height -= 2 + 1;

				// Setting the rectangle reallocates the bar's text buffers only when the size
				// changes, so rows of equal size reuse them.
				m_progressBar.rectangle = rcSub;
				m_progressBar.value = fd.progress;
				if (fd.response != null)
				{
					m_progressBar.text = "Completed";
				}
				else
					m_progressBar.text = string.Format("{0:0}%", 100 * fd.progress);

				m_progressBar.Draw(e.Graphics);
				e.DrawDefault = false;
			}
		}

		/// <summary>
		/// OwnerDraw is on for downloadView, so headers must be handled here; this keeps their
		/// standard look.
		/// </summary>
		private void downloadView_DrawColumnHeader(object sender, DrawListViewColumnHeaderEventArgs e)
		{
			e.DrawDefault = true;
		}

	}

    /// <summary>
    /// Control.DoubleBuffered is protected, so a subclass is needed to turn it on. It reduces
    /// flicker from the timer's Refresh calls.
    /// </summary>
    class BufferedView : ListView
    {
        public BufferedView()
            : base()
        {
            DoubleBuffered = true;
        }
    }

}
