using System;
using System.Threading;
using Galrotro.LogEngine;

namespace Galrotro.Mondrian
{
	/// <summary>
	/// Client of the operator back-end for the SIM's own number (MSISDN): GetMsisdn asks for the
	/// number of an IMSI, and GetMsisdnNotification reports the answer.
	/// The back-end's address, the registry and configuration names it is read from and the names
	/// in its reply are held in the hidden string table (StringTable.bn), which is not in the
	/// build. Without them no request can be sent: every call reports an answer without a number.
	/// </summary>
	public static class Mondrian
	{
		/// <summary>
		/// Raised once per GetMsisdn call, on a worker thread, with the back-end's answer.
		/// </summary>
		public static event Action<MigResponseMsisdn> GetMsisdnNotification;

		/// <summary>
		/// Time in milliseconds to wait for the back-end's answer to a request.
		/// </summary>
		public static int Sleep { get; set; }

		/// <summary>
		/// Asks for the MSISDN of the SIM with the given IMSI and returns at once; the answer comes
		/// through GetMsisdnNotification.
		/// </summary>
		/// <param name="imsi">IMSI of the SIM whose number is wanted.</param>
		public static void GetMsisdn(string imsi)
		{
			ThreadPool.QueueUserWorkItem(delegate { RequestMsisdn(imsi); });
		}

		/// <summary>
		/// Reports an answer without a number, since the back-end's address is unknown (see the
		/// class remarks), so that the caller's handler can end its request.
		/// </summary>
		private static void RequestMsisdn(string imsi)
		{
			using (Tracer tracer = new Tracer())
			{
				try
				{
					tracer.WriteTraceLine("Mondrian: back-end address unknown, no MSISDN request sent");

					MigResponseMsisdn response = new MigResponseMsisdn();
					response.msisdn = string.Empty;

					Action<MigResponseMsisdn> handler = GetMsisdnNotification;
					if (handler != null)
					{
						handler(response);
					}
				}
				catch (Exception ex)
				{
					tracer.WriteErrorLine(ex);
				}
			}
		}
	}
}
