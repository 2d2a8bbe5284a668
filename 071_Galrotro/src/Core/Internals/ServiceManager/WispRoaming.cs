/*
 * Logs a SIM into a WISPr captive portal over the WLAN and logs it off again. It checks the SIM,
 * builds a normalized MSISDN user name and a password from an operator-specific authentication
 * plug-in, then has the Wispr plug-in fetch the login URL, post the credentials, poll for the
 * result and log off. The four Http* wrappers pack an ActionType and its arguments into an object
 * array for LoadAndExecuteWisprPlugin and decode the returned array into WisprSuccess or
 * WisprFailure objects. All state sits in static fields, so IsSimValid must load sim before the
 * other entry points run, and callers read the outcome from LastResult. A small raw-socket HTTP
 * client bound to WlanIPv4Address checks whether a plain GET is answered without a Location
 * redirect before a login is tried.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Net.Configuration;
using System.Net.Security;
using System.Net.Cache;
using System.Text;
using System.Collections.Generic;
using System.Diagnostics;
using System.Security.Authentication;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Reflection;

using Galrotro.Base.Contracts;
using Galrotro.Base.Factory;
using Galrotro.Core.Interfaces;
using Galrotro.Data;
using Galrotro.DataAccessor;
using Galrotro.LogEngine;
using Galrotro.Platform;

namespace Galrotro.Core.Internals.ServiceManager
{
    /// <summary>
    /// Every member is static, so the state of one login flow is shared by the whole process; only
    /// IsSimValid takes objectLocker, while the login and logoff paths run unlocked against the
    /// same fields.
    /// </summary>
    internal static class WispRoaming
    {
        /// <summary>
        /// Signature of the per-operator password generators; WisprLogin picks GetPasswordUK or
        /// GetPasswordSFR by sim.HomeOpId, and GetPassword retries whichever it receives.
        /// </summary>
        private delegate string GetPasswordDelegate(string userName);

        /// <summary>
        /// Stage reported in element 0 of every Wispr plug-in result. It is unboxed straight from
        /// that element, so this numbering must match the values the plug-in returns. Success means
        /// element 1 holds a response code; any other stage means element 1 holds an exception or
        /// an error number.
        /// </summary>
        enum ActionPhase
        {
            Success = 0,
            ParsingParameters,
            AcquiringHttpResponse,
            ExtractingHttpResponseMessageBody,
            ExtractingWisprXmlElement,
            ParsingWisprXmlElement
        };

        /// <summary>
        /// Outcome of the login steps as WisprLogin sees it: LoadLoginURL yields
        /// AlreadyAuthenticated, GetLoginUrlSuccess or Error, and CheckWisprLoginResult yields
        /// LoginSucceeded, AuthenticationPending or Error.
        /// </summary>
        enum WisprReturnCode
        {
            None = 0,
            AlreadyAuthenticated,
            GetLoginUrlSuccess,
            LoginSucceeded,
            AuthenticationPending,
            MissingXml,
            Error
        };

        /// <summary>
        /// Request kind placed in element 0 of the argument array passed to the Wispr plug-in. Each
        /// Http* wrapper sends its own value, then its arguments, then allowAutoRedirect.
        /// </summary>
        enum ActionType
        {
            None = 0,
            HttpGetArbitrary,
            HttpPostCredentials,
            HttpGetPolling,
            HttpGetLogoff
        };

        // Missing XML element: Cannot be determined whether the issue is benign.
        private const int MISSING_WISPR_XML_ELEMENT = 1;


        // Success: Normal response. The user logs in successfully and be redirected to the Client Initiated On-Demand 
        // web page.
        private const int RESPONSE_CODE_NO_ERROR = 0;

        // Success: The login process is finished successfully (no WISPr XML).
        private const int RESPONSE_CODE_LOGIN_SUCCEEDED = 50;

        // Failed: The user fails to login to the network caused by wrong user name or password.
        private const int RESPONSE_CODE_LOGIN_FAILED = 100;

        // Failed: Access Gateway is not able to connect to Radius Server or Radius Server fails to respond back
        private const int RESPONSE_CODE_RADIUS_SERVER_ERROR_OR_TIMEOUT = 102;

        // Failed: Administrative (or Local) Proxy error. Login to the Access Gateway failed due to some unknown error.
        private const int RESPONSE_CODE_NETWORK_ADMINISTRATOR_ERROR = 105;

        // Success: The network redirects users successfully to logoff page after successful logoff.
        private const int RESPONSE_CODE_LOGOFF_SUCCEEDED = 150;

        // Pending: Authentication is pending.
        private const int RESPONSE_CODE_AUTHENTICATION_PENDING = 201;

        // Failed: Failed: Access Gateway internal error.
        private const int RESPONSE_CODE_ACCESS_GATEWAY_INTERNAL_ERROR = 255;


        /// <summary>
        /// Compared with sim.HomeOpId to choose the user-name normalization, the password plug-in
        /// and the redirect flag; for any other value WisprLogin and GetNormWISPrMSISDN give up.
        /// </summary>
        private const string HomeOpId_UK = "23415";
        /// <summary>
        /// Second supported home operator id; HomeOpId_UK describes where the choice is made.
        /// </summary>
        private const string HomeOpId_SFR = "20810";


        /// <summary>
        /// Serializes IsSimValid, so two threads cannot update the first-call flag and the sim
        /// field at the same time.
        /// </summary>
        private static readonly object objectLocker = new object();

        /// <summary>
        /// Detailed step logs go through this roaming logger; the short status lines go through
        /// LoggerProvider.LogStatus instead.
        /// </summary>
        private static readonly Logger logger = LoggerProvider.GetKnownLogger(KnownLoggerType.Roaming, "*WspRmg*");

        /// <summary>
        /// Current SIM, set by LoadCurrentSim inside IsSimValid. WisprLogin, LoadImsiAndNormMsisdn,
        /// GetNormWISPrMSISDN and IsWISPrAuthenticated all dereference it, so IsSimValid has to run
        /// before them.
        /// </summary>
        private static SimCard sim = null;
        /// <summary>
        /// Normalized MSISDN. It is stored only by LoadImsiAndNormMsisdn and is read by
        /// GetWisprPassword4SFR as the first plug-in input.
        /// </summary>
        private static string normMSISDN = null;
        /// <summary>
        /// IMSI copied from the SIM by LoadImsiAndNormMsisdn at the same time as normMSISDN.
        /// </summary>
        private static string normImsi = null;
        /// <summary>
        /// Reloaded from the operator settings by every IsWisprProfileValid call. It supplies the
        /// arbitrary server, the user agent, timeouts in seconds and the ordered logoff URL list.
        /// </summary>
        private static OPCO.WisprDef wisprProfile = null;
        /// <summary>
        /// Set by WisprLogin(WISPrData), and IsSecure reads its server certificate pins from it;
        /// WisprLogoff never reads it.
        /// </summary>
        private static WISPrData wisprData = null;
        /// <summary>
        /// Last element of every plug-in argument array. WisprLogin sets it to true for HomeOpId_UK
        /// and false for HomeOpId_SFR, and later WisprLogoff calls reuse that value.
        /// </summary>
        private static bool allowAutoRedirect = false;

        /// <summary>
        /// Both delegates are bound once when the type loads and are passed to WisprLogin(string,
        /// GetPasswordDelegate) as the password source.
        /// </summary>
        private static GetPasswordDelegate GetPasswordUK = new GetPasswordDelegate(GetWisprPassword4UK);
        private static GetPasswordDelegate GetPasswordSFR = new GetPasswordDelegate(GetWisprPassword4SFR);

        /// <summary>
        /// Logoff URL from the latest successful login or poll; it is reset to null whenever a
        /// login or poll result is a failure.
        /// </summary>
        private static string wisprLogoffUrl = null;
        /// <summary>
        /// Result-polling URL from a pending credentials post; DoLoginPolling polls it.
        /// </summary>
        private static string loginResultsUrl = null;

        /// <summary>
        /// Local address that SocHttpGet binds its socket to, so the probe leaves through that
        /// interface. The local endpoint is built from this value, so it has to be set before
        /// IsWISPrAuthenticated runs for HomeOpId_UK.
        /// </summary>
        private static IPAddress wlanIPv4Address = null;

        /// <summary>
        /// Stays true until the first public IsSimValid call, which uses it to allow a longer wait
        /// for the SIM and its number once.
        /// </summary>
        private static bool isFirstSimValidCall = true;

        /// <summary>
        /// Most steps overwrite this with their own outcome, so after a public call it holds
        /// whatever the last step that touched it wrote. Callers read it through LastResult.
        /// </summary>
        private static WlanSessionResult lastResult = WlanSessionResult.UnknownResponseCode;


        /// <summary>
        /// The setter lets code outside the class overwrite the stored outcome between calls.
        /// </summary>
        internal static WlanSessionResult LastResult
        {
            get { return WispRoaming.lastResult; }
            set { WispRoaming.lastResult = value; }
        }


        /// <summary>
        /// SocHttpGet reads this as the local bind address; see the field.
        /// </summary>
        internal static IPAddress WlanIPv4Address
        {
            get { return WispRoaming.wlanIPv4Address; }
            set { WispRoaming.wlanIPv4Address = value; }
        }


        // Results:	
        // [True]: if method succeeds.
        // [False]: if method fails.
        private static bool SocConnect(Socket soc, IPEndPoint hostEndPoint)
        {
            // A connect failure can show up as an exception; it is logged and reported as false so
            // that SocHttpGet stops before sending.
            try
            {
                soc.Connect(hostEndPoint);
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, "SocConnect(): return => " + ex.ToString());
                return false;
            }

            // A Connect call that returns without throwing is still checked through Connected, and
            // a false value is handled like an exception.
            if (soc.Connected == false)
            {
                logger.Log(TraceLevel.Error, "SocConnect(): return => error: connect faild!");
                return false;
            }

            logger.Log(TraceLevel.Info, "SocConnect(): return => success");
            return true;
        }

        // Results:	
        // [True]: if method succeeds.
        // [False]: if method fails.
        private static bool SocSend(Socket soc, string httpRequest)
        {
            try
            {
                // The request text is encoded as ASCII, so any non-ASCII character in it becomes
                // '?'.
                Byte[] buffer = ASCIIEncoding.ASCII.GetBytes(httpRequest);
                // DontRoute asks the stack to send on the directly attached network without using
                // routing tables. The whole request goes out in a single Send call.
                soc.Send(buffer, buffer.Length, SocketFlags.DontRoute);
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, "SocSend(): return => " + ex.ToString());
                return false;
            }

            logger.Log(TraceLevel.Info, "SocSend(): return => success: " + httpRequest);
            return true;
        }

        // Results:
        // [empty]: if method fails.
        private static string SocGetResponce(Socket soc)
        {
            // Reads in 256-byte chunks and appends each decoded chunk until Receive returns 0.
            // That happens when the server closes the stream, which the Connection: close request
            // asks for.
            string httpResponse = null;

            try
            {
                Byte[] buffer = new Byte[256];

                // The first read sits outside the loop, so a server that closes at once yields an
                // empty string rather than null.
                Int32 counter = soc.Receive(buffer, buffer.Length, SocketFlags.None);
                httpResponse = ASCIIEncoding.ASCII.GetString(buffer, 0, counter);

                while (counter > 0)
                {
                    counter = soc.Receive(buffer, buffer.Length, SocketFlags.None);
                    httpResponse += ASCIIEncoding.ASCII.GetString(buffer, 0, counter);
                }
            }
            catch (Exception ex)
            {
                // Any exception discards the text read so far and returns empty. This includes the
                // SocketException raised when SocHttpGet's ReceiveTimeout expires.
                // IsWISPrAuthenticated treats an empty result like no response.
                logger.Log(TraceLevel.Error, "SocGetResponce(): return => " + ex.ToString());
                return string.Empty;
            }

            logger.Log(TraceLevel.Info, "SocGetResponce(): return => success");
            return httpResponse;
        }


        private static string GetHttpRequest(Uri uri, string userAgent)
        {
            // Minimal GET in which the Host header always carries the port. Example: a URL with
            // path /a, query ?b=1 and port 8080 gives "GET /a?b=1 HTTP/1.1" and a Host line ending
            // ":8080"; without an explicit port, Uri supplies the scheme default such as 80.
            // Connection: close makes the server end the stream, which is what ends
            // SocGetResponce's read loop.
            string request = "GET " + uri.PathAndQuery + " HTTP/1.1" + "\r\n" +
                              "Host: " + uri.Host + ":" + uri.Port.ToString() + "\r\n" +
                              "Accept: */*" + "\r\n" +
                              "User-Agent: " + userAgent + "\r\n" +
                              "Connection: close" + "\r\n" +
                              "\r\n";

            return request;
        }

        private static IPAddress GetIpv4AddressUrl(string strURL)
        {
            // Returns the first IPv4 address of the URL's host through GetIpv4AddressHost; a
            // malformed string makes the Uri constructor throw.
            Uri uri = new Uri(strURL);
            if (uri == null)
            {
                return null;
            }

            return GetIpv4AddressHost(uri.Host);
        }

        private static IPAddress GetIpv4AddressHost(string host)
        {
            // Tries Dns.GetHostEntry first and Dns.GetHostAddresses only if that throws. Each
            // failure is logged as a warning, and if both fail the result is null.
            string prefix = "GetIpv4AddressHost(" + host + "):";

            IPAddress[] addressList = null;

            try
            {
                IPHostEntry hostEntry = Dns.GetHostEntry(host);
                addressList = hostEntry.AddressList;
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Warning, prefix + "GetHostEntry => " + ex.ToString());
            }

            if (addressList == null)
            {
                try
                {
                    addressList = Dns.GetHostAddresses(host);
                }
                catch (Exception ex)
                {
                    logger.Log(TraceLevel.Warning, prefix + "GetHostAddresses => " + ex.ToString());
                }
            }

            if (addressList == null)
            {
                logger.Log(TraceLevel.Error, "GetIpv4AddressHost: GetHostEntry and GetHostAddresses did not resolve \"" + host + "\". Check exceptions above");
                return null;
            }

            // Returns the first InterNetwork (IPv4) address in resolver order; a host with only
            // IPv6 addresses yields null, the same as a failed lookup.
            foreach (IPAddress ipAddress in addressList)
            {
                if (ipAddress.AddressFamily == AddressFamily.InterNetwork)
                {
                    return ipAddress;
                }
            }

            return null;
        }

        private static string SocHttpGet(string strURL, int timeoutMilliseconds, string userAgent)
        {
            // Used by IsWISPrAuthenticated for the raw probe. Resolution is retried up to 30 more
            // times one second apart, so a host that never resolves to an accepted address costs
            // about 30 seconds before null is returned.
            Uri uri = new Uri(strURL);

            string httpRequest = GetHttpRequest(uri, userAgent);
            string httpResponce = null;

            int count = 0;
            IPAddress ipv6Address = GetIpv4AddressHost(uri.Host);
            // The address must pass IsIP4AddressValid, not merely be non-null, so the loop also
            // retries while DNS answers with one of the rejected addresses.
            bool isIpv6AddressValid = IsIP4AddressValid(ipv6Address);

            while ((isIpv6AddressValid != true) && (count < 30))
            {
                // Each failed resolution adds one status line for the user, on top of the logger
                // entries from GetIpv4AddressHost.
                LoggerProvider.LogStatus("Error: attempt to get Host address failed!!!");

                ipv6Address = GetIpv4AddressHost(uri.Host);
                isIpv6AddressValid = IsIP4AddressValid(ipv6Address);

                count++;
                Thread.Sleep(1000);
            }

            if (!isIpv6AddressValid)
            {
                logger.Log(TraceLevel.Error, "SocHttpGet(): return => error: ipv4EndPoint not valid!");
                return null;
            }

            // The remote port comes from the URL; the local endpoint uses port 0, so the stack
            // picks any free port on the WLAN address.
            IPEndPoint ipv4EndPoint = new IPEndPoint(ipv6Address, uri.Port);
            IPEndPoint locEndPoint = new IPEndPoint(WlanIPv4Address, 0);

            Socket sock = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            sock.Bind(locEndPoint);
            // ReceiveTimeout limits each Receive call in SocGetResponce; it does not limit
            // Connect.
            sock.ReceiveTimeout = timeoutMilliseconds;

            // A connect or send failure returns null, while a failed read returns empty;
            // IsWISPrAuthenticated checks both with IsNullOrEmpty.
            if (SocConnect(sock, ipv4EndPoint) == false)
            {
                return httpResponce;
            }

            if (SocSend(sock, httpRequest) == false)
            {
                return httpResponce;
            }

            httpResponce = SocGetResponce(sock);

            sock.Shutdown(SocketShutdown.Both);
            sock.Close();

            logger.Log(TraceLevel.Info, "SocHttpGet(): return => success");
            return httpResponce;
        }

        private static bool? IsWISPrAuthenticated(string strURL, int timeoutMilliseconds, string userAgent)
        {
            // Returns null for any home operator other than HomeOpId_UK. It returns false when the
            // probe gets no response or a response containing a Location header, and true for any
            // other non-empty response. LoadLoginURL goes on to fetch a login URL unless the
            // result is true.
            if (sim.HomeOpId != HomeOpId_UK)
            {
                logger.Log(TraceLevel.Info, "IsWISPrAuthenticated(): return => null; HomeOpId != HomeOpId_UK");
                return null;
            }

            string httpResponce = SocHttpGet(strURL, timeoutMilliseconds, userAgent);

            if (string.IsNullOrEmpty(httpResponce))
            {
                logger.Log(TraceLevel.Info, "IsWISPrAuthenticated(): return => false; httpResponce == null");
                return false;
            }

            // GetHeader searches the whole raw text, headers and body alike, for the first
            // "Location" that is followed by a line end.
            string headerAns = GetHeader(httpResponce, "Location");
            if (headerAns != null)
            {
                logger.Log(TraceLevel.Info, "IsWISPrAuthenticated(): Header.Lcation = " + headerAns);
                logger.Log(TraceLevel.Info, "IsWISPrAuthenticated(): Http-Responce(redirect) => " + httpResponce);
                logger.Log(TraceLevel.Info, "IsWISPrAuthenticated(): return => false");
                return false;
            }

            logger.Log(TraceLevel.Info, "IsWISPrAuthenticated(): return => true");
            return true;
        }

        // Gets header string.
        // Results:
        // [string]: header string. If the header does not excite, then ans=null. 
        private static string GetHeader(string httpResponce, string headerName)
        {
            // Finds the case-sensitive name anywhere in the text, skips past it, and takes
            // everything up to the next CRLF, trimming colons and spaces from both ends. Example:
            // "HTTP/1.1 302 Found\r\nLocation: /login\r\n" gives "/login". No match, or no CRLF
            // after the match, gives null.
            string ans = null;

            if (httpResponce == string.Empty)
            {
                return ans;
            }

            int headerIndex = httpResponce.IndexOf(headerName);
            if (headerIndex == -1)
            {
                return ans;
            }

            // Moving past the name makes the value start at the colon, which the trim below
            // removes along with the following space.
            headerIndex = headerIndex + headerName.Length;

            int headerLastIndex = httpResponce.IndexOf("\r\n", headerIndex);
            if (headerLastIndex == -1)
            {
                return ans;
            }

            char[] trimChar = { ':', ' ' };

            ans = httpResponce.Substring(headerIndex, headerLastIndex - headerIndex).Trim(trimChar);

            return ans;
        }


        private static void SetUpLastResult(int responseCode)
        {
            // Translates a plug-in response code into the shared lastResult; each Http* wrapper
            // calls this before it builds its own result object.
            lastResult = ConvertResponseCodeToSessionResult(responseCode);
        }


        private static WlanSessionResult ConvertResponseCodeToSessionResult(int responseCode)
        {
            // Maps each response code to one session result. MISSING_WISPR_XML_ELEMENT (1) is
            // listed here as well, although PopulateWisprFailure receives it as an error number.
            // Any unlisted code, for example 101, gives UnknownResponseCode.
            switch (responseCode)
            {
                case RESPONSE_CODE_NO_ERROR:
                    return WlanSessionResult.NoError;

                case MISSING_WISPR_XML_ELEMENT:
                    return WlanSessionResult.MissingXml;

                case RESPONSE_CODE_LOGIN_SUCCEEDED:
                    return WlanSessionResult.LoginSucceeded;

                case RESPONSE_CODE_LOGIN_FAILED:
                    return WlanSessionResult.LoginFailed;

                case RESPONSE_CODE_RADIUS_SERVER_ERROR_OR_TIMEOUT:
                    return WlanSessionResult.RadiusServerErrorOrTimeout;

                case RESPONSE_CODE_NETWORK_ADMINISTRATOR_ERROR:
                    return WlanSessionResult.NetworkAdministratorError;

                case RESPONSE_CODE_LOGOFF_SUCCEEDED:
                    return WlanSessionResult.LogoffSucceeded;

                case RESPONSE_CODE_AUTHENTICATION_PENDING:
                    return WlanSessionResult.AuthenticationPending;

                case RESPONSE_CODE_ACCESS_GATEWAY_INTERNAL_ERROR:
                    return WlanSessionResult.AccessGatewayInternalError;

                default:
                    return WlanSessionResult.UnknownResponseCode;
            }
        }


        private static WisprResult GetSetUpWisprFailure4Exception(string functionName, Exception ex)
        {
            // Turns any exception thrown inside an Http* wrapper into a BusinessLogicException
            // failure. Examples are a missing or inactive Wispr plug-in or a result element of an
            // unexpected type. WisprLogoff stops its URL loop on exactly this failure type.
            WisprFailure wisprFailure = new WisprFailure();
            wisprFailure.type = WisprFailureType.BusinessLogicException;
            wisprFailure.exception = ex;
            logger.Log(TraceLevel.Error, ex, functionName);
            lastResult = WlanSessionResult.UnExpectedException;
            return wisprFailure;
        }


        private static WisprResult HttpGetArbitrary(
            string arbitraryUrl,
            int timeoutMilliseconds,
            string userAgent)
        {
            WisprResult ans;

            try
            {
                // Asks the plug-in to GET the arbitrary server. On success the result holds the
                // phase at [0], the response code at [1] and a URL at [2]. Only NO_ERROR is a
                // success, and LoadLoginURL uses its URL as the login URL.
                object[] wisprResult = (object[])LoadAndExecuteWisprPlugin(new object[] { ActionType.HttpGetArbitrary, arbitraryUrl, timeoutMilliseconds, userAgent, allowAutoRedirect });

                // A null or empty array means the plug-in gave nothing usable, and this is
                // reported as a plug-in exception.
                if (wisprResult == null || wisprResult.Length < 1)
                {
                    ans = GetPlugInExecuteFailure();
                }
                else
                {
                    // Any phase other than Success means the plug-in stopped early;
                    // PopulateWisprFailure reads the details from elements 1 and 2.
                    ActionPhase actionPhase = (ActionPhase)wisprResult[0];
                    if (actionPhase != ActionPhase.Success)
                    {
                        ans = PopulateWisprFailure(actionPhase, wisprResult);
                    }
                    else
                    {
                        int responseCode = (int)wisprResult[1];
                        // lastResult is set from the code before the switch, so it reflects the
                        // response even when that code becomes a failure below.
                        SetUpLastResult(responseCode);

                        // Both objects are built up front, and only the one the switch chooses is
                        // returned.
                        WisprSuccess wisprSuccess = new WisprSuccess();
                        WisprFailure wisprFailure = new WisprFailure();

                        switch (responseCode)
                        {
                            case RESPONSE_CODE_NO_ERROR:
                                wisprSuccess.type = WisprSuccessType.NoError;
                                wisprSuccess.url = (string)wisprResult[2];
                                ans = wisprSuccess;
                                break;

                            case RESPONSE_CODE_NETWORK_ADMINISTRATOR_ERROR:
                                wisprFailure.type = WisprFailureType.NetworkAdministratorError;
                                ans = wisprFailure;
                                break;

                            case RESPONSE_CODE_ACCESS_GATEWAY_INTERNAL_ERROR:
                                wisprFailure.type = WisprFailureType.AccessGatewayInternalError;
                                ans = wisprFailure;
                                break;

                            default:
                                wisprFailure.type = WisprFailureType.UnknownResponseCode;
                                // An unexpected code keeps its raw number in responseCode, so logs
                                // and callers can see it.
                                wisprFailure.responseCode = responseCode;
                                ans = wisprFailure;
                                break;
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                ans = GetSetUpWisprFailure4Exception("HttpGetArbitrary()", ex);
            }
            return ans;
        }


        private static WisprResult HttpPostCredentials(
            string credentialsUrl,
            int timeoutMilliseconds,
            string credentialsUsername,
            string credentialsPassword,
            string credentialsOriginatingServer,
            string userAgent)
        {
            WisprResult ans;

            try
            {
                // Posts the user name and password to the login URL; the plug-in receives the
                // arguments by position as action, URL, timeout in milliseconds, user name,
                // password, originating server, user agent and redirect flag. On success the code
                // is at [1]. A pending answer carries a polling URL at [2], a login success
                // carries a URL at [3], and [5] holds a text that is logged when the login fails.
                object[] wisprResult = (object[])LoadAndExecuteWisprPlugin(
                                                                    new object[]
                                                                    { 
                                                                        ActionType.HttpPostCredentials, 
                                                                        credentialsUrl, 
                                                                        timeoutMilliseconds, 
                                                                        credentialsUsername, 
                                                                        credentialsPassword, 
                                                                        credentialsOriginatingServer, 
                                                                        userAgent, 
                                                                        allowAutoRedirect 
                                                                    });

                if (wisprResult == null || wisprResult.Length < 1)
                {
                    ans = GetPlugInExecuteFailure();
                }
                else
                {
                    ActionPhase actionPhase = (ActionPhase)wisprResult[0];
                    if (actionPhase != ActionPhase.Success)
                    {
                        ans = PopulateWisprFailure(actionPhase, wisprResult);
                    }
                    else
                    {
                        int responseCode = (int)wisprResult[1];
                        SetUpLastResult(responseCode);

                        WisprSuccess wisprSuccess = new WisprSuccess();
                        WisprFailure wisprFailure = new WisprFailure();

                        switch (responseCode)
                        {
                            case RESPONSE_CODE_LOGIN_SUCCEEDED:
                                wisprSuccess.type = WisprSuccessType.LoginSucceeded;
                                // For LOGIN_SUCCEEDED the URL is taken from element 3;
                                // CheckWisprLoginResult stores it as the logoff URL.
                                wisprSuccess.url = (string)wisprResult[3];
                                ans = wisprSuccess;
                                break;

                            case RESPONSE_CODE_AUTHENTICATION_PENDING:
                                wisprSuccess.type = WisprSuccessType.AuthenticationPending;
                                // For AUTHENTICATION_PENDING the URL is taken from element 2;
                                // PostCredentials keeps it as loginResultsUrl for polling.
                                wisprSuccess.url = (string)wisprResult[2];
                                ans = wisprSuccess;
                                break;

                            case RESPONSE_CODE_LOGIN_FAILED:
                                wisprFailure.type = WisprFailureType.LoginFailed;
                                // The plug-in's message text is only logged; the returned failure
                                // carries no details.
                                logger.Log(TraceLevel.Error, "HttpPostCredentials(): {0}", (string)wisprResult[5]);
                                ans = wisprFailure;
                                break;

                            case RESPONSE_CODE_RADIUS_SERVER_ERROR_OR_TIMEOUT:
                                wisprFailure.type = WisprFailureType.RadiusServerErrorOrTimeout;
                                ans = wisprFailure;
                                break;

                            case RESPONSE_CODE_ACCESS_GATEWAY_INTERNAL_ERROR:
                                wisprFailure.type = WisprFailureType.AccessGatewayInternalError;
                                ans = wisprFailure;
                                break;

                            default:
                                wisprFailure.type = WisprFailureType.UnknownResponseCode;
                                wisprFailure.responseCode = responseCode;
                                ans = wisprFailure;
                                break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ans = GetSetUpWisprFailure4Exception("HttpPostCredentials()", ex);
            }

            return ans;
        }

        private static WisprResult HttpGetPolling(
            string pollingUrl,
            int timeoutMilliseconds,
            string userAgent)
        {
            WisprResult ans;

            try
            {
                // Polls the results URL after a pending post. A LOGIN_SUCCEEDED answer carries the
                // logoff URL at [2]. A pending answer carries at [3] the delay in seconds that
                // DoLoginPolling sleeps before the next poll.
                object[] wisprResult = (object[])LoadAndExecuteWisprPlugin(new object[] { ActionType.HttpGetPolling, pollingUrl, timeoutMilliseconds, userAgent, allowAutoRedirect });

                if (wisprResult == null || wisprResult.Length < 1)
                {
                    ans = GetPlugInExecuteFailure();
                }
                else
                {
                    ActionPhase actionPhase = (ActionPhase)wisprResult[0];
                    if (actionPhase != ActionPhase.Success)
                    {
                        ans = PopulateWisprFailure(actionPhase, wisprResult);
                    }
                    else
                    {
                        int responseCode = (int)wisprResult[1];
                        SetUpLastResult(responseCode);

                        WisprSuccess wisprSuccess = new WisprSuccess();
                        WisprFailure wisprFailure = new WisprFailure();

                        switch (responseCode)
                        {
                            case RESPONSE_CODE_LOGIN_SUCCEEDED:
                                wisprSuccess.type = WisprSuccessType.LoginSucceeded;
                                wisprSuccess.url = (string)wisprResult[2];
                                ans = wisprSuccess;
                                break;

                            case RESPONSE_CODE_AUTHENTICATION_PENDING:
                                wisprSuccess.type = WisprSuccessType.AuthenticationPending;
                                // The delay goes into number rather than url, so a pending polling
                                // result carries no URL.
                                wisprSuccess.number = (int)wisprResult[3];
                                ans = wisprSuccess;
                                break;

                            case RESPONSE_CODE_LOGIN_FAILED:
                                // Unlike in the credentials post, no failure message is read from
                                // the result here.
                                wisprFailure.type = WisprFailureType.LoginFailed;
                                ans = wisprFailure;
                                break;

                            case RESPONSE_CODE_RADIUS_SERVER_ERROR_OR_TIMEOUT:
                                wisprFailure.type = WisprFailureType.RadiusServerErrorOrTimeout;
                                ans = wisprFailure;
                                break;

                            case RESPONSE_CODE_ACCESS_GATEWAY_INTERNAL_ERROR:
                                wisprFailure.type = WisprFailureType.AccessGatewayInternalError;
                                ans = wisprFailure;
                                break;

                            default:
                                wisprFailure.type = WisprFailureType.UnknownResponseCode;
                                wisprFailure.responseCode = responseCode;
                                ans = wisprFailure;
                                break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ans = GetSetUpWisprFailure4Exception("HttpGetPolling()", ex);
            }

            return ans;
        }

        private static WisprResult HttpGetLogoff(
            string logoffUrl,
            int timeoutMilliseconds,
            string userAgent)
        {
            WisprResult ans;

            try
            {
                // Requests one logoff URL. Only LOGOFF_SUCCEEDED (150) counts as success; every
                // other code is a failure, which lets WisprLogoff move on to its next URL.
                object[] wisprResult = (object[])LoadAndExecuteWisprPlugin(new object[] { ActionType.HttpGetLogoff, logoffUrl, timeoutMilliseconds, userAgent, allowAutoRedirect });

                if (wisprResult == null || wisprResult.Length < 1)
                {
                    ans = GetPlugInExecuteFailure();
                }
                else
                {
                    ActionPhase actionPhase = (ActionPhase)wisprResult[0];
                    if (actionPhase != ActionPhase.Success)
                    {
                        ans = PopulateWisprFailure(actionPhase, wisprResult);
                    }
                    else
                    {
                        int responseCode = (int)wisprResult[1];
                        SetUpLastResult(responseCode);

                        WisprSuccess wisprSuccess = new WisprSuccess();
                        WisprFailure wisprFailure = new WisprFailure();

                        switch (responseCode)
                        {
                            case RESPONSE_CODE_LOGOFF_SUCCEEDED:
                                // A logoff success carries neither a URL nor a number.
                                wisprSuccess.type = WisprSuccessType.LogoffSucceeded;
                                ans = wisprSuccess;
                                break;

                            case RESPONSE_CODE_ACCESS_GATEWAY_INTERNAL_ERROR:
                                wisprFailure.type = WisprFailureType.AccessGatewayInternalError;
                                ans = wisprFailure;
                                break;

                            default:
                                wisprFailure.type = WisprFailureType.UnknownResponseCode;
                                wisprFailure.responseCode = responseCode;
                                ans = wisprFailure;
                                break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ans = GetSetUpWisprFailure4Exception("HttpGetLogoff()", ex);
            }

            return ans;
        }


        private static WisprFailure GetPlugInExecuteFailure()
        {
            // Used when the plug-in returns null or an empty array. It records PlugInException,
            // the same result that GetWisprAuthPlugIn and the password generators record for their
            // plug-in problems.
            logger.Log(TraceLevel.Error, "LoadAndExecuteWisprPlugin(): result.Length < 1");

            WisprFailure wisprFailure = new WisprFailure();
            wisprFailure.type = WisprFailureType.PlugInException;
            lastResult = WlanSessionResult.PlugInException;
            return wisprFailure;
        }

        private static object LoadAndExecuteWisprPlugin(object param)
        {
            // Looks up the "Wispr" plug-in in the operator settings on every call and throws if
            // the entry is null. The throw lands in the calling wrapper's catch and becomes a
            // BusinessLogicException failure.
            QualaliaPlugin wisprAccessManager = (QualaliaPlugin)OpcoSettings.Profile.OpcoPlugins["Wispr"];
            if (wisprAccessManager == null)
            {
                logger.Log(TraceLevel.Error, "LoadAndExecuteWisprPlugin(): Error; plugin = null");
                throw new Exception("Wispr plug-in does not exist");
            }

            // Only plug-ins with the OnDemand start mode are activated here; a plug-in with
            // another start mode that is not yet active fails the state check below.
            if (wisprAccessManager.StartMode == L0StartPlugin.OnDemand && 
                wisprAccessManager.State != L0PluginState.Activated)
            {
                wisprAccessManager.Activate();
            }

            if (wisprAccessManager.State != L0PluginState.Activated)
            {
                logger.Log(TraceLevel.Error, "LoadAndExecuteWisprPlugin(): Error; plugin.State = {0}", wisprAccessManager.State);
                throw new Exception("Wispr plug-in not active");
            }

            // The plug-in also receives the settings profile; its return value is the object array
            // that the wrappers decode.
            return wisprAccessManager.Execute(param, MisaliaSettings.Profile);
        }

        private static WisprFailure PopulateWisprFailure(ActionPhase actionPhase, object[] wisprResult)
        {
            WisprFailure wisprFailure = new WisprFailure();

            // Decodes an early-stop result by phase. The first three phases carry an exception at
            // [1]. The two XML phases carry the response body at [2] and, at [1], either an
            // exception or an error number. Every case also sets lastResult.
            switch (actionPhase)
            {
                case ActionPhase.ParsingParameters:
                    wisprFailure.type = WisprFailureType.ParameterException;
                    wisprFailure.exception = (Exception)wisprResult[1];
                    lastResult = WlanSessionResult.ParameterException;
                    break;

                case ActionPhase.AcquiringHttpResponse:
                    wisprFailure.type = WisprFailureType.HttpException;
                    wisprFailure.exception = (Exception)wisprResult[1];
                    lastResult = WlanSessionResult.HttpException;
                    break;

                case ActionPhase.ExtractingHttpResponseMessageBody:
                    wisprFailure.type = WisprFailureType.MessageBodyException;
                    wisprFailure.exception = (Exception)wisprResult[1];
                    lastResult = WlanSessionResult.MessageBodyException;
                    break;

                case ActionPhase.ExtractingWisprXmlElement:
                    // Example: [ExtractingWisprXmlElement, 1, body] gives MissingXml, which makes
                    // LoadLoginURL try one logoff; the same array with any other number at [1]
                    // gives MalformedXml.
                    wisprFailure.messageBody = (string)wisprResult[2];

                    {
                        object tmp = wisprResult[1];
                        if (tmp is Exception)
                        {
                            wisprFailure.type = WisprFailureType.XmlException;
                            wisprFailure.exception = (Exception)wisprResult[1];
                            lastResult = WlanSessionResult.XmlException;
                        }
                        else
                        {
                            int error = (int)wisprResult[1];
                            if (error == MISSING_WISPR_XML_ELEMENT)
                            {
                                wisprFailure.type = WisprFailureType.MissingXml;
                                lastResult = WlanSessionResult.MissingXml;
                            }
                            else
                            {
                                wisprFailure.type = WisprFailureType.MalformedXml;
                                lastResult = WlanSessionResult.MalformedXml;
                            }
                        }
                    }
                    break;

                case ActionPhase.ParsingWisprXmlElement:
                    wisprFailure.messageBody = (string)wisprResult[2];

                    // In this phase any value at [1] that is not an exception is treated as
                    // malformed XML, whatever number it holds.
                    if (wisprResult[1] is Exception)
                    {
                        wisprFailure.type = WisprFailureType.XmlException;
                        wisprFailure.exception = (Exception)wisprResult[1];
                        lastResult = WlanSessionResult.XmlException;
                    }
                    else
                    {
                        wisprFailure.type = WisprFailureType.MalformedXml;
                        lastResult = WlanSessionResult.MalformedXml;
                    }
                    break;

                default:
                    // Success never arrives here, because the wrappers pass only failing phases.
                    // An unknown phase throws, and the wrapper's catch then overwrites lastResult
                    // with UnExpectedException and returns a BusinessLogicException failure.
                    lastResult = WlanSessionResult.UnknownResponseCode;
                    throw new System.ArgumentOutOfRangeException(String.Format("actionPhase={0}", actionPhase));
            }

            logger.Log(TraceLevel.Warning, "PopulateWisprFailure(): " + wisprFailure);

            return wisprFailure;
        }



        internal static bool IsSimValid()
        {
            // Public entry point. The first call in the process first runs a long check, with up
            // to ten one-second tries for both the SIM and its number, and ignores its result.
            // Every call, the first included, then returns the outcome of a single-try check.
            lock (objectLocker)
            {
                if (isFirstSimValidCall == true)
                {
                    // The flag is cleared before the long check, so a failing first check is not
                    // repeated on the next call.
                    isFirstSimValidCall = false;
                    IsSimValid(10, 10);
                }

                return IsSimValid(1, 1);
            }
        }

        private static bool IsSimValid(int simLoops, int ownNumberLoops)
        {
            // Resetting lastResult first keeps an earlier call's failure from surviving a
            // successful check. The three checks run in order and stop at the first failure, which
            // records SimEmpty, ImsiEmpty or OwnNumberEmpty.
            lastResult = WlanSessionResult.NoError;

            if (!LoadCurrentSim(simLoops))
            {
                lastResult = WlanSessionResult.SimEmpty;
                return false;
            }

            if (string.IsNullOrEmpty(sim.IMSI))
            {
                logger.Log(TraceLevel.Warning, "IsSimValid(): SIM.IMSI is empty!");
                lastResult = WlanSessionResult.ImsiEmpty;
                return false;
            }

            if (!LoadOwnNumber(ownNumberLoops))
            {
                lastResult = WlanSessionResult.OwnNumberEmpty;
                return false;
            }

            logger.Log(TraceLevel.Info, "IsSimValid(): SIM is valid. {0}", sim);
            return true;
        }

        private static SimCard GetLastSim()
        {
            // Fallback for when no current SIM is reported. It returns the listed SIM whose IMSI
            // equals the collection's IMSI, otherwise the last SIM in the list, or null when the
            // list is empty.
            SimCard lastSim = null;
            List<SimCard> simList = new List<SimCard>();
            SimCards sims = MisaliaSettings.Profile.Sims;

            sims.GetSims(simList);
            foreach (SimCard s in simList)
            {
                // A match returns at once; lastSim only tracks the last entry seen, for the case
                // where nothing matches.
                if (sims.IMSI.Equals(s.IMSI))
                {
                    return s;
                }
                lastSim = s;
            }
            return lastSim;
        }

        private static bool LoadCurrentSim(int loops)
        {
            // loops is the total number of reads of Sims.Current, one second apart: 10 allows up
            // to nine sleeps, and 1 gives a single read with no wait. If every read is null,
            // GetLastSim supplies a fallback before the method gives up.
            int l = 1;

            sim = MisaliaSettings.Profile.Sims.Current;
            while (sim == null && l < loops)
            {
                logger.Log(TraceLevel.Verbose, "LoadCurrentSim(): SIM is empty! {0}", l.ToString());
                Thread.Sleep(1000);
                sim = MisaliaSettings.Profile.Sims.Current;
                l++;
            }

            if (sim == null)
            {
                sim = GetLastSim();
            }

            if (sim == null)
            {
                logger.Log(TraceLevel.Warning, "LoadCurrentSim(): return => false: SIM is empty!");
                return false;
            }

            logger.Log(TraceLevel.Info, "LoadCurrentSim(): return => true: SIM is not empty.");
            return true;
        }

        private static bool LoadOwnNumber(int ownmumLoops)
        {
            // Re-reads OwnNumber on the same sim object each second without reloading the SIM.
            // With 10 the wait is at most nine seconds; with 1 the number is checked once.
            for (int l = 1; string.IsNullOrEmpty(sim.OwnNumber) && l < ownmumLoops; l++)
            {
                logger.Log(TraceLevel.Info, "LoadOwnNumber(): SIM.MSISDN(OwnNumber) is empty! {0}", l.ToString());
                Thread.Sleep(1000);
            }

            if (string.IsNullOrEmpty(sim.OwnNumber))
            {
                logger.Log(TraceLevel.Warning, "LoadOwnNumber(): SIM.MSISDN(OwnNumber) is empty!");
                return false;
            }

            logger.Log(TraceLevel.Info, "LoadOwnNumber(): SIM.MSISDN(OwnNumber) is not empty.");
            return true;
        }


        internal static WlanSessionResult LoadImsiAndNormMsisdn(ref string imsi, ref string msisdn)
        {
            // Copies the SIM's IMSI and the normalized MSISDN into the shared fields and the ref
            // outputs. When normalization yields nothing, the outputs stay unchanged and
            // OwnNumberEmpty is returned, although normImsi has already been replaced. This is the
            // only place normMSISDN is set, and the SFR password path reads it.
            normImsi = sim.IMSI;

            normMSISDN = GetNormWISPrMSISDN();
            if (string.IsNullOrEmpty(normMSISDN))
            {
                return WlanSessionResult.OwnNumberEmpty;
            }

            imsi = normImsi;
            msisdn = normMSISDN;

            logger.Log(TraceLevel.Info, "LoadImsiAndNormMsisdn(): normImsi = {0}; normMsisdn = {1}", normImsi, normMSISDN);
            return WlanSessionResult.NoError;
        }

        private static string GetNormWISPrMSISDN()
        {
            // Converts the SIM number to international form, then applies per-operator rules. For
            // HomeOpId_UK the text is cut to start at the first "44", which must lie within the
            // first three characters: a converted "+447700123456" becomes "447700123456", and a
            // later or missing "44" gives null. For HomeOpId_SFR a "+33" or "0033" prefix is
            // dropped and a leading 0 added if missing: "+33612345678" becomes "0612345678".
            string ownNumber = Tools.GetInternationalPhoneNumber(sim.OwnNumber, OpcoSettings.Profile.OpcoData.SmscPhonePrefix, OpcoSettings.Profile.OpcoData.SmscTrunkPrefix);
            int index = 0;

            if (sim.HomeOpId == HomeOpId_UK)
            {
                index = ownNumber.IndexOf("44");
                if (index > 2 || index == -1)
                {
                    return null;
                }
                ownNumber = ownNumber.Remove(0, index);
                return ownNumber;
            }

            if (sim.HomeOpId == HomeOpId_SFR)
            {
                if (ownNumber.StartsWith("+33"))
                {
                    ownNumber = ownNumber.Remove(0, 3);
                }
                else if (ownNumber.StartsWith("0033"))
                {
                    ownNumber = ownNumber.Remove(0, 4);
                }

                if (!ownNumber.StartsWith("0"))
                {
                    ownNumber = string.Format("0{0}", ownNumber);
                }

                return ownNumber;
            }

            // Other home operators get null, which LoadImsiAndNormMsisdn reports as
            // OwnNumberEmpty.
            logger.Log(TraceLevel.Warning, "GetNormWISPrMSISDN(): HomeOpId({0}) not supported!", sim.HomeOpId);
            return null;
        }


        internal static bool WisprLogin(WISPrData myData)
        {
            // Public login entry. It stores the data for IsSecure, fills %MSISDN% in the login
            // template with the normalized number, and chooses the redirect flag and password
            // generator by home operator before running the shared sequence. sim must already be
            // loaded by IsSimValid.
            wisprData = myData;

            // Example: a template "%MSISDN%@realm" becomes the normalized number followed by
            // "@realm"; a template without the token is used unchanged.
            string login = wisprData.Login.Replace("%MSISDN%", GetNormWISPrMSISDN());
            LoggerProvider.LogStatus("OK: MSISDN formatted");

            if (sim.HomeOpId == HomeOpId_UK)
            {
                // The flag is set before the login and keeps its value afterwards, so later logoff
                // requests reuse this operator's choice.
                allowAutoRedirect = true;
                return WisprLogin(login, GetPasswordUK);
            }

            if (sim.HomeOpId == HomeOpId_SFR)
            {
                allowAutoRedirect = false;
                return WisprLogin(login, GetPasswordSFR);
            }

            logger.Log(TraceLevel.Warning, "WisprLogin(): HomeOpId({0}) not supported!", sim.HomeOpId);
            return false;
        }

        private static bool WisprLogin(string userName, GetPasswordDelegate getPassword)
        {
            // HttpWebRequest.DefaultCachePolicy is a static setting, so bypassing the cache here
            // affects every HttpWebRequest created later in the process, not only this login's.
            HttpRequestCachePolicy policy = new HttpRequestCachePolicy(HttpRequestCacheLevel.BypassCache);
            HttpWebRequest.DefaultCachePolicy = policy;

            // The sequence is: password, profile check, login URL (or early success when already
            // authenticated), HTTPS and certificate check, credentials post, then polling when the
            // post is pending. Because the password comes first, a generator failure ends the
            // login before any network request.
            string password = GetPassword(userName, getPassword);
            if (password == null)
            {
                LoggerProvider.LogStatus("Error: Password not generated");
                return false;
            }

            LoggerProvider.LogStatus("OK: Password generated");

            if (!IsWisprProfileValid())
            {
                LoggerProvider.LogStatus("Error: WISPr profile is not valid!!!");
                return false;
            }

            LoggerProvider.LogStatus("OK: WISPr profile is valid");

            string loginUrl = string.Empty;
            // loginUrl keeps its empty value unless LoadLoginURL succeeds.
            WisprReturnCode ret = LoadLoginURL(ref loginUrl);

            if (ret == WisprReturnCode.AlreadyAuthenticated)
            {
                LoggerProvider.LogStatus("OK: WISPr already authenticated");
                return true;
            }

            if (ret == WisprReturnCode.Error)
            {
                LoggerProvider.LogStatus("Error: Load Login-URL failed!!!");
                return false;
            }

            LoggerProvider.LogStatus("OK: Login-URL loaded");

            if (!IsSecure(loginUrl))
            {
                LoggerProvider.LogStatus("Error: Login-URL not secure!!!");
                return false;
            }

            LoggerProvider.LogStatus("OK: Login-URL is secure");

            // Any result other than LoginSucceeded or Error is AuthenticationPending, and polling
            // follows.
            ret = PostCredentials(loginUrl, userName, password);
            if (ret == WisprReturnCode.LoginSucceeded)
            {
                return true;
            }

            if (ret == WisprReturnCode.Error)
            {
                return false;
            }

            return DoLoginPolling();
        }

        private static bool IsWisprProfileValid()
        {
            // Re-reads the WISPr section from the operator settings into wisprProfile on every
            // call. A missing section and an algorithm of None each fail with their own session
            // result. WisprLogin and WisprLogoff both call this before they use wisprProfile.
            wisprProfile = OpcoSettings.Profile.AlwaysBestConnected.Wispr;
            if (wisprProfile == null)
            {
                logger.Log(TraceLevel.Error, "IsWisprProfileValid()= false;  wisprProfile == null");
                lastResult = WlanSessionResult.WisprProfileNull;
                return false;
            }

            if (wisprProfile.Algorithm == L0WisprAlgorithm.None)
            {
                logger.Log(TraceLevel.Warning, "IsWisprProfileValid()= false;  Algorithm == None");
                lastResult = WlanSessionResult.WisprProfileNone;
                return false;

            }

            logger.Log(TraceLevel.Info, "IsWisprProfileValid()= true {0}", wisprProfile);
            return true;
        }

        // Results:
        // [true]:  URL has an IPv4-Address meaning that is has been resolved by DNS.
        // [false]: URL does not have an IPv4-Address meaning that it DNS could not be or was not resolved in the maximum time frame.
        private static bool IsUrlIpv4AddressValid(string strURL, ref IPAddress ipv4)
        {
            // Resolves the URL's host once and also returns the address through ipv4, so the
            // caller can log what was resolved.
            ipv4 = GetIpv4AddressUrl(strURL);
            return IsIP4AddressValid(ipv4);
        }

        private static bool IsIP4AddressValid(IPAddress ipv4)
        {
            // Accepts any resolved IPv4 address except the fixed literal below and the Any,
            // Broadcast, Loopback and None values; null counts as invalid.
            if (ipv4 == null)
            {
                return false;
            }

            // The literal is compared as text, so only that exact dotted form matches.
            return (((ipv4.ToString() != "192.168.9.1") &&
                     (!ipv4.Equals(IPAddress.Any)) &&
                     (!ipv4.Equals(IPAddress.Broadcast)) &&
                     (!ipv4.Equals(IPAddress.Loopback)) &&
                     (!ipv4.Equals(IPAddress.None))));
        }

        // Results:
        // [true]:  URL has an IPv4-Address meaning that is has been resolved by DNS.
        // [false]: URL does not have an IPv4-Address meaning that it DNS could not be or was not resolved in the maximum time frame.
        private static bool IsUrlIpv4AddressValid(string strURL, int maxLoop)
        {
            IPAddress ipv4 = GetIpv4AddressHost(string.Empty); // To be used in the loop
            logger.Log(TraceLevel.Info, "IsUrlIpv4AddressValid(): return => null: Dns.Host => " + ipv4.ToString());

            // Up to maxLoop resolutions, one second apart. IsSecure passes 20, so a login host
            // that never resolves fails after about 20 seconds.
            for (int count = 0; count < maxLoop; count++)
            {
                if (IsUrlIpv4AddressValid(strURL, ref ipv4) == true)
                {
                    logger.Log(TraceLevel.Info, "IsUrlIpv4AddressValid(): return => true: " + strURL + " => " + ipv4.ToString());
                    return true;
                }

                Thread.Sleep(1000);
            }

            logger.Log(TraceLevel.Warning, "IsUrlIpv4AddressValid(): return => false: " + strURL + " => 192.168.9.1");
            return false;
        }


        private static WisprReturnCode LoadLoginURL(ref string loginURL)
        {
            // Gets the login URL. First the raw-socket probe may report that the session is
            // already open; otherwise the plug-in GETs the arbitrary server until it yields a
            // login URL. The profile's latency is in seconds and becomes milliseconds here.
            string url = wisprProfile.Arbitrary.Server;
            int latency = 1000 * wisprProfile.Arbitrary.Latency;
            string userAgen = wisprProfile.UserAgent;

            LoggerProvider.LogStatus("START: loading login-URL");
            logger.Log(TraceLevel.Info, "LoadLoginURL(): Server {0}; Latency {1} UserAgen {2}", url, latency, userAgen);


            // Check if authentication with the WISP is already available for this SIM account
            bool? isWISPrAuthenticated = IsWISPrAuthenticated(url, latency, userAgen);
            // Only a definite true ends here; false and null (for operators other than
            // HomeOpId_UK) both go on to ask the plug-in.
            if ((isWISPrAuthenticated == true) && (isWISPrAuthenticated != null))
            {
                logger.Log(TraceLevel.Warning, "LoadLoginURL(): retturn => AlreadyAuthenticated");
                return WisprReturnCode.AlreadyAuthenticated;
            }


            WisprResult wisprResult = null;
            WisprFailure wisprFailure = null;

            // null means no logoff has been tried yet; it becomes true or false after the single
            // logoff this loop allows.
            bool? isLogouted = null;
            int count = 0;
            // At most 11 attempts: count is checked after each failure, and the loop ends once it
            // exceeds 10.
            while (true)
            {
                count++;

                wisprResult = HttpGetArbitrary(url, latency, userAgen);
                if (wisprResult is WisprSuccess)
                {
                    loginURL = ((WisprSuccess)wisprResult).url;
                    logger.Log(TraceLevel.Info, "LoadLoginURL(): return => success; LoginURL = {0}", loginURL);
                    return WisprReturnCode.GetLoginUrlSuccess;
                }
                else
                {
                    wisprFailure = (WisprFailure)wisprResult;

                    // On the first MissingXml failure one logoff is tried. If that logoff fails,
                    // the load fails at once with MissingXml; if it succeeds, the loop keeps
                    // retrying.
                    if ((wisprFailure.type == WisprFailureType.MissingXml) && (isLogouted == null))
                    {
                        isLogouted = WisprLogoff();
                        if (isLogouted == false)
                        {
                            lastResult = WlanSessionResult.MissingXml;
                            logger.Log(TraceLevel.Info, "LoadLoginURL(): " + lastResult);
                            return WisprReturnCode.Error;
                        }
                    }
                }

                if (count > 10)
                {
                    break;
                }

                // Otherwise retries continue only for an HTTP-phase failure that wraps a
                // WebException, or for any failure once a logoff has succeeded. Example: a
                // MalformedXml failure with no logoff ends the loop after one attempt, while after
                // a successful logoff even MalformedXml is retried up to the limit.
                if (!((wisprFailure.type == WisprFailureType.HttpException) && (wisprFailure.exception is WebException)) &&
                    (isLogouted != true))
                {
                    break;
                }

                logger.Log(TraceLevel.Verbose, "LoadLoginURL(): continue => " + count);
                Thread.Sleep(1000);
            }

            // wisprFailure holds the last failure here, because this exit is reached only after a
            // failed attempt.
            logger.Log(TraceLevel.Warning, "LoadLoginURL(): return => Error: {0}", wisprFailure.type);
            return WisprReturnCode.Error;
        }

        private static bool IsSecure(string loginURL)
        {
            // Checks the login URL before credentials are sent: it must be non-empty, its host
            // must resolve to an accepted IPv4 address within 20 tries, and its scheme must be
            // HTTPS. Certificate pinning follows when wisprData supplies a fingerprint or public
            // key. Without certificate data, or with both values empty, any HTTPS URL passes.
            if (string.IsNullOrEmpty(loginURL))
            {
                logger.Log(TraceLevel.Warning, "IsSecure(): return => error: uriLogin is Null or Empty!");
                lastResult = WlanSessionResult.UnExpectedException;
                return false;
            }

            // A failed resolution returns false without writing lastResult.
            if (!IsUrlIpv4AddressValid(loginURL, 20))
            {
                logger.Log(TraceLevel.Warning, "IsSecure(): return => error: not valid IPv4-Address!");
                return false;
            }

            Uri uriLogin = new Uri(loginURL);

            if (uriLogin.Scheme != Uri.UriSchemeHttps)
            {
                logger.Log(TraceLevel.Warning, "IsSecure(): return => error: uriLogin.Scheme != Uri.UriSchemeHttps");
                lastResult = WlanSessionResult.HttpNotSecure;
                return false;
            }

            if (wisprData.ServerCertificate == null)
            {
                logger.Log(TraceLevel.Warning, "IsSecure(): return => true: wisprData.ServerCertificate == null");
                return true;
            }

            if (string.IsNullOrEmpty(wisprData.ServerCertificate.Fingerprint) && string.IsNullOrEmpty(wisprData.ServerCertificate.PublicKey))
            {
                logger.Log(TraceLevel.Warning, "IsSecure(): return => true: Fingerprint && PublicKey = null");
                return true;
            }

            SslHelper helperSSL = new SslHelper();
            // The fingerprint and public key go to SslHelper.IsServerSecure together with the
            // login URI. Only SslReturnCode.None passes, and any other code is converted into a
            // session result.
            SslReturnCode returnCode = helperSSL.IsServerSecure(uriLogin, wisprData.ServerCertificate.Fingerprint, wisprData.ServerCertificate.PublicKey);

            if (returnCode != SslReturnCode.None)
            {
                logger.Log(TraceLevel.Warning, "IsSecure(): return => false: SslReturnCode = {0}", returnCode);
                lastResult = ConvertSslReturnCodeToSessionResult(returnCode);
                return false;
            }

            logger.Log(TraceLevel.Info, "IsSecure(): return => true");
            return true;
        }

        private static WlanSessionResult ConvertSslReturnCodeToSessionResult(SslReturnCode returnCode)
        {
            // ExceptionBySendAuthCall, SslPolicyErrors and CallBackTimeOut all map to
            // HttpServerNoAuthenticate. A fingerprint mismatch and a public-key mismatch each have
            // their own result, and any other code gives UnknownResponseCode.
            switch (returnCode)
            {
                case SslReturnCode.ExceptionBySendAuthCall:
                case SslReturnCode.SslPolicyErrors:
                case SslReturnCode.CallBackTimeOut:
                    return WlanSessionResult.HttpServerNoAuthenticate;

                case SslReturnCode.FingerprintNotEqual:
                    return WlanSessionResult.WisprServerNoAuthenticate;

                case SslReturnCode.PublicKeyNotEqual:
                    return WlanSessionResult.PublicKeyNoAuthenticate;

                default:
                    return WlanSessionResult.UnknownResponseCode;
            }
        }

        private static WisprReturnCode PostCredentials(string loginUrl, string userName, string password)
        {
            WisprResult wisprResult = null;

            // The credentials timeout comes from the profile in seconds. The arbitrary server is
            // passed as the originating server.
            wisprResult = HttpPostCredentials(
                    loginUrl,
                    1000 * wisprProfile.CredentialsTimeout,
                    userName,
                    password,
                    wisprProfile.Arbitrary.Server,
                    wisprProfile.UserAgent);

            WisprReturnCode wisprReturnCode = CheckWisprLoginResult(wisprResult, "PostCredentials()");

            if (wisprReturnCode == WisprReturnCode.AuthenticationPending)
            {
                // This cast is reached only for AuthenticationPending, which CheckWisprLoginResult
                // returns only for a WisprSuccess; the URL is kept for DoLoginPolling.
                loginResultsUrl = ((WisprSuccess)wisprResult).url;
            }

            return wisprReturnCode;
        }

        private static WisprReturnCode CheckWisprLoginResult(WisprResult wisprResult, string strFunctionName)
        {
            // Shared by the credentials post and the polling loop. A failure clears wisprLogoffUrl
            // and returns Error. A LoginSucceeded success records its URL as the logoff URL, and
            // any other success type counts as AuthenticationPending.
            if (wisprResult is WisprFailure)
            {
                WisprFailure wisprFailure = (WisprFailure)wisprResult;
                wisprLogoffUrl = null;

                logger.Log(TraceLevel.Warning, strFunctionName + ": WisprFailure = {0}", wisprFailure.type);
                return WisprReturnCode.Error;
            }

            if (((WisprSuccess)wisprResult).type == WisprSuccessType.LoginSucceeded)
            {
                wisprLogoffUrl = ((WisprSuccess)wisprResult).url;
                // Remove followed by Insert(0) moves the URL to the front without duplicating it,
                // so WisprLogoff tries the latest login's logoff URL first. Example: list [A, B]
                // with login URL B becomes [B, A]; a new URL C turns [A, B] into [C, A, B].
                wisprProfile.LogoffUrl.Remove(wisprLogoffUrl);
                wisprProfile.LogoffUrl.Insert(0, wisprLogoffUrl);

                string logoffUrlList = string.Empty;
                foreach (string l in wisprProfile.LogoffUrl)
                {
                    logoffUrlList += " " + l;
                }

                logger.Log(TraceLevel.Info, strFunctionName + ": LoginSucceeded; LogoffURL = {0}", logoffUrlList);
                return WisprReturnCode.LoginSucceeded;
            }

            return WisprReturnCode.AuthenticationPending;
        }

        private static bool DoLoginPolling()
        {
            WisprResult wisprResult = null;
            int loop = 0;

            // Polls until the plug-in reports either success or a failure; no attempt limit
            // applies. Each pending answer sleeps for its delay in seconds and then polls again: a
            // delay of 5 sleeps 5000 ms, and a delay of 0 polls again at once. loop only numbers
            // the log lines.
            while (true)
            {
                wisprResult = HttpGetPolling(loginResultsUrl, 1000 * wisprProfile.PollingTimeout, wisprProfile.UserAgent);
                WisprReturnCode wisprReturnCode = CheckWisprLoginResult(wisprResult, "DoLoginPolling()");

                if (wisprReturnCode == WisprReturnCode.Error)
                {
                    return false;
                }

                if (wisprReturnCode == WisprReturnCode.LoginSucceeded)
                {
                    return true;
                }

                // A pending poll comes from HttpGetPolling's AUTHENTICATION_PENDING case, which
                // fills number with the delay.
                int delay = ((WisprSuccess)wisprResult).number;
                logger.Log(TraceLevel.Info, "DoLoginPolling(): delay = {0}, {1}({2})", delay.ToString(), wisprReturnCode, (++loop).ToString());

                Thread.Sleep(1000 * delay);
            }
        }

        private static string GetWisprPassword4UK(string userName)
        {
            logger.Log(TraceLevel.Verbose, "GetWisprPassword4UK(1): enter;");

            // Asks the plug-in named by the string for a password, given the IMSI. The IMSI and an
            // empty buffer go in as StringBuilders, and the plug-in writes the password into the
            // second one. The user name is only logged. A missing plug-in, an exception or an
            // empty result gives null with PlugInException.
            QualaliaPlugin wisprAuthenticator = GetWisprAuthPlugIn("UkWisprAuth");
            if (wisprAuthenticator == null)
            {
                return null;
            }

            string wisprPassword = string.Empty;
            try
            {
                StringBuilder imsi = new StringBuilder(sim.IMSI, 17);
                StringBuilder password = new StringBuilder(65);
                StringBuilder[] wisprParameters = { imsi, password };
                int executeResult = (int)wisprAuthenticator.Execute(wisprParameters, MisaliaSettings.Profile);

                // The password is read back from the buffer, not from the Execute return value.
                wisprPassword = wisprParameters[1].ToString();

                logger.Log(TraceLevel.Info, "GetWisprPassword4UK(2): IMSI = {0}; User-Name = '{1}'", sim.IMSI, userName);
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex, "GetWisprPassword4UK(3)");
                lastResult = WlanSessionResult.PlugInException;
                return null;
            }

            if (string.IsNullOrEmpty(wisprPassword))
            {
                logger.Log(TraceLevel.Error, "GetWisprPassword4UK(4): UkWisprAuth password is empty!");
                lastResult = WlanSessionResult.PlugInException;
                return null;
            }

            logger.Log(TraceLevel.Verbose, "GetWisprPassword4UK(5): exit; success");
            return wisprPassword;
        }

        private static string GetWisprPassword4SFR(string userName)
        {
            logger.Log(TraceLevel.Verbose, "GetWisprPassword4SFR(1): enter; username = " + userName);

            // Same pattern, but the input is a string array of normMSISDN and the IMSI, and the
            // password is the Execute return value. normMSISDN is filled only by
            // LoadImsiAndNormMsisdn.
            QualaliaPlugin wisprAuthenticator = GetWisprAuthPlugIn("NeufAuth");
            if (wisprAuthenticator == null)
            {
                return null;
            }

            string wisprPassword = string.Empty;
            string[] input = { normMSISDN, sim.IMSI };

            try
            {
                wisprPassword = (string)wisprAuthenticator.Execute(input, MisaliaSettings.Profile);
                logger.Log(TraceLevel.Info, "GetWisprPassword4SFR(2): IMSI = {0}; User-Name = '{1}'", sim.IMSI, userName);
            }
            catch (Exception ex)
            {
                // An exception whose message is exactly "bad password" returns null without
                // touching lastResult, and GetPassword retries. Other exceptions record
                // PlugInException.
                if (ex.Message == "bad password")
                {
                    logger.Log(TraceLevel.Warning, "GetWisprPassword4SFR(3): exit; error => bad password");
                    return null;
                }

                logger.Log(TraceLevel.Error, ex, "GetWisprPassword4SFR(4)");
                lastResult = WlanSessionResult.PlugInException;
                return null;
            }

            if (string.IsNullOrEmpty(wisprPassword))
            {
                logger.Log(TraceLevel.Error, "GetWisprPassword4SFR(5): SFR_WisprAuth password is empty!");
                lastResult = WlanSessionResult.PlugInException;
                return null;
            }

            logger.Log(TraceLevel.Verbose, "GetWisprPassword4SFR(6): exit; success;");
            return wisprPassword;
        }

        private static QualaliaPlugin GetWisprAuthPlugIn(string pluginName)
        {
            // Looks the plug-in up by name; a missing plug-in returns null and records
            // PlugInException. Activation happens only when the plug-in starts on demand and is
            // still NotActivated.
            QualaliaPlugin authPlugIn = OpcoSettings.Profile.OpcoPlugins[pluginName];
            if (authPlugIn == null)
            {
                logger.Log(TraceLevel.Error, "GetWisprAuthPlugIn(): {0} plug-in is missing", pluginName);
                lastResult = WlanSessionResult.PlugInException;
                return null;
            }
            logger.Log(TraceLevel.Info, "GetWisprAuthPlugIn(): {0} plug-in found", pluginName);

            if (authPlugIn.StartMode == L0StartPlugin.OnDemand && authPlugIn.State == L0PluginState.NotActivated)
            {
                authPlugIn.Activate();
            }
            logger.Log(TraceLevel.Info, "GetWisprAuthPlugIn(): {0} is activated", pluginName);

            return authPlugIn;
        }

        private static string GetPassword(string userName, GetPasswordDelegate getPassword)
        {
            // Calls the generator once, then retries up to ten more times, one second apart, while
            // it returns null. That is at most 11 calls and about 10 seconds of waiting before
            // null is returned.
            string password = getPassword(userName);

            // Wait the max 10 seconds if password is not generated
            for (int c = 1; password == null && c < 11; c++, password = getPassword(userName))
            {
                Thread.Sleep(1000);
            }

            return password;
        }


        internal static bool WisprLogoff()
        {
            // Public logoff entry. It reloads the profile and tries each configured logoff URL in
            // order, stopping at the first success. An exception inside a request ends the loop
            // with UnExpectedException, while other failures are logged and the next URL is tried.
            // It returns false when the list is empty or every URL fails.
            lastResult = WlanSessionResult.NoError;

            if (!IsWisprProfileValid())
            {
                return false;
            }

            if (wisprProfile.LogoffUrl.Count < 1)
            {
                lastResult = WlanSessionResult.UnExpectedException;
                logger.Log(TraceLevel.Error, "WisprLogoff(): return => " + lastResult + ": logoff URL is empty!");
                return false;
            }

            string logoffUrl;

            // Order matters here: CheckWisprLoginResult puts the latest login's logoff URL first.
            foreach (string l in wisprProfile.LogoffUrl)
            {
                logoffUrl = l;

                // The timeout comes from the profile in seconds. allowAutoRedirect keeps whatever
                // the last WisprLogin set, or false before any login.
                WisprResult wisprResult = HttpGetLogoff(logoffUrl, 1000 * wisprProfile.LogoffTimeout, wisprProfile.UserAgent);

                if (wisprResult is WisprFailure)
                {
                    WisprFailureType failureType = ((WisprFailure)wisprResult).type;
                    if (failureType == WisprFailureType.BusinessLogicException)
                    {
                        lastResult = WlanSessionResult.UnExpectedException;
                        logger.Log(TraceLevel.Error, "WisprLogoff(): return => " + lastResult);
                        return false;
                    }

                    logger.Log(TraceLevel.Warning, "WisprLogoff: WisprFailure = {0}", failureType);
                }
                else
                {
                    // Success
                    lastResult = WlanSessionResult.NoError;
                    logger.Log(TraceLevel.Info, "WisprLogoff(): return => " + lastResult);
                    return true;
                }
            }

            // When every URL has failed, lastResult holds the session result of the last request's
            // failure.
            return false;
        }
    }
}
