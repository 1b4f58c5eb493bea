/*
 * Implements a minimal HTTP/1.x client over raw TCP sockets as a WebRequest. GetResponse sends the
 * request line and headers through SendRequest, hands the connected socket to HttpResponse to read
 * the reply, and repeats for 3xx replies by following Location headers up to a redirect limit. A
 * nested SyncObject is shared with each HttpResponse: it carries the abort flag checked between
 * steps and the progress callback that updates the public counters and raises Progress.
 * BeginGetResponse runs GetResponse on a worker thread, and the object itself is the IAsyncResult
 * that EndGetResponse waits on.
 */
namespace GALRALIX.Net
{
    using System;
    using System.Net;
    using System.Net.Sockets;
    using System.Collections.Generic;
    using System.Text;
    using System.Threading;

    internal class HttpRequest : WebRequest, IAsyncResult, IDisposable
    {
        public delegate void ProgressHandler(RequestStatus status, long downloaded, long total);
        private ProgressHandler cv;

        /// <summary>
        /// Add and remove are synchronized on this instance, so handlers can be attached from other
        /// threads while a request runs.
        /// </summary>
        public event ProgressHandler Progress
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                cv += value;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                cv -= value;
            }
        }

        public bool Disposed { get; private set; }

        public enum RequestStatus
        {
            none,
            resolvingDNS,
            connecting,
            downloadingHeader,
            downloadingMessage,
            completed
        }

        private Uri m_uri;
        private string m_method;
        private WebHeaderCollection m_headers = new WebHeaderCollection();
        /// <summary>
        /// Shared with every HttpResponse created for this request; holds the abort flag and the
        /// progress callback.
        /// </summary>
        private SyncObject m_syncObject;
        private long m_bytesReceived;
        private long m_bytesTotal;
        private RequestStatus m_requestStatus;
        /// <summary>
        /// Copied to the socket send and receive timeouts for each connection; it is zero unless
        /// set, which the socket treats as no timeout.
        /// </summary>
        private int m_timeout;

        // Async stuff
        private object m_asyncState;
        private AsyncCallback m_asyncCallback;
        private bool m_completed;
        private ManualResetEvent m_asyncFinishedEvent;
        private HttpResponse m_asyncResponse;
        private Exception m_asyncException;
        private bool m_asyncInProgress;

        public long bytesReceived
        {
            get { return m_bytesReceived; }
        }

        public long bytesTotal
        {
            get { return m_bytesTotal; }
        }

        public RequestStatus requestStatus
        {
            get { return m_requestStatus; }
        }

        public HttpResponse response
        {
            get { return m_asyncResponse; }
        }

        public override long ContentLength
        {
            get;
            set;
        }

        public override string ContentType
        {
            get;
            set;
        }

        public override int Timeout
        {
            get
            {
                return m_timeout;
            }
            set
            {
                m_timeout = value;
            }
        }

        public override WebHeaderCollection Headers
        {
            get { return m_headers; }
        }

        public override string Method
        {
            get { return m_method; }
            // Only the exact upper-case strings GET, POST and HEAD are accepted; any other value,
            // such as "get", throws ArgumentException.
            set
            {
                List<string> validMethods = new List<string>() {
                    "GET",
                    "POST",
                    "HEAD"
                };

                if (validMethods.IndexOf(value) == -1)
                {
                    throw new ArgumentException("Invalid http method type.");
                }
                m_method = value;
            }
        }

        public override Uri RequestUri
        {
            get { return m_uri; }
        }

        public int MaximumAutomaticRedirections
        {
            get;
            set;
        }

        /// <summary>
        /// Hides WebRequest.Create so the instance is built directly, without WebRequest's
        /// registered prefix lookup.
        /// </summary>
        public static new HttpRequest Create(string uri)
        {
            return new HttpRequest(new Uri(uri));
        }

        public static new HttpRequest Create(Uri uri)
        {
            return new HttpRequest(uri);
        }

        public Version ProtocolVersion
        {
            get;
            set;
        }

        /// <summary>
        /// Sets the defaults (GET, at most five redirects, HTTP 1.1) and routes progress from the
        /// SyncObject into OnProgress, so the counters update before Progress fires.
        /// </summary>
        private HttpRequest(Uri uri)
        {
            this.m_uri = uri;
            Method = "GET";
            MaximumAutomaticRedirections = 5;
            ProtocolVersion = new Version(1, 1);
            m_syncObject = new SyncObject();
            m_syncObject.progressHandler = OnProgress;
            m_asyncFinishedEvent = new ManualResetEvent(false);
        }

        private void OnProgress(RequestStatus status, long bytes, long totalBytes)
        {
            m_bytesReceived = bytes;
            m_bytesTotal = totalBytes;
            m_requestStatus = status;
            if (cv != null)
            {
                cv(status, bytes, totalBytes);
            }
        }

        /// <summary>
        /// Only sets the shared flag; the request stops at the next TestAbort check, which throws a
        /// WebException with status RequestCanceled.
        /// </summary>
        public override void Abort()
        {
            m_syncObject.abort = true;
        }

        public override WebResponse GetResponse()
        {
            Uri url = this.RequestUri;
            HttpResponse response = null;
            this.m_asyncResponse = null;
            // One more than the redirect limit because the first request also counts: with the
            // default of 5, at most six requests are sent, and after the sixth the loop stops even
            // on a 3xx reply, which is then returned.
            int redirectionsLeft = MaximumAutomaticRedirections + 1;

            do
            {
                m_syncObject.TestAbort();

                // A previous 3xx reply exists, so its Location is resolved against the current
                // URL; a relative location such as "/next" becomes absolute.
                if (response != null)
                {
                    string location = m_asyncResponse.Headers["Location"];
                    if (string.IsNullOrEmpty(location))
                    {
                        throw new WebException(
                            string.Format(
                                "The server returned HTTP {0}: {1}, but no Location was specified.",
                                    m_asyncResponse.StatusCode,
                                    m_asyncResponse.StatusDescription
                                ),
                                null,
                                WebExceptionStatus.ServerProtocolViolation,
                                m_asyncResponse
                            );
                    }
                    Uri newUri = new Uri(url, location);
                    // A redirect to the same URL ends the loop, and the current 3xx response is
                    // returned instead of being requested again.
                    if (newUri == url)
                    {
                        break;
                    }
                    url = newUri;
                }

                Socket socket = null;
                try
                {
                    socket = SendRequest(url);
                    response = HttpResponse.Create(url, socket, m_syncObject);
                    this.m_asyncResponse = response;
                    // ReceiveMessage must finish reading before the finally block closes the
                    // socket.
                    response.ReceiveMessage(socket);
                }
                finally
                {
                    if (socket != null)
                    {
                        socket.Close();
                    }
                }
                redirectionsLeft--;
            }
            while (((int) response.StatusCode) >= 300 && (((int) response.StatusCode) < 400 && redirectionsLeft > 0));

            // Statuses of 400 and above are thrown as a ProtocolError WebException carrying the
            // response; anything else, including a last unfollowed 3xx, is returned.
            if ((int)response.StatusCode >= 400)
            {
                throw new WebException(
                    string.Format("HTTP {0}: {1}.", 
                        (int)response.StatusCode,
                        response.StatusDescription),
                    null,
                    WebExceptionStatus.ProtocolError,
                    response
                );
            }
            return response;
        }

        /// <summary>
        /// Resolves the host, connects over IPv4, fills in the Host and body headers, and sends the
        /// request line plus headers as ASCII; the caller must close the returned socket.
        /// </summary>
        private Socket SendRequest(Uri uri)
        {
            m_syncObject.progressHandler(RequestStatus.resolvingDNS, 0, 0);

            Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            socket.SendTimeout = Timeout;
            socket.ReceiveTimeout = Timeout;

            IAsyncResult asyncResult = Dns.BeginGetHostAddresses(uri.Host, null, null);
            // DNS runs asynchronously and is polled every 200 ms so an Abort can interrupt the
            // wait.
            while (!asyncResult.IsCompleted)
            {
                m_syncObject.TestAbort();
                Thread.Sleep(200);
            }
            // Uses the first IPv4 address; if none is returned, address is null and the IPEndPoint
            // constructor throws.
            IPAddress address = Array.Find(Dns.EndGetHostAddresses(asyncResult), a => a.AddressFamily == AddressFamily.InterNetwork);
            IPEndPoint endPoint = new IPEndPoint(address, uri.Port);
            m_syncObject.progressHandler(RequestStatus.connecting, 0, 0);
            socket.Connect(endPoint);

            string host = uri.Host;
            // The port is left out of Host only for plain http on port 80; for example, https on
            // 443 gives "host:443".
            if (uri.Scheme != "http" || uri.Port != 80)
            {
                host += ":" + uri.Port;
            }
            // Headers is the instance's own collection, so values set here persist and are
            // overwritten on each redirect.
            Headers["Host"] = host;

            if (Method == "POST")
            {
                Headers["Content-Length"] = ContentLength.ToString();
                Headers["Content-Type"] = ContentType;
            }

            if (string.IsNullOrEmpty(Headers["Accept-Encoding"]))
            {
                Headers["Accept-Encoding"] = "gzip";
            }

            // Request line such as "GET /path?q=1 HTTP/1.1", followed by the header block from
            // Headers.ToString().
            string req = string.Format("{0} {1} HTTP/{2}.{3}\r\n{4}",
                Method,
                uri.PathAndQuery,
                ProtocolVersion.Major,
                ProtocolVersion.Minor,
                Headers.ToString());

            socket.Send(Encoding.ASCII.GetBytes(req));
            return socket;
        }

        public override IAsyncResult BeginGetResponse(AsyncCallback callback, object state)
        {
            if (m_asyncInProgress)
            {
                throw new InvalidOperationException("Asynchronous operation already in progress.");
            }

            this.m_asyncCallback = callback;
            this.m_asyncState = state;
            this.m_asyncResponse = null;
            this.m_completed = false;
            this.m_asyncFinishedEvent.Reset();

            this.m_asyncInProgress = true;

            int workerThreads, completionPortThreads;
            ThreadPool.GetAvailableThreads(out workerThreads, out completionPortThreads);

            // The thread pool is used only when at least ten worker threads are free; otherwise a
            // dedicated background thread avoids waiting on a busy pool.
            if (workerThreads >= 10)
            {
                ThreadPool.QueueUserWorkItem(new WaitCallback(ThreadProc), this);
            }
            else
            {
                new Thread(new ParameterizedThreadStart(ThreadProc))
                {
                    IsBackground = true,
                    Name = "AsyncHttpRequest"
                }.Start(this);
            }
            
            return this;
        }

        public override WebResponse EndGetResponse(IAsyncResult result)
        {
            if (!object.ReferenceEquals(result, this))
            {
                throw new ArgumentException("Result is not from this instance.");
            }
            if (!m_completed)
                m_asyncFinishedEvent.WaitOne();
            if (m_asyncException != null)
                throw m_asyncException;

            m_syncObject.TestAbort();
            return m_asyncResponse;
        }

        object IAsyncResult.AsyncState
        {
            get { return m_asyncState; }
        }

        WaitHandle IAsyncResult.AsyncWaitHandle
        {
            get { return m_asyncFinishedEvent; }
        }

        bool IAsyncResult.CompletedSynchronously
        {
            get { return false; }
        }

        bool IAsyncResult.IsCompleted
        {
            get { return m_completed; }
        }

        /// <summary>
        /// Runs on the worker thread. m_completed is set before the callback, so a callback that
        /// calls EndGetResponse returns without waiting; the event is signaled last and skipped
        /// after Dispose, because the handle is closed by then.
        /// </summary>
        private void ThreadProc(object param)
        {
            HttpRequest request = (HttpRequest)param;
            try
            {
                m_asyncResponse = (HttpResponse)request.GetResponse();
            }
            catch (Exception ex)
            {
                m_asyncException = ex;
            }
            m_completed = true;
            m_asyncInProgress = false;
            if (m_asyncCallback != null)
                m_asyncCallback(this);
            
            if (!this.Disposed)
            {
                m_asyncFinishedEvent.Set();
            }
        }

        /// <summary>
        /// Closes the wait handle; after this, AsyncWaitHandle can no longer be waited on and
        /// ThreadProc will not signal it.
        /// </summary>
        public void Dispose()
        {
            if (m_asyncFinishedEvent != null)
            {
                m_asyncFinishedEvent.Close();
            }
            this.Disposed = true;
        }

        /// <summary>
        /// Passed to HttpResponse so the reading side reports progress and honors Abort through the
        /// same flag.
        /// </summary>
        internal class SyncObject
        {
            public bool abort;
            public ProgressHandler progressHandler;

            public void TestAbort()
            {
                if (abort)
                {
                    throw new WebException("The request was cancelled.", WebExceptionStatus.RequestCanceled);
                }
            }
        }
    }
}
