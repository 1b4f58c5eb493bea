/*
 * Reads an HTTP response from a socket in two stages. Create sets the socket to non-blocking mode
 * and reads until the blank line that ends the header. It then parses the status line and header
 * fields, and keeps any body bytes that arrived with the header in a MemoryStream. A later
 * ReceiveMessage call reads the rest of the body, strips chunked framing in place, unpacks gzip
 * content and rewinds the stream. Both stages poll the socket, sleep 200 ms when nothing is
 * available, run the shared sync object's abort test on each pass and report progress through its
 * handler.
 */
using System;
using System.Threading;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Compression = System.IO.Compression;

namespace GALRALIX.Net
{
	class HttpResponse : WebResponse
	{
		private WebHeaderCollection m_headers;
		private Stream m_message;
		private Uri m_responseUri;
		private HttpStatusCode m_statusCode;
		private string m_statusDescription;
		private Version m_protocolVersion;
		private HttpRequest.SyncObject m_syncObject;

		private HttpResponse() { }
		private HttpResponse(Uri responseUri) { m_responseUri = responseUri; }

		#region Properties
		public override WebHeaderCollection Headers { get { return m_headers; } }
		public override Stream GetResponseStream() { return m_message; }
		public override long ContentLength
		{
			get { return Conversion.atoi(m_headers["Content-Length"]); }
			set { throw new NotSupportedException(); }
		}
		public override string ContentType
		{
			get { return m_headers["Content-Type"]; }
			set { throw new NotSupportedException(); }
		}
		public override Uri ResponseUri { get { return m_responseUri; } }
		public string Server { get { return m_headers["Server"]; } }
		public HttpStatusCode StatusCode { get { return m_statusCode; } }
		public string StatusDescription { get { return m_statusDescription; } }
		public Version ProtocolVersion { get { return m_protocolVersion; } }
		#endregion

		/// <summary>
		/// The match is exact and case-sensitive, so a value such as "Chunked" or "gzip, chunked"
		/// counts as not chunked.
		/// </summary>
		private bool isChunked { get { return String.Compare(this.Headers["Transfer-Encoding"], "chunked") == 0; } }

		/// <summary>
		/// This is the size of each socket read, so a 1000-byte header takes at least five Receive
		/// calls.
		/// </summary>
		static int READ_BUFFER_SIZE = 200;

		public static HttpResponse Create(Uri responseUri, Socket socket, HttpRequest.SyncObject syncObject)
		{
			// With a non-blocking socket, the read loops can poll Available and sleep instead of
			// blocking, so the abort test keeps running.
			socket.Blocking = false;
			HttpResponse response = new HttpResponse(responseUri);
			response.m_syncObject = syncObject;
			response.ReceiveHeader(socket);
			return response;
		}

		private void ReceiveHeader(Socket socket) { RecieveHeader(socket, out m_headers, out m_message); }
		/// <summary>
		/// Call this after Create, because it appends to the stream that already holds the body
		/// bytes read with the header.
		/// </summary>
		public void ReceiveMessage(Socket socket) { RecieveMessage(socket, m_message); DecompressMessage(); m_message.Position = 0; }

		private void RecieveHeader(Socket socket, out WebHeaderCollection headers, out Stream data)
		{
			StringBuilder sb = new StringBuilder(1000);
			int bytesReceived = 0;
			int contentStart = -1;
			int carriageReturnPos = -1;
			long totalSize = 0;

			byte[] buffer = new byte[READ_BUFFER_SIZE];
			// The whole text is rescanned on each pass. carriageReturnPos keeps the index of the
			// last '\n' of a CRLF, so in "...\r\n\r\n" the second '\n' lies two past the first and
			// contentStart points just after it.
			while (socket.Connected && contentStart == -1)
			{
				m_syncObject.TestAbort();
				// A readable socket with no bytes available means the peer closed the connection
				// before the header was complete.
				if (socket.Poll(0, SelectMode.SelectRead) && socket.Available == 0)
					throw new WebException((string)null, WebExceptionStatus.ConnectionClosed);
				bytesReceived = (socket.Available > 0) ? socket.Receive(buffer) : 0;
				if (bytesReceived == 0) { Thread.Sleep(200); continue; }
				totalSize += bytesReceived;
				m_syncObject.progressHandler(HttpRequest.RequestStatus.downloadingHeader, totalSize, 0);
				sb.Append(Encoding.ASCII.GetString(buffer, 0, bytesReceived));
				for (int i = 1; i < sb.Length; i++)
				{
					if (sb[i - 1] == '\r' && sb[i] == '\n')
					{
						if (carriageReturnPos > -1 && (i - carriageReturnPos == 2)) { contentStart = i + 1; break; }
						else { carriageReturnPos = i; }
					}
				}
			}
			data = null;
			// Characters after the blank line are body bytes from the last read, and ASCII maps
			// one byte to one character. For example, 1030 characters with contentStart 1000 give
			// 30 body bytes, found at bytesReceived - 30 in buffer.
			int bytesInBuffer = sb.Length - contentStart;
			sb.Length = contentStart;
			headers = ParseHeader(sb.ToString());
			int expectedMessageSize = Conversion.atoi(headers["Content-Length"]);
			m_syncObject.progressHandler(HttpRequest.RequestStatus.downloadingMessage, bytesInBuffer, expectedMessageSize);
			data = new MemoryStream(expectedMessageSize);

			if (bytesInBuffer > 0) data.Write(buffer, bytesReceived - bytesInBuffer, bytesInBuffer);
		}

