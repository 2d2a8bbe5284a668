/*
 * Measures how fast one local network interface can download a test resource over HTTP, and
 * compares that rate with two thresholds from a QosDef. A check first "pings" the main server by
 * downloading its ping URL through the chosen interface, optionally matching the body against a
 * pattern. If the main server fails, it tries the backup server the same way. The QosParam of
 * whichever server answered is kept, and its test URL is downloaded and timed. Each download times
 * only the body read and takes its byte count from the interface's IPv4 statistics. Results live
 * in instance fields that every step overwrites in turn.
 */
using System;
using System.Net;
using System.Net.Cache;
using System.Net.NetworkInformation;
using System.Text;
using System.IO;
using System.Security;
using System.Diagnostics;
using Galrotro.Common;
using static Galrotro.Platform.OPCO;


namespace Galrotro.Core.Internals.ServiceManager
{

    // check the bandwidth of iGate transfers provided by given NetworkInterface by sending some predefined data and caolculation the bytes received/time of sending
    // historical note: orginal algorythm was only about downloading some web content and using it as an ptoteza to calcualte OVERALL available bandwidth; however,
    // this assumption was not correct. This function can be used to check quality of connections but NOT for predicting e.g. web browsing speed

    internal class QualityOfService
    {
        //--------------
        // Members
        //--------------
        private Uri m_uri;
        private IPHostEntry m_host;
        private HttpWebRequest m_httpRequest;
        private HttpWebResponse m_httpResponse;
        private string m_strData;
        private QosDef m_qosDef;
        /// <summary>
        /// Last computed rate in bytes per second, set only by CalcBandwidth; it stays 0 until a
        /// measurement succeeds.
        /// </summary>
        private long m_nBW;
        /// <summary>
        /// Start and end stay equal until a download has been timed, and CalcBandwidth treats that
        /// as "nothing measured".
        /// </summary>
        private DateTime m_dtStart = DateTime.Now;
        private DateTime m_dtEnd = DateTime.Now;
        /// <summary>
        /// Thresholds in the same bytes-per-second unit as m_nBW, copied from the QosDef in the
        /// constructor.
        /// </summary>
        private long m_nBWT_High;
        private long m_nBWT_Low;
        private uint m_nNIIx;
        private NetworkInterface m_nif;
        /// <summary>
        /// Statistics snapshot taken just before the body read; EndTimeStamp subtracts it from a
        /// second snapshot.
        /// </summary>
        private IPv4InterfaceStatistics m_ifsTmp;
        private long m_nByteReceived;
        /// <summary>
        /// NoCacheNoStore keeps each request from being answered out of a local cache, so the timed
        /// bytes actually cross the interface.
        /// </summary>
        private HttpRequestCachePolicy noCachePolicy = new HttpRequestCachePolicy(HttpRequestCacheLevel.NoCacheNoStore);
        private QosParam m_qosParam;
        //--------------
        // Properties
        //--------------
        public string Data
        {
            get { return m_strData; }
            set { m_strData = value; }
        }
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
        //--------------
        // Construction
        //--------------
        public QualityOfService(QosDef qosDef, uint niIx)
        {
            // With a null definition the fields keep their defaults, and CheckPing then returns
            // false, so Check4High yields false and Check4Low yields true.
            if (qosDef == null)
                return;

            m_qosDef = qosDef;
            // Starts with the main server; CheckPing replaces this with the backup server's
            // parameters when the main ping fails.
            m_qosParam = new QosParam(QosParamType.MainSrv, m_qosDef);

            m_nBWT_High = qosDef.Wwan2WlanBandwidth;
            m_nBWT_Low = qosDef.Wlan2WwanBandwidth;
            m_nNIIx = niIx; // NetworkInterface of the tested connection; can be 0 if just the QOS info should be extracted
        }
        //--------------
        // Methods
        //--------------
        public bool Check4High()
        {
            if (!CheckBase())
                return false;
            // True only for a complete measurement at or above the high threshold; any failure in
            // ping, download or timing counts as "not high".
            return m_nBW >= m_nBWT_High;
        }
        public bool Check4Low()
        {
            // A failed measurement counts as low, the opposite default to Check4High.
            if (!CheckBase())
                return true;          
            return m_nBW < m_nBWT_Low;

        }
        private bool CheckBase()
        {
            if (!CheckPing())
                return false;
            // Uses m_qosParam as CheckPing left it, so the test URL comes from the same server
            // whose ping succeeded; CheckPing must run first.
            if (!Init(m_qosParam.URL_Test))
                return false;
            if (!CalcBandwidth())
                return false;
            return true;
        }
        private bool CalcBandwidth()
        {
            // Equal timestamps would divide by zero, and they also mean no download was timed.
            if (m_dtEnd.Ticks == m_dtStart.Ticks)
                return false;
            // A tick is 100 ns, so 1e7 ticks make a second; for example, 500,000 bytes read in
            // 5,000,000 ticks (0.5 s) give 1,000,000 bytes per second.
            m_nBW = (long)((double)(m_nByteReceived * 1e7) / (m_dtEnd.Ticks - m_dtStart.Ticks));
            BusinessLogicLogger.LogMessage(TraceLevel.Info, "QoS check: CalcBandwidth => " + m_nBW);
            return true;

        }
        private bool LoadHost(string strURL)
        {
            return HttpHandler.LoadUriHost(strURL, out m_uri, out m_host);
        }
        public bool CheckPing()
        {
            try
            {
                if (m_qosDef == null)
                    return false;

                // Rebuilt on every call, so a backup server chosen by an earlier call does not
                // carry over.
                m_qosParam = new QosParam(QosParamType.MainSrv, m_qosDef);
                if (!CheckPing(m_qosParam.URL_Ping))
                {
                    m_qosParam = new QosParam(QosParamType.BackUpSrv, m_qosDef);
                    if (!CheckPing(m_qosParam.URL_Ping))
                        return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                BusinessLogicLogger.LogMessage(TraceLevel.Error, "CheckPing {0}", ex.ToString());
                return false;
            }
        }
        private bool CheckPing(string strURL)
        {
            // The interface is looked up again for every ping; a missing or down interface fails
            // the ping before any request is sent.
            if (!LoadNetworkIF())
                return false;

            if (!Init(strURL))
                return false;

            // An empty pattern means any completed download counts as a successful ping.
            if (m_qosParam.PingPattern.Length == 0)
                return true;

            // Exact ordinal comparison of the whole body, so any extra character, such as a
            // trailing newline, fails the ping.
            return (m_qosParam.PingPattern == m_strData);
        }
        //--------------
        // Implementation
        //--------------
        private bool Init(string strURL)
        {
            if (!LoadHost(strURL))
                return false;
            if (!InitRequest())
                return false;
            if (!LoadData())
                return false;

            return true;
        }
        private bool LoadData()
        {
            try
            {
                BusinessLogicLogger.LogMessage(TraceLevel.Info, "QoS check: LoadData => enter");
                m_httpResponse = null;
                // HttpWebRequest throws WebException for error status codes, so execution
                // continues past here only on a normal answer.
                m_httpResponse = (HttpWebResponse)m_httpRequest.GetResponse();
                BusinessLogicLogger.LogMessage(TraceLevel.Info, "QoS check: LoadData => after GetResponse()");
                if (m_httpResponse == null)
                    return false;
                Stream stm = m_httpResponse.GetResponseStream();
                // Latency is multiplied by 1000 because ReadTimeout is in milliseconds; it bounds
                // each read, not the whole download.
                stm.ReadTimeout = m_qosParam.Latency * 1000;
                Encoding enc = System.Text.Encoding.GetEncoding("utf-8");
                StreamReader sr = new StreamReader(stm, enc, false, 4096);
                // Timing starts after the response headers arrive, so connection setup and server
                // delay are left out of the rate.
                StartTimeStamp();
                m_strData = sr.ReadToEnd();
                sr.Dispose(); stm.Dispose();
                EndTimeStamp();
                m_httpResponse.Close();
                BusinessLogicLogger.LogMessage(TraceLevel.Info, "QoS check: LoadData => return true");
                return true;
            }
            catch (ProtocolViolationException ex) { return ErrLoadData(ex); }
            catch (WebException ex) { return ErrLoadData(ex); }
            catch (ObjectDisposedException ex) { return ErrLoadData(ex); }
            catch (InvalidOperationException ex) { return ErrLoadData(ex); }
            catch (NotSupportedException ex) { return ErrLoadData(ex); }
            catch (Exception ex) { return ErrLoadData(ex); }
        }
        private bool ErrLoadData(Exception e)
        {
            // Closes any response obtained before the failure, including the one carried by a
            // WebException, so its connection is released.
            if (m_httpResponse != null)
                m_httpResponse.Close();
            WebException wex = e as WebException;
            if ((wex != null) && (wex.Response != null))
                wex.Response.Close();
            BusinessLogicLogger.LogMessage(TraceLevel.Info, "QoS check: LoadData => return false");
            return LogException(e);
        }
        private void StartTimeStamp()
        {
            m_ifsTmp = m_nif.GetIPv4Statistics();
            m_dtStart = DateTime.Now;
        }
        private void EndTimeStamp()
        {
            m_dtEnd = DateTime.Now;
            IPv4InterfaceStatistics ifsTmp = m_nif.GetIPv4Statistics();
            // Difference of cumulative counters, so any other traffic received on the same
            // interface during the read is counted as well.
            m_nByteReceived = ifsTmp.BytesReceived - m_ifsTmp.BytesReceived;
        }
        private bool LoadNetworkIF()
        {
            // GetInterfaceIx also yields 0 for interfaces without IPv4 properties, so index 0
            // could never identify a real interface.
            if (m_nNIIx == 0)
                return false;

            NetworkInterface[] nifs;
            try
            {
                nifs = NetworkInterface.GetAllNetworkInterfaces();
                foreach (NetworkInterface nif in nifs)
                {
                    if (nif.OperationalStatus != OperationalStatus.Up)
                        continue;
                    if (nif.NetworkInterfaceType == NetworkInterfaceType.Loopback)
                        continue;
                    // Takes the first up, non-loopback, IPv4-capable interface whose IPv4 index
                    // equals the requested one.
                    if (nif.Supports(NetworkInterfaceComponent.IPv4) && GetInterfaceIx(nif) == m_nNIIx)
                    {
                        m_nif = nif;
                        return true;
                    }
                }
            }
            catch (NetworkInformationException ex) { return LogException(ex); }
            catch (Exception ex) { return LogException(ex); }
            return false;
        }
        private uint GetInterfaceIx(NetworkInterface nif)
        {
            IPInterfaceProperties ipp = nif.GetIPProperties();
            if (ipp == null)
                return 0;
            IPv4InterfaceProperties p4 = ipp.GetIPv4Properties();
            if (p4 == null)
                return 0;
            return (uint)p4.Index;
        }
        private bool InitRequest()
        {
            try
            {
                m_httpRequest = (HttpWebRequest)WebRequest.Create(m_uri);
                m_httpRequest.CachePolicy = this.noCachePolicy;
                // 180000 ms, that is three minutes, bounds getting the response; body reads are
                // bounded separately by ReadTimeout.
                m_httpRequest.Timeout = 180000;
                // A null proxy makes the request go directly to the host instead of through a
                // configured proxy.
                m_httpRequest.Proxy = null;
                return true;
            }
            catch (SecurityException ex) { return LogException(ex); }
            catch (ArgumentNullException ex) { return LogException(ex); }
            catch (NotSupportedException ex) { return LogException(ex); }
            catch (Exception ex) { return LogException(ex); }
        }
        /// <summary>
        /// returns false all the time. Bad syntax is intentionally for preventing to use without 'if' to get meanigful and readable code
        /// </summary>
        /// <param name="ex"></param>
        /// <returns></returns>
        private static bool LogException(Exception ex)
        {
            WebException wex = ex as WebException;
            // Timeouts are logged as a short warning; every other exception goes to the full
            // exception log.
            if ((wex != null) && (wex.Status == WebExceptionStatus.Timeout))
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
