/*
 * Tracks one asynchronous download: the pending request, its response or exception, and speed and
 * progress figures; request reads the HttpRequest back from the async result's AsyncState.
 */
namespace GALRALIX.X3E.Tests {
    using System;
    using GALRALIX.Net;
    using GALRALIX.X2Core;
    using System.Net;

    internal class FileDownload {
        public IAsyncResult asyncRequest;
        public WebResponse response;
        public Exception exception;

        public DateTime dowloadStart, lastSpeedCalculation;
        public long lastByteSize;
        public double speed;
        public TimeSpan remainingTime;
        public float progress;

        public HttpRequest request {
            get { return (HttpRequest)asyncRequest.AsyncState; }
        }
    }
}