		private WebHeaderCollection ParseHeader(string header)
		{
			WebHeaderCollection headers = new WebHeaderCollection();
			StringReader sr = new StringReader(header);
			string[] firstLine;
			string str = sr.ReadLine();
			// The status line is split into at most three parts, so a reason phrase like "Not
			// Found" stays whole.
			firstLine = str.Split(new char[] { ' ' }, 3);
			string httpVersion = firstLine[0];
			int p = httpVersion.IndexOf('/');
			if (p == -1 || httpVersion.Substring(0, p) != "HTTP")
			{
				throw new WebException((string)null, WebExceptionStatus.ServerProtocolViolation);
			}
			httpVersion = httpVersion.Substring(p + 1);
			string[] v = httpVersion.Split(new char[] { '.' }, 2);
			// For example, "HTTP/1.1" gives version 1.1.
			m_protocolVersion = new Version(Conversion.atoi(v[0]), Conversion.atoi(v[1]));
			if (firstLine.Length > 1)
			{
				m_statusCode = (HttpStatusCode)Conversion.atoi(firstLine[1]);
			}
			// A status code of zero is rejected, and that includes a status line with no second
			// part.
			if (m_statusCode == (HttpStatusCode)0)
			{
				throw new WebException((string)null, WebExceptionStatus.ServerProtocolViolation);
			}
			if (firstLine.Length > 2)
			{
				m_statusDescription = firstLine[2];
			}
			while ((str = sr.ReadLine()) != null)
			{
				if (!string.IsNullOrEmpty(str))
				{
					// Only the first colon splits the line, so values that contain colons stay
					// intact. A repeated name overwrites the earlier value.
					firstLine = str.Split(new char[] { ':' }, 2);
					headers[firstLine[0]] = firstLine[1].Trim();
				}
			}
			return headers;
		}

