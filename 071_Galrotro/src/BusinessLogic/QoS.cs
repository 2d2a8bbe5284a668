/*
 * Measures link quality on one network interface, picked by its IPv4 index, by fetching a ping URL
 * and then a test file over HTTP with no cache and no proxy. Check4High and Check4Low both run
 * CheckBase. CheckBase pings the main server, falls back to the backup, downloads the chosen
 * server's test file, and turns the interface bytes received per elapsed second into a bandwidth.
 * That bandwidth is compared against the WWAN-to-WLAN or the WLAN-to-WWAN threshold. Request,
 * response, body text, timestamps and the selected QoSParam live in fields between calls, so
 * concurrent checks on one instance would overwrite each other's state.
 */
namespace Galrotro.BusinessLogic
{
	using System;
	using System.Diagnostics;
	using System.IO;
    using System.Net;
    using System.Net.Cache;
    using System.Net.NetworkInformation;
    using System.Security;
    using System.Text;

	using Galrotro.Common;
    using Galrotro.Data.OPCO;

    internal class QoS
	{
        /// <summary>
        /// Target address filled by LoadHost before each request is built; InitRequest reads it.
        /// </summary>
        private Uri m_uri;
        private IPHostEntry m_host;
        private HttpWebRequest m_httpRequest;
        private HttpWebResponse m_httpResponse;

        /// <summary>
        /// Body text of the last download; CheckPing compares it with the configured ping pattern.
        /// </summary>
        public string Data
        {
            get { return m_strData; }
            set { m_strData = value; }
        }

        private QosDef m_qosDef;

        /// <summary>
        /// Settings of whichever server last answered CheckPing, so CheckBase downloads that
        /// server's test file.
        /// </summary>
        private QoSParam m_qosParam;

        /// <summary>
        /// Set around the body read in LoadData and used as the divisor in CalcBandwidth.
        /// </summary>
        private DateTime m_dtStart = DateTime.Now;
        private DateTime m_dtEnd = DateTime.Now;

        private long m_nBWT_High;
        private long m_nBWT_Low;

        private string m_strData;

        /// <summary>
        /// Last bandwidth in bytes per second; failing checks return before overwriting it, so it
        /// keeps the last successful value.
        /// </summary>
        private long m_nBW;

        public long MeasuredBandWidth
        {
            get { return m_nBW; }
        }

        public HttpWebRequest Request
        {
            get { return m_httpRequest; }
        }

        public HttpWebResponse Response
        {
            get { return m_httpResponse; }
        }

        /// <summary>
        /// IPv4 interface index to measure; 0 makes LoadNetworkIF fail, and with it every check.
        /// </summary>
        private uint m_nNIIx;
        private NetworkInterface m_nif;
        /// <summary>
        /// Interface counters captured when the timed read starts; EndTimeStamp subtracts them from
        /// fresh counters.
        /// </summary>
        private IPv4InterfaceStatistics m_ifsTmp;
        private long m_nByteReceived;

        /// <summary>
        /// Shared by every request so each download bypasses local caches and actually reaches the
        /// server.
        /// </summary>
        private HttpRequestCachePolicy noCachePolicy = new HttpRequestCachePolicy(HttpRequestCacheLevel.NoCacheNoStore);

		/// <summary>
		/// A null qosDef leaves the fields unset: CheckPing then returns false, so Check4High
		/// reports false and Check4Low reports true.
		/// </summary>
		public QoS(QosDef qosDef, uint niIx)
		{
			if (null == qosDef)
			{
				return;
			}

            m_qosDef = qosDef;
            // Starts on the main server; CheckPing may replace it with the backup.
            m_qosParam = new QoSParam(QoSParam.Type.MainSrv, m_qosDef);

            m_nBWT_High = qosDef.Wwan2WlanBandwidth; // High threshold (switch from WWAN to WLAN)
            m_nBWT_Low = qosDef.Wlan2WwanBandwidth; // Low threshold (switch from WLAN to WWAN)

            m_nNIIx = niIx;
		}

        /// <summary>
        /// True only when the whole check succeeds and bandwidth reaches the high threshold; any
        /// failure counts as not high.
        /// </summary>
        public bool Check4High()
        {
            if (!CheckBase())
            {
                return false;
            }

            return (m_nBW >= m_nBWT_High);
        }

        /// <summary>
        /// A failed check counts as low quality, so an unreachable server or failed download yields
        /// true. Otherwise the result is true only below the low threshold. With thresholds 1000
        /// and 500, a measured 700 is neither high nor low.
        /// </summary>
        public bool Check4Low()
        {
            if (!CheckBase())
            {
                return true;
            }

            return (m_nBW < m_nBWT_Low);
        }

