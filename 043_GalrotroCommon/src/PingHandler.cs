using System;
using System.Diagnostics;
using System.Net.NetworkInformation;

namespace Galrotro.Common
{
	/// <summary>
	/// Summary description for PingHandler. Pings on given IP
	/// </summary>
	public static class PingHandler
	{
		#region Membermethods
		/// <summary>
		/// send ping to given IP
		/// </summary>
		/// <param name="who">IP address</param>
        /// <param name="timeout">ping timeout</param>
		public static void Ping(string who, int timeout)
		{
			
			// With no network available, nothing is sent and nothing is logged.
			if (!NetworkInterface.GetIsNetworkAvailable())
			{ 
				return; //refuse to send ping
			}
			if (String.IsNullOrEmpty(who))
			{   
				// A null or empty target is ignored without any log entry.
				return; 
			}
			try
			{
				//initialize and register ping event
				Ping ping = new Ping(); 
				// The reply is only logged, never returned to the caller.
				ping.PingCompleted += new PingCompletedEventHandler(PingCompletedCallback);

				// A fixed payload of 32 ASCII bytes is sent; a successful reply logs a buffer size
				// of 32.
				string data = "aaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaa";
				byte[] buffer = System.Text.Encoding.ASCII.GetBytes(data);

				// Wait the given number of seconds for a reply.
                int to = timeout * 1000;

				// Set options for transmission:
				// The data can go through 64 gateways or routers
				// before it is destroyed(IP times to live.), 
				// and the data packet
				// cannot be fragmented.
				PingOptions options = new PingOptions(64, true);
				CommonLogger.CL.Log(TraceLevel.Verbose, "Ping " + who + " started");
				// Returns at once; the caller never learns the outcome. The timeout is in seconds,
				// so 5 becomes 5000 ms. A Ping that is still busy throws
				// InvalidOperationException, but each call creates a new one.
				ping.SendAsync(who, to, buffer, options, null);
			}
			catch (Exception e)	
			{
				// Only synchronous failures land here, such as a bad host string; network failures
				// arrive in the callback.
				CommonLogger.CL.Log(TraceLevel.Warning, "Ping: " + e.Message);
			} 
		}

		/// <summary>
		/// handle ping event
		/// only logs to file
		/// </summary>
		/// <param name="sender">sender object, NOT USED</param>
        /// <param name="e">event arguments</param>
		private static void PingCompletedCallback(object sender, PingCompletedEventArgs e)
		{
			//user cancel 
			//will never happen
			if (e.Cancelled)
			{
				CommonLogger.CL.Log(TraceLevel.Verbose, "Ping canceled.");
			} 
			//error happened on ping
			if (e.Error != null)
			{ 
				// No return after an error, so the code still checks Reply, which may be null
				// here.
				CommonLogger.CL.Log(TraceLevel.Warning, "Ping failed: " + e.Error.ToString());
			} 
			PingReply reply = e.Reply;
			if (reply == null)
			{ 
				return;
			}
			//log the result
			CommonLogger.CL.Log(TraceLevel.Info, "ping status: "+reply.Status);  
			// Options can be null on some replies; only successful replies are read for TTL and
			// fragment details.
			if (reply.Status == IPStatus.Success)
			{ 
                CommonLogger.CL.Log(TraceLevel.Verbose, "Address: " + reply.Address + ", " +
				  "RoundTrip time: " + reply.RoundtripTime.ToString() + ", " +
				  "Time to live: " + (reply.Options != null ? reply.Options.Ttl.ToString() : "n/a") + ", " +
				  "Don't fragment: " + (reply.Options != null ? reply.Options.DontFragment.ToString() : "n/a") + ", " +
				  "Buffer size: " + reply.Buffer.Length.ToString()); 
			}

		}
		#endregion
	}
}