		private class StreamCopy
		{
			public static void Copy(Stream src, Stream dest)
			{
				src.Position = 0;
				long length = src.Length;
				byte[] data = new byte[length];
				src.Read(data, 0, (int)length);
				dest.Position = 0;
				dest.Write(data, 0, (int)length);
			}
		}
		private void RecieveMessage(Socket socket, Stream stream)
		{
			long length = ContentLength;
			bool isChunked = this.isChunked;

			byte[] buffer = new byte[READ_BUFFER_SIZE];
			int bytesReceived;
			long chunkEnd = 0;
			long chunkLength = -1;
			bool firstTime = true;
			StreamLineReader slrdr = new StreamLineReader(stream);
			// Unchunked bodies are read until Content-Length bytes are stored. Chunked bodies are
			// read until a zero-length chunk has been parsed.
			while (stream.Length < length || (isChunked && chunkLength != 0))
			{
				m_syncObject.TestAbort();
				// The first chunked pass skips the socket, so chunk sizes in the bytes kept from
				// the header read are parsed first.
				if (!isChunked || !firstTime)
				{
					if (!socket.Connected) break;
					// A readable socket with nothing available means the peer closed, and the body
					// is left as received.
					if (socket.Poll(0, SelectMode.SelectRead) && socket.Available == 0) break;
					bytesReceived = (socket.Available > 0) ? socket.Receive(buffer) : 0;
					if (bytesReceived == 0) { Thread.Sleep(200); continue; }
					stream.Write(buffer, 0, bytesReceived);
				}
				m_syncObject.progressHandler(HttpRequest.RequestStatus.downloadingMessage, stream.Position, Math.Max(chunkEnd, length));

				// Handle chunked data.
				if (!isChunked) continue;
				// chunkEnd is both the end of the decoded data and the place where the next size
				// line starts.
				while (chunkEnd <= stream.Position)
				{
					stream.Position = chunkEnd;
					byte[] line;
					// Empty lines, such as the CRLF that ends the previous chunk's data, are
					// skipped.
					do { line = slrdr.ReadLine(); } while (line != null && line.Length == 0);
					if (line == null)
					{
						// Position goes back to the end so the next socket bytes are appended
						// after the stored data.
						stream.Seek(0, SeekOrigin.End);
						break; // We haven't received enough data to read the next chunk length.
					}
					string lineStr = Encoding.ASCII.GetString(line);
					// Parse the length of this chunk.
					if (!long.TryParse(lineStr, System.Globalization.NumberStyles.HexNumber, null, out chunkLength))
						throw new WebException("Invalid chunk length encountered.", null, WebExceptionStatus.ServerProtocolViolation, this);
					// Move this chunk back before the meta information.
					long dataPosition = stream.Position;
					// The whole rest of the stream is shifted back over the size line. For
					// "5\r\nhello\r\n0\r\n\r\n", "hello\r\n0\r\n\r\n" moves to offset 0 and
					// chunkEnd becomes 5. The next pass skips the CRLF at 5, reads "0" and
					// truncates the stream to "hello".
					long writePosition = chunkEnd;
					chunkEnd += chunkLength;
					while (chunkLength > 0)
					{
						stream.Position = dataPosition;
						int bytesToRead = Math.Min(buffer.Length, (int)(stream.Length - stream.Position));
						if (bytesToRead <= 0) break;
						stream.Read(buffer, 0, bytesToRead);
						stream.Position = writePosition;
						stream.Write(buffer, 0, bytesToRead);
						dataPosition += bytesToRead;
						writePosition += bytesToRead;
					}
					if (stream.Length < chunkEnd)
						stream.SetLength(chunkEnd);

					// This cuts off the bytes left over at the end after the shift, and leaves
					// Position where the next write belongs.
					stream.SetLength(writePosition);
					if (chunkLength == 0) break; // No more data will be comming after this chunk.
				}
				firstTime = false;
			}
			// The final report uses the decoded length as both current and total.
			m_syncObject.progressHandler(HttpRequest.RequestStatus.completed, stream.Position, stream.Position);
		}

		private class StreamLineReader
		{
			private Stream m_stream;
			public StreamLineReader(Stream stream)
			{
				m_stream = stream;
			}
			/// <summary>
			/// Returns the offset of the CR in the next CR LF pair, or -1. The position is restored
			/// either way, so ReadLine reads from the same place.
			/// </summary>
			private long FindCrLf()
			{
				bool foundCR = false;
				bool foundLF = false;
				long crlfPosition = -1;
				long startPos = m_stream.Position;
				while (crlfPosition == -1 && m_stream.Position < m_stream.Length)
				{
					int c = m_stream.ReadByte();
					if (!foundCR) foundCR = (c == 13);
					else if (foundCR) foundLF = (c == 10);
					if (foundCR && foundLF) crlfPosition = m_stream.Position - 2;
				}
				m_stream.Position = startPos;
				return crlfPosition;
			}
			/// <summary>
			/// Returns the bytes before the next CRLF and moves past the CRLF. It returns null and
			/// leaves the position unchanged while no full line is stored yet.
			/// </summary>
			public byte[] ReadLine()
			{
				long crlf = FindCrLf();
				if (crlf == -1) return null;
				long count = crlf - m_stream.Position;
				byte[] buffer = new byte[count];
				m_stream.Read(buffer, 0, (int)count);
				m_stream.Seek(2, SeekOrigin.Current);
				return buffer;
			}
		}

		/// <summary>
		/// This runs after the chunked framing is removed, because gzip applies to the decoded
		/// body. Only an exact "gzip" Content-Encoding is unpacked.
		/// </summary>
		private void DecompressMessage()
		{
			string contentEncoding = Headers["Content-Encoding"];
			Stream decompressorStream = null;
			if (string.Compare(contentEncoding, "gzip") == 0)
			{
				decompressorStream = new Compression.GZipStream(m_message, Compression.CompressionMode.Decompress);
			}
			if (decompressorStream != null)
			{
				byte[] buffer = new byte[1000];
				int bytesRead;
				MemoryStream output = new MemoryStream((int)m_message.Length);
				// The received stream is left at its end, so it is rewound before the GZipStream
				// reads from it.
				m_message.Position = 0;
				while ((bytesRead = decompressorStream.Read(buffer, 0, buffer.Length)) > 0)
				{
					output.Write(buffer, 0, bytesRead);
				}
				decompressorStream.Close();
				// The compressed stream is closed and replaced, so GetResponseStream returns the
				// unpacked data.
				m_message.Close();
				m_message = output;
			}
		}


		public override void Close()
		{
			m_message.Close();
		}
	}
}
