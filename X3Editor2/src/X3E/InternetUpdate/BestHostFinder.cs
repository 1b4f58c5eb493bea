/*
 * Orders URLs by the ping round-trip time of their hosts, fastest first. Results are cached per
 * host in m_hostMap, so a later call reuses a host's earlier time instead of pinging it again.
 * Uncached hosts are pinged asynchronously with a 5000 ms timeout while the caller blocks, polling
 * every 200 ms until each completion handler has set finished. A failed or errored ping counts as
 * Int32.MaxValue, so it sorts last.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using GALRALIX.X3E.Runtime;

namespace GALRALIX.X3E.InternetUpdate
{
	class BestHostFinder : IDisposable
	{
		class HostMap : List<Result>
		{
			public Result Find(string host)
			{
				return Find(r => r.uri.Host == host);
			}
		}

		class ResultBase
		{
			public Uri uri;
			public int roundTime;
			public bool finished;

			public ResultBase()
			{
			}

			/// <summary>
			/// Copies a cached host's timing onto a different URL, so every URL that shares the
			/// host still appears in the result.
			/// </summary>
			public ResultBase(ResultBase other, Uri uri)
			{
				this.uri = uri;
				roundTime = other.roundTime;
				finished = other.finished;
			}

		}

		class Result : ResultBase, IDisposable
		{
			public Ping ping;
			LogCategory log;

			public Result(Uri uri, LogCategory log)
			{
				this.uri = uri;
				this.log = log;
				ping = new Ping();
				ping.PingCompleted += new PingCompletedEventHandler(ping_PingCompleted);
			}

			/// <summary>
			/// Runs when the asynchronous ping completes; a non-success reply or an error sets the
			/// time to Int32.MaxValue before finished is raised.
			/// </summary>
			void ping_PingCompleted(object sender, PingCompletedEventArgs e)
			{
				if (e.Reply != null && e.Reply.Status == IPStatus.Success)
				{
					roundTime = (int)e.Reply.RoundtripTime;
				}
				else
				{
					roundTime = Int32.MaxValue;
				}
				string str;
				if (e.Error != null)
					str = e.Error.InnerException != null ? e.Error.InnerException.Message : e.Error.Message;
				else if (e.Reply.Status != IPStatus.Success)
					str = e.Reply.Status.ToString();
				else str = roundTime.ToString() + " ms";
				log.Write("Ping {0}: {1}", uri.Host, str);
				finished = true;
			}

			internal void PingAsync(int timeout)
			{
				log.Write("Pinging {0}...", uri.Host);
				try
				{
					ping.SendAsync(uri.Host, timeout);
				}
				catch (Exception e) //Mono resolves the host before sending and throws instead of completing with an error
				{
					roundTime = Int32.MaxValue;
					log.Write("Ping {0}: {1}", uri.Host, e.Message);
					finished = true;
				}
			}

			public void Dispose()
			{
				ping.Dispose();
			}
		}

		HostMap m_hostMap = new HostMap();

		public List<Uri> GetHostsByResponseTime(IEnumerable<Uri> urls, LogCategory log)
		{
			List<Result> fresh = new List<Result>();
			List<ResultBase> old = new List<ResultBase>();
			//make a ping request for every new host
			foreach(Uri u in urls)
			{
				Result r = m_hostMap.Find(u.Host);
				// A URL whose host is already in the map is queued as a copy of the cached result
				// instead of being pinged.
				if (r == null)
				{
					m_hostMap.Add(r = new Result(u, log));
					fresh.Add(r);
				}
				else old.Add(new ResultBase(r, u));
			}
			fresh.ForEach(i => i.PingAsync(5000));
			//wait up to 5 sec
			for (; ; )
			{
				bool done = true;
				// The loop exits only once every fresh result reports finished, so it depends on
				// each ping completing or failing.
				fresh.ForEach(i => done &= i.finished);
				if (done) break;
				System.Threading.Thread.Sleep(200);
			}

			old.AddRange(fresh.Cast<ResultBase>());

			// Sorts by roundTime while keeping the original order for equal times; for example,
			// times 40, MaxValue and 12 give the 12 ms URL, then 40, then the failed one.
			// Disposing the pings before ToList runs the query leaves the copied times intact.
			var q = from i in old orderby i.roundTime select i.uri;
			fresh.ForEach(i => i.Dispose());
			return q.ToList();
		}

		public void Dispose()
		{
			foreach (Result r in m_hostMap)
			{
				r.Dispose();
			}
			m_hostMap.Clear();
		}
	}
}