        /// <summary>
        /// CheckPing must run first because it picks the server and sets m_nif, which the
        /// timestamps in LoadData read.
        /// </summary>
        private bool CheckBase()
        {
            // Just check the server availability
            if (!CheckPing())
            {
                return false;
            }

            // Try downloading the file from the main server
            if (!Init(m_qosParam.URL_Test))
            {
                return false;
            }

            // Calc the bandwidth
            if (!CalcBandwidth())
            {
                return false;
            }

            return true;
        }

		/// <summary>
        /// Calculates the bandwidth by deviding the number of bytes recieved by the <c>HttpWebRequest</c> through the period the download lasts
		/// </summary>
        private bool CalcBandwidth()
        {
            // Equal timestamps mean no measurable interval, so no bandwidth is computed and zero
            // is never used as a divisor.
            if (m_dtEnd.Ticks == m_dtStart.Ticks)
            {
                return false;
            }

            // A tick is 100 ns, so 10.0e6 ticks make one second and the result is in bytes per
            // second. For example, 500,000 bytes over 5,000,000 ticks (0.5 s) gives 1,000,000.
            m_nBW = (long)((m_nByteReceived * 10.0e6) / (m_dtEnd.Ticks - m_dtStart.Ticks));

            BusinessLogicLogger.LogMessage(TraceLevel.Info, "QoS check: CalcBandwidth => " + m_nBW);

            return true;
        }

        private bool LoadHost(string strURL)
        {
            return HttpHandler.LoadUriHost(strURL, out m_uri, out m_host);
        }

        #region Ping

        public bool CheckPing()
        {
            if (null == m_qosDef)
            {
                return false;
            }

            // Each call restarts at the main server, so an earlier fallback to the backup does not
            // stick.
            m_qosParam = new QoSParam(QoSParam.Type.MainSrv, m_qosDef);

            // sets the destination address to the main server
            if (!CheckPing(m_qosParam.URL_Ping))
            {
                // try the backup server
                m_qosParam = new QoSParam(QoSParam.Type.BackUpSrv, m_qosDef);
                // sets the destination address to the backup server
                if (!CheckPing(m_qosParam.URL_Ping))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// A server passes when the interface is found and the download succeeds, and, if a pattern
        /// is configured, the whole body equals it exactly; an empty pattern accepts any body.
        /// </summary>
        public bool CheckPing(string strURL)
        {
            // Loaded here so m_nif is ready before Init times the download.
            if (!LoadNetworkIF())
            {
                return false;
            }

            if (!Init(strURL))
            {
                return false;
            }

            if (m_qosParam.PingPattern.Length == 0)
            {
                return true;
            }

            return (m_qosParam.PingPattern == m_strData);
        }

        #endregion // Ping

        /// <summary>
        /// Resolves the URL, builds a fresh request and downloads the body; the first failing step
        /// ends the chain with false.
        /// </summary>
        private bool Init(string strURL)
        {
            if (!LoadHost(strURL))
            {
                return false;
            }

            if (!InitRequest())
            {
                return false;
            }

            if (!LoadData())
            {
                return false;
            }

            return true;
        }

        private bool LoadData()
        {
            try
            {
                BusinessLogicLogger.LogMessage(TraceLevel.Info, "QoS check: LoadData => enter" );
                // Cleared first so ErrLoadData does not close a response left over from an earlier
                // call.
                m_httpResponse = null;
                m_httpResponse = (HttpWebResponse)m_httpRequest.GetResponse();
                BusinessLogicLogger.LogMessage(TraceLevel.Info, "QoS check: LoadData => after GetResponse()");
                if (m_httpResponse == null)
                {
                    return false;
                }

                Stream stream = m_httpResponse.GetResponseStream();
                // Latency is multiplied by 1000 because ReadTimeout takes milliseconds; a latency
                // of 2 allows 2000 ms per read.
                stream.ReadTimeout = m_qosParam.Latency * 1000;

                // read stream
                Encoding enc = Encoding.GetEncoding("utf-8");
                StreamReader sr = new StreamReader(stream, enc, false, 4096);
                // Only the body read is timed; connecting and receiving headers in GetResponse
                // fall outside the measured interval.
                this.StartTimeStamp();
                m_strData = sr.ReadToEnd();
                this.EndTimeStamp();

                m_httpResponse.Close();
                BusinessLogicLogger.LogMessage(TraceLevel.Info, "QoS check: LoadData => return true");
                return true;
            }
            catch (ProtocolViolationException ex0)
            {
                return ErrLoadData(ex0);
            }
            catch (WebException ex1)
            {
                // An error response is closed here before the shared error path runs.
                if (ex1.Response != null)
                {
                    ex1.Response.Close();
                }
                return ErrLoadData(ex1);
            }
            catch (ObjectDisposedException ex2)
            {
                return ErrLoadData(ex2);
            }
            catch (InvalidOperationException ex3)
            {
                return ErrLoadData(ex3);
            }
            catch (NotSupportedException ex4)
            {
                return ErrLoadData(ex4);
            }
            catch (Exception ex5)
            {
                return ErrLoadData(ex5);
            }
        }

        /// <summary>
        /// Closes any response obtained before the failure, then yields false through LogException.
        /// </summary>
        private bool ErrLoadData(Exception e)
        {
            if (m_httpResponse != null)
            { m_httpResponse.Close();
            }
            BusinessLogicLogger.LogMessage(TraceLevel.Info, "QoS check: LoadData => return false");
            return LogException(e);
        }

        private void StartTimeStamp()
        {
            // Counters are read before the clock starts and again after it stops, so the byte
            // count covers the whole timed read.
            m_ifsTmp = m_nif.GetIPv4Statistics();
            m_dtStart = DateTime.Now;
        }

        private void EndTimeStamp()
        {
            m_dtEnd = DateTime.Now;
            IPv4InterfaceStatistics m_ifsTmp2 = m_nif.GetIPv4Statistics();

            // Counts every byte the interface received in that window, including traffic other
            // than this download.
            m_nByteReceived = m_ifsTmp2.BytesReceived - m_ifsTmp.BytesReceived;
        }

        private bool LoadNetworkIF()
		{
            // 0 is also what GetInterfaceIx returns when properties are missing, so it never
            // identifies an interface.
            if (m_nNIIx == 0)
            {
                return false;
            }

            try
            {
                NetworkInterface[] allInterfaces = NetworkInterface.GetAllNetworkInterfaces();
                foreach (NetworkInterface nif in allInterfaces)
                {
                    bool isUp = (nif.OperationalStatus == OperationalStatus.Up);
                    bool isLoopBack = (nif.NetworkInterfaceType == NetworkInterfaceType.Loopback);
                    // The first interface that is up, is not loopback, supports IPv4 and has the
                    // requested index wins.
                    bool isSearched = nif.Supports(NetworkInterfaceComponent.IPv4) && (GetInterfaceIx(nif) == m_nNIIx);

                    if (!isUp || isLoopBack || !isSearched)
                    {
                        continue;
                    }

                    m_nif = nif;
                    return true;
                }

                return false;
            }
            catch (NetworkInformationException e)
            {
                return LogException(e);
            }
            catch (Exception e)
            {
                return LogException(e);
            }
		}

		private uint GetInterfaceIx(NetworkInterface nif)
		{
			IPInterfaceProperties properties = nif.GetIPProperties();
			if (null == properties)
			{
				return 0;
			}

			IPv4InterfaceProperties properties4 = properties.GetIPv4Properties();
			if (null == properties4)
			{
				return 0;
			}

			return (uint)properties4.Index;
		}

        private bool InitRequest()
        {
            try
            {
                // A new request is built for each URL from the m_uri set by LoadHost.
                m_httpRequest = (HttpWebRequest)WebRequest.Create(m_uri);

                m_httpRequest.CachePolicy = noCachePolicy;
                m_httpRequest.Timeout = 180000; //3 Minuten (vorher: 10000 == 10 Sekunden)
                // A null proxy sends the request directly instead of through any configured proxy.
                m_httpRequest.Proxy = null;

                return true;
            }
            catch (SecurityException e)
            {
                return LogException(e);
            }
            catch (ArgumentNullException e)
            {
                return LogException(e);
            }
            catch (NotSupportedException e)
            {
                return LogException(e);
            }
            catch (Exception e)
            {
                return LogException(e);
            }
        }

        /// <summary>
        /// Timeouts are logged as warnings and other exceptions in full; the result is always
        /// false, so callers can return it directly.
        /// </summary>
        private static bool LogException(Exception ex)
        {
            WebException webEx = ex as WebException;
            if (webEx != null && webEx.Status == WebExceptionStatus.Timeout)
            {
                BusinessLogicLogger.LogMessage(TraceLevel.Warning, "QoS check: Timeout!");
            }
            else
            {
                BusinessLogicLogger.LogException(ex, "QoS check");
            }

            return false;
        }
    }
}
