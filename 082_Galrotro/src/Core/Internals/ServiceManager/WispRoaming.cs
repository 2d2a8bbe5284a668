/*
 * Signs a device into a WISPr hotspot and signs it off again, keeping the outcome of the latest
 * step in a shared session result. WisprLogin picks a password generator and redirect setting from
 * the SIM's home operator id. It then reloads the profile, probes the arbitrary server to learn
 * whether a login is needed and which login URL to use, checks that URL, posts the credentials,
 * and polls while authentication is pending. Every hotspot exchange goes through the "Wispr"
 * plug-in via the Http* wrappers, which turn the plug-in's object array into a WisprSuccess or
 * WisprFailure. The authentication probe uses a raw socket bound to WlanIPv4Address instead. All
 * state is static and shared between calls, so later steps rely on fields that earlier steps
 * assigned.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.Net.Cache;
using System.Net.Sockets;
using System.Text;
using Galrotro.Base.Contracts;
using Galrotro.Core.Contracts;
using Galrotro.Core.Interfaces;
using Galrotro.DataAccessor;
using Galrotro.LogEngine;
using Galrotro.Platform;
using static Galrotro.Platform.OPCO;

namespace Galrotro.Core.Internals.ServiceManager
{
  /// <summary>
  /// Static, so every field below is shared by every caller in the process and keeps its value
  /// between logins.
  /// </summary>
  internal static class WispRoaming
  {
    /// <summary>
    /// Single logger for the class; every helper writes its traces here with the method name as
    /// prefix.
    /// </summary>
    private static readonly Logger logger =
      LoggerProvider.GetKnownLogger(KnownLoggerType.WspRmg, "*WspRmg*");

    /// <summary>
    /// Set by WisprLogin from GetNormWISPrMSISDN and may be null; GetWisprPasswordForSfr passes it
    /// to its plug-in, so it must be assigned before a password is requested.
    /// </summary>
    private static string normMSISDN = null;
    /// <summary>
    /// Assigned only by IsWisprProfileValid; LoadLoginURL, PostCredentials, DoLoginPolling and
    /// CheckWisprLoginResult dereference it, so they rely on a successful validation earlier in the
    /// same flow.
    /// </summary>
    private static WisprDef wisprProfile = null;
    /// <summary>
    /// Set by WisprLogin; supplies the user-name template and the server certificate data that
    /// IsSecure checks against.
    /// </summary>
    private static IL0OpcoWlanWispr wisprData = null;
    /// <summary>
    /// Sent as the last element of every plug-in parameter array. WisprLogin sets it per home
    /// operator, and it keeps its previous value for a WisprLogoff called on its own.
    /// </summary>
    private static bool allowAutoRedirect = false;
    /// <summary>
    /// Holds the logoff URL from the latest successful login; CheckWisprLoginResult resets it to
    /// null on any failure.
    /// </summary>
    private static string wisprLogoffUrl = null;
    /// <summary>
    /// Polling URL saved by PostCredentials when the gateway answers "pending"; DoLoginPolling
    /// reads it.
    /// </summary>
    private static string loginResultsUrl = null;

    /// <summary>
    /// Outcome of the most recent step that set it; many helpers overwrite it, so it reflects the
    /// last failing or succeeding stage and not only the final answer.
    /// </summary>
    private static WlanSessionResult lastResult = WlanSessionResult.LoginFailedUnknown;
    /// <summary>
    /// Password generators, chosen per home operator id in WisprLogin and passed to GetPassword.
    /// </summary>
    private static GetPasswordDelegate GetPasswordUK =
      new GetPasswordDelegate(GetWisprPasswordForUk);
    private static GetPasswordDelegate GetPasswordSFR =
      new GetPasswordDelegate(GetWisprPasswordForSfr);

    /// <summary>
    /// Members take their numeric values from declaration order, and the first element of a plug-in
    /// result is cast to this type. Reordering members would change how every plug-in result is
    /// read.
    /// </summary>
    private enum ActionPhase
    {
      Success,
      ParsingParameters,
      AcquiringHttpResponse,
      ExtractingHttpResponseMessageBody,
      ExtractingWisprXmlElement,
      ParsingWisprXmlElement
    }

    /// <summary>
    /// Sent as the first element of each plug-in parameter array to say which exchange to perform;
    /// the same ordering concern applies as for ActionPhase.
    /// </summary>
    private enum ActionType
    {
      None,
      HttpGetArbitrary,
      HttpPostCredentials,
      HttpGetPolling,
      HttpGetLogoff
    }

    /// <summary>
    /// Internal outcome of the login steps, which WisprLogin turns into its bool result.
    /// </summary>
    private enum WisprReturnCode
    {
      None,
      AlreadyAuthenticated,
      GetLoginUrlSuccess,
      LoginSucceeded,
      AuthenticationPending,
      MissingXml,
      Error
    }

    /// <summary>
    /// Signature shared by both password generators; a null return means no password, and
    /// GetPassword retries on it.
    /// </summary>
    private delegate string GetPasswordDelegate(string userName, IL2CoreSimInfo currentSim);

    /// <summary>
    /// Not a WISPr code: the plug-in's marker for a missing XML element. It is mapped in
    /// ConvertResponseCodeToSessionResult alongside the real codes and compared against in
    /// PopulateWisprFailure.
    /// </summary>
    private const int MISSING_WISPR_XML_ELEMENT = 1;
    /// <summary>
    /// Response codes of the WISPr protocol as returned by the plug-in in result element 1.
    /// </summary>
    private const int RESPONSE_CODE_NO_ERROR = 0;
    private const int RESPONSE_CODE_LOGIN_SUCCEEDED = 50;
    private const int RESPONSE_CODE_LOGIN_FAILED = 100;
    private const int RESPONSE_CODE_RADIUS_SERVER_ERROR_OR_TIMEOUT = 102;
    private const int RESPONSE_CODE_NETWORK_ADMINISTRATOR_ERROR = 105;
    private const int RESPONSE_CODE_LOGOFF_SUCCEEDED = 150;
    private const int RESPONSE_CODE_AUTHENTICATION_PENDING = 201;
    private const int RESPONSE_CODE_ACCESS_GATEWAY_INTERNAL_ERROR = 255;
    /// <summary>
    /// Compared with IL2CoreSimInfo.HomeOperatorId to pick MSISDN normalization, password generator
    /// and redirect setting; any other id is not supported.
    /// </summary>
    private const string HomeOpId_UK = "23415";
    private const string HomeOpId_SFR = "20810";

    /// <summary>
    /// Lets callers read why WisprLogin or WisprLogoff returned false, and reset the value between
    /// attempts.
    /// </summary>
    internal static WlanSessionResult LastResult
    {
      get { return lastResult; }
      set { lastResult = value; }
    }

    /// <summary>
    /// Local interface address the authentication probe binds to; it must be set before SocHttpGet
    /// runs, because IPEndPoint rejects a null address with ArgumentNullException.
    /// </summary>
    internal static IPAddress WlanIPv4Address { private get; set; }

    /// <summary>
    /// Simple socket connect with logging.
    /// </summary>
    private static bool SocConnect(Socket soc, IPEndPoint hostEndPoint)
    {
      // Any connect exception is logged and turned into false, so callers only see a bool.
      try
      {
        soc.Connect(hostEndPoint);
      }
      catch (Exception ex)
      {
        logger.Log(TraceLevel.Error, "SocConnect(): return => {0}", ex.ToString());
        return false;
      }

      // Extra guard: a socket that returned from Connect without being connected also counts as
      // failure.
      if (!soc.Connected)
      {
        logger.Log(TraceLevel.Error, "SocConnect(): return => error: connect failed!");
        return false;
      }

      logger.Log(TraceLevel.Info, "SocConnect(): return => success");
      return true;
    }

    /// <summary>
    /// Simple socket send with logging.
    /// </summary>
    private static bool SocSend(Socket soc, string httpRequest)
    {
      try
      {
        // Encoding.ASCII replaces any non-ASCII character with '?', so the request is only valid
        // for ASCII URLs and user agents.
        Byte[] bytesSent = Encoding.ASCII.GetBytes(httpRequest);
        // DontRoute asks the stack to send without consulting routing tables, keeping the probe on
        // the directly attached network.
        soc.Send(bytesSent, bytesSent.Length, SocketFlags.DontRoute);
      }
      catch (Exception ex)
      {
        logger.Log(TraceLevel.Error, "SocSend(): return => {0}", ex.ToString());
        return false;
      }

      logger.Log(TraceLevel.Info, "SocSend(): return => success: {0}", httpRequest);
      return true;
    }

    /// <summary>
    /// Simple socket receive and save to stream with logging.
    /// </summary>
    private static string SocGetResponse(Socket soc)
    {
      // Reads until Receive returns 0, which happens when the server closes the connection as the
      // request's "Connection: close" asks.
      string httpResponse;

      try
      {
        byte[] recv = new byte[256];
        // Reads in 256-byte chunks; a 600-byte reply arrives as 256, 256 and 88 bytes followed by
        // a 0-byte read that ends the loop.
        int bytes = soc.Receive(recv, recv.Length, SocketFlags.None);
        httpResponse = Encoding.ASCII.GetString(recv, 0, bytes);

        while (bytes > 0)
        {
          bytes = soc.Receive(recv, recv.Length, SocketFlags.None);
          httpResponse += Encoding.ASCII.GetString(recv, 0, bytes);
        }
      }
      catch (Exception ex)
      {
        // A receive timeout throws here, and everything read so far is dropped in favour of an
        // empty string, which IsWISPrAuthenticated treats as "not authenticated".
        logger.Log(TraceLevel.Error, "SocGetResponse(): return => {0}", ex.ToString());
        return String.Empty;
      }

      logger.Log(TraceLevel.Info, "SocGetResponse(): return => success");
      return httpResponse;
    }


    /// <summary>
    /// Helper. Create HTTP-Request-Message.
    /// </summary>
    private static string GetHttpRequest(Uri uri, string userAgent)
    {
      string strRequest = "GET " + uri.PathAndQuery + " HTTP/1.1\r\n" +
          "Host: " + uri.Host + ":" + uri.Port.ToString() + "\r\n" +
          "Accept: */*\r\n" +
          "User-Agent: " + userAgent + "\r\n" +
          "Connection: close\r\n\r\n";
      return strRequest;
    }

    /// <summary>
    /// Helper. Resolves a URL connecting to the remote host and returns the IPv4 address of this host.
    /// </summary>
    private static IPAddress GetIpv4AddressUrl(string urlString)
    {
      // Uri throws on a malformed string, and that exception reaches the caller.
      var uri = new Uri(urlString);
      if (uri == null)
      {
        return null;
      }
      return GetIpv4AddressHost(uri.Host);
    }

    /// <summary>
    /// Helper. Resolves a hostname and returns the IPv4 address of this host.
    /// </summary>
    private static IPAddress GetIpv4AddressHost(string host)
    {
      // Tries Dns.GetHostEntry first and falls back to Dns.GetHostAddresses only when the first
      // call threw; both failures only produce warnings until the final check.
      string errMssg = "GetIpv4AddressHost(" + host + "):";
      IPAddress[] addressList = null;
      try
      {
        IPHostEntry ipHostEntry = Dns.GetHostEntry(host);
        addressList = ipHostEntry.AddressList;
      }
      catch (Exception ex)
      {
        logger.Log(TraceLevel.Warning, errMssg + "GetHostEntry => " + ex.ToString());
      }

      if (addressList == null)
      {
        try
        {
          addressList = Dns.GetHostAddresses(host);
        }
        catch (Exception ex)
        {
          logger.Log(TraceLevel.Warning, errMssg + "GetHostAddresses => " + ex.ToString());
        }
      }

      // Both lookups threw, so there is nothing to scan.
      if (addressList == null)
      {
        logger.Log(TraceLevel.Error, "GetIpv4AddressHost: GetHostEntry and GetHostAddresses did not resolve \"" + host + "\". Check exceptions above");
        return null;
      }

      // take the first ip4 address
      for (var i = 0; i < addressList.Length; i++)
      {
        // IPv6 entries are skipped, so a host that resolves only to IPv6 yields null.
        IPAddress ip = addressList[i];
        if (ip.AddressFamily == AddressFamily.InterNetwork)
        {
          return ip;
        }
      }
      return null;
    }

    /// <summary>
    /// Helper. Custom HTTP-Get with sockets to retrieve socket errors.
    /// </summary>
    private static string SocHttpGet(string urlString, int timeoutMilliseconds, string userAgent)
    {
      // Uses a raw socket instead of HttpWebRequest so that socket-level errors surface in the log
      // and the probe leaves through the WLAN interface chosen by WlanIPv4Address.
      Uri uri = new Uri(urlString);
      string httpRequest = GetHttpRequest(uri, userAgent);
      string httpResponse = null;

      using (WebClient wc = new WebClient())
      {
        Byte[] buffRequest = Encoding.ASCII.GetBytes(httpRequest);
        int loop = 0;

        // Retries resolution once a second, up to 30 more times, so an unresolved or rejected
        // address can delay the result by about 30 seconds before null is returned.
        IPAddress ipv4Address = GetIpv4AddressHost(uri.Host);
        bool isIPv4Address = IsIP4AddressValid(ipv4Address);
        while (!isIPv4Address && loop < 30)
        {
          LoggerProvider.LogStatus("Error: attempt to get Host address failed!!!");
          ipv4Address = GetIpv4AddressHost(uri.Host);
          isIPv4Address = IsIP4AddressValid(ipv4Address);
          loop++;
          System.Threading.Thread.Sleep(1000);
        }

        if (!isIPv4Address)
        {
          logger.Log(TraceLevel.Error, "SocHttpGet(): return => error: ipv4EndPoint not valid!");
          return null;
        }

        // Connects to the resolved IPv4 address on the URL's port, 80 or 443 by default for http
        // or https.
        IPEndPoint ipv4EndPoint = new IPEndPoint(ipv4Address, uri.Port);
        // Port 0 lets the operating system pick a free local port on the WLAN address.
        IPEndPoint ipv4ListeningEndPoint = new IPEndPoint(WlanIPv4Address, 0);

        Socket soc = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
        soc.Bind(ipv4ListeningEndPoint);
        // ReceiveTimeout applies to each Receive call, in milliseconds; a value of 0 means no
        // timeout.
        soc.ReceiveTimeout = timeoutMilliseconds;

        // Connect
        if (!SocConnect(soc, ipv4EndPoint))
        {
          // httpResponse is still null here, so a connect or send failure returns null.
          return httpResponse;
        }

        // Send
        if (!SocSend(soc, httpRequest))
        {
          return httpResponse;
        }

        // Receive
        httpResponse = SocGetResponse(soc);
        // Shutdown before Close finishes both directions of the connection after the full response
        // was read.
        soc.Shutdown(SocketShutdown.Both);
        soc.Close();

        logger.Log(TraceLevel.Info, "SocHttpGet(): return => success");
        return httpResponse;
      }
    }

    /// <summary>
    /// Helper
    /// </summary>
    private static bool? IsWISPrAuthenticated(IL2CoreSimInfo currentSim, string urlString, int timeoutMilliseconds, string userAgent)
    {
      // Tri-state result: null means no probe for this operator, false means login needed, true
      // means traffic already passes. LoadLoginURL only acts on true.
      if (currentSim.HomeOperatorId != HomeOpId_UK)
      {
        logger.Log(TraceLevel.Info, "IsWISPrAuthenticated(): return => null; HomeOpId != HomeOpId_UK");
        return null;
      }

      string httpResponse = SocHttpGet(urlString, timeoutMilliseconds, userAgent);

      // No data, a connect failure or a receive timeout all count as not authenticated.
      if (String.IsNullOrEmpty(httpResponse))
      {
        logger.Log(TraceLevel.Info, "IsWISPrAuthenticated(): return => false; httpResponse == null");
        return false;
      }

      string redirectUrl = GetHeader(httpResponse, "Location");
      if (redirectUrl != null)
      {
        logger.Log(TraceLevel.Info, "IsWISPrAuthenticated(): Header.Location = {0}", redirectUrl);
        logger.Log(TraceLevel.Info, "IsWISPrAuthenticated(): Http-Response(redirect) => {0}", httpResponse);
        logger.Log(TraceLevel.Info, "IsWISPrAuthenticated(): return => false");
        return false;
      }

      // A reply without redirect means the arbitrary server was reached directly.
      logger.Log(TraceLevel.Info, "IsWISPrAuthenticated(): return => true");
      return true;
    }

    /// <summary>
    /// Case-sensitive ordinal search for the first occurrence of the name anywhere in the text,
    /// headers or body, then takes everything up to the next CRLF.
    /// </summary>
    private static string GetHeader(string httpResponse, string headerName)
    {
      string headerValue = null;
      if (String.IsNullOrEmpty(httpResponse))
      {
        return headerValue;
      }

      int addrIdxS = httpResponse.IndexOf(headerName, StringComparison.Ordinal);
      if (addrIdxS == -1)
      {
        return headerValue;
      }
      // Skips past the name so the value starts at the separator.
      addrIdxS += headerName.Length;

      int addrIdxE = httpResponse.IndexOf("\r\n", addrIdxS, StringComparison.Ordinal);
      if (addrIdxE == -1)
      {
        return headerValue;
      }

      char[] trimChars = { ':', ' ' };

      headerValue = httpResponse.Substring(addrIdxS, addrIdxE - addrIdxS).Trim(trimChars);
      return headerValue;
    }

    /// <summary>
    /// Called by every Http* wrapper once the plug-in reached the Success phase, so lastResult
    /// records the response code even for successful answers.
    /// </summary>
    private static void SetUpLastResult(int responseCode)
    {
      lastResult = ConvertResponseCodeToSessionResult(responseCode);
    }

    /// <summary>
    /// Code 0 maps to Unknown, the plug-in marker 1 to WisprMissingXml, and any code not listed,
    /// e.g. 130, to LoginFailedUnknown.
    /// </summary>
    private static WlanSessionResult ConvertResponseCodeToSessionResult(int responseCode)
    {
      switch (responseCode)
      {
        case RESPONSE_CODE_NO_ERROR:
          return WlanSessionResult.Unknown;
        case MISSING_WISPR_XML_ELEMENT:
          return WlanSessionResult.WisprMissingXml;
        case RESPONSE_CODE_LOGIN_SUCCEEDED:
          return WlanSessionResult.LoginSucceeded;
        case RESPONSE_CODE_LOGIN_FAILED:
          return WlanSessionResult.LoginFailedUser;
        case RESPONSE_CODE_RADIUS_SERVER_ERROR_OR_TIMEOUT:
          return WlanSessionResult.LoginFailedRadius;
        case RESPONSE_CODE_NETWORK_ADMINISTRATOR_ERROR:
          return WlanSessionResult.LoginFailedNetworkAdmin;
        case RESPONSE_CODE_LOGOFF_SUCCEEDED:
          return WlanSessionResult.Disconnected;
        case RESPONSE_CODE_AUTHENTICATION_PENDING:
          return WlanSessionResult.LoginFailedPending;
        case RESPONSE_CODE_ACCESS_GATEWAY_INTERNAL_ERROR:
          return WlanSessionResult.LoginFailedGateway;
        default:
          return WlanSessionResult.LoginFailedUnknown;
      }
    }

    #region Plug-In-interface

    /// <summary>
    /// Used by every Http* wrapper's catch, which covers both plug-in exceptions and bad casts of
    /// the result array, so a plug-in returning an unexpected layout ends up as
    /// BusinessLogicException.
    /// </summary>
    private static WisprResult GetSetUpWisprFailure4Exception(string functionName, Exception ex)
    {
      var failure = new WisprFailure
      {
        type = WisprFailureType.BusinessLogicException,
        exception = ex
      };

      logger.Log(TraceLevel.Error, ex, functionName);
      lastResult = WlanSessionResult.LoginFailedBusinessLogic;
      return failure;
    }

    /// <summary>
    /// The plug-in result is expected as [phase, responseCode, loginUrl]. Only code 0 counts as
    /// success, carrying the login URL from element 2.
    /// </summary>
    private static WisprResult HttpGetArbitrary(string arbitraryUrl, int timeoutMilliseconds, string userAgent)
    {
      try
      {
        var result = (object[])LoadAndExecuteWisprPlugin
          (new object[] { ActionType.HttpGetArbitrary, arbitraryUrl, timeoutMilliseconds, userAgent, allowAutoRedirect });

        // A null or empty result means the plug-in produced nothing usable, which is reported as
        // PlugInException.
        if ((result == null) || (result.Length < 1))
        {
          var failure = GetPlugInExecuteFailure();
          return failure;
        }

        // Any phase other than Success means the plug-in stopped early; element 1 then holds an
        // exception or an XML marker instead of a response code.
        var actionPhase = (ActionPhase)result[0];
        if (actionPhase != ActionPhase.Success)
        {
          var failure = PopulateWisprFailure(actionPhase, result);
          return failure;
        }

        var responseCode = (int)result[1];
        SetUpLastResult(responseCode);

        var success = new WisprSuccess();
        var fail = new WisprFailure();

        switch (responseCode)
        {
          case RESPONSE_CODE_NO_ERROR:
            success.type = WisprSuccessType.NoError;
            success.url = (string)result[2];
            return success;
          case RESPONSE_CODE_NETWORK_ADMINISTRATOR_ERROR:
            fail.type = WisprFailureType.NetworkAdministratorError;
            return fail;
          case RESPONSE_CODE_ACCESS_GATEWAY_INTERNAL_ERROR:
            fail.type = WisprFailureType.AccessGatewayInternalError;
            return fail;
          default:
            fail.type = WisprFailureType.UnknownResponseCode;
            fail.responseCode = responseCode;
            return fail;
        }
      }
      catch (Exception ex)
      {
        var failure = GetSetUpWisprFailure4Exception("HttpGetArbitrary()", ex);
        return failure;
      }
    }

    /// <summary>
    /// Parameter order in the array must match what the plug-in reads: action, URL, timeout, user
    /// name, password, originating server, user agent, redirect flag.
    /// </summary>
    private static WisprResult HttpPostCredentials(string credentialsUrl, int timeoutMilliseconds, string credentialsUsername,
      string credentialsPassword, string credentialsOriginatingServer, string userAgent)
    {
      try
      {
        var result = (object[])LoadAndExecuteWisprPlugin
          (new object[] { ActionType.HttpPostCredentials, credentialsUrl, timeoutMilliseconds, credentialsUsername,
                          credentialsPassword, credentialsOriginatingServer, userAgent, allowAutoRedirect });

        if ((result == null) || (result.Length < 1))
        {
          var failure = GetPlugInExecuteFailure();
          return failure;
        }

        var actionPhase = (ActionPhase)result[0];
        if (actionPhase != ActionPhase.Success)
        {
          var failure = PopulateWisprFailure(actionPhase, result);
          return failure;
        }

        var responseCode = (int)result[1];
        SetUpLastResult(responseCode);

        var success = new WisprSuccess();
        var fail = new WisprFailure();

        switch (responseCode)
        {
          // Pending: element 2 holds the polling URL that PostCredentials keeps in
          // loginResultsUrl.
          case RESPONSE_CODE_AUTHENTICATION_PENDING:
            success.type = WisprSuccessType.AuthenticationPending;
            success.url = (string)result[2];
            return success;
          // Success: element 3 holds the URL that CheckWisprLoginResult stores as the logoff URL.
          case RESPONSE_CODE_LOGIN_SUCCEEDED:
            success.type = WisprSuccessType.LoginSucceeded;
            success.url = (string)result[3];
            return success;
          case RESPONSE_CODE_LOGIN_FAILED:
            fail.type = WisprFailureType.LoginFailed;
            // Element 5 carries the gateway's message for a rejected login, which is only logged.
            logger.Log(TraceLevel.Error, "HttpPostCredentials(): {0}", (string)result[5]);
            return fail;
          case RESPONSE_CODE_RADIUS_SERVER_ERROR_OR_TIMEOUT:
            fail.type = WisprFailureType.RadiusServerErrorOrTimeout;
            return fail;
          case RESPONSE_CODE_ACCESS_GATEWAY_INTERNAL_ERROR:
            fail.type = WisprFailureType.AccessGatewayInternalError;
            return fail;
          default:
            fail.type = WisprFailureType.UnknownResponseCode;
            fail.responseCode = responseCode;
            return fail;
        }
      }
      catch (Exception ex)
      {
        var failure = GetSetUpWisprFailure4Exception("HttpPostCredentials()", ex);
        return failure;
      }
    }

    /// <summary>
    /// The polling result layout differs from the post result: the delay sits in element 3 and the
    /// success URL in element 2.
    /// </summary>
    private static WisprResult HttpGetPolling(string pollingUrl, int timeoutMilliseconds, string userAgent)
    {
      try
      {
        var result = (object[])LoadAndExecuteWisprPlugin
         (new object[] { ActionType.HttpGetPolling, pollingUrl, timeoutMilliseconds, userAgent, allowAutoRedirect });

        if ((result == null) || (result.Length < 1))
        {
          var failure = GetPlugInExecuteFailure();
          return failure;
        }

        var actionPhase = (ActionPhase)result[0];
        if (actionPhase != ActionPhase.Success)
        {
          var failure = PopulateWisprFailure(actionPhase, result);
          return failure;
        }

        var responseCode = (int)result[1];
        SetUpLastResult(responseCode);

        var success = new WisprSuccess();
        var fail = new WisprFailure();

        switch (responseCode)
        {
          case RESPONSE_CODE_AUTHENTICATION_PENDING:
            success.type = WisprSuccessType.AuthenticationPending;
            // Delay in seconds before the next poll; DoLoginPolling multiplies it by 1000.
            success.number = (int)result[3];
            return success;
          case RESPONSE_CODE_LOGIN_SUCCEEDED:
            success.type = WisprSuccessType.LoginSucceeded;
            success.url = (string)result[2];
            return success;
          case RESPONSE_CODE_LOGIN_FAILED:
            fail.type = WisprFailureType.LoginFailed;
            return fail;
          case RESPONSE_CODE_RADIUS_SERVER_ERROR_OR_TIMEOUT:
            fail.type = WisprFailureType.RadiusServerErrorOrTimeout;
            return fail;
          case RESPONSE_CODE_ACCESS_GATEWAY_INTERNAL_ERROR:
            fail.type = WisprFailureType.AccessGatewayInternalError;
            return fail;
          default:
            fail.type = WisprFailureType.UnknownResponseCode;
            fail.responseCode = responseCode;
            return fail;
        }
      }
      catch (Exception ex)
      {
        var failure = GetSetUpWisprFailure4Exception("HttpGetPolling()", ex);
        return failure;
      }
    }

    /// <summary>
    /// Only code 150 counts as success; the result carries no URL.
    /// </summary>
    private static WisprResult HttpGetLogoff(string logoffUrl, int timeoutMilliseconds, string userAgent)
    {
      try
      {
        var result = (object[])LoadAndExecuteWisprPlugin
         (new object[] { ActionType.HttpGetLogoff, logoffUrl, timeoutMilliseconds, userAgent, allowAutoRedirect });

        if ((result == null) || (result.Length < 1))
        {
          var failure = GetPlugInExecuteFailure();
          return failure;
        }

        var actionPhase = (ActionPhase)result[0];
        if (actionPhase != ActionPhase.Success)
        {
          var failure = PopulateWisprFailure(actionPhase, result);
          return failure;
        }

        var responseCode = (int)result[1];
        SetUpLastResult(responseCode);

        var success = new WisprSuccess();
        var fail = new WisprFailure();

        switch (responseCode)
        {
          case RESPONSE_CODE_LOGOFF_SUCCEEDED:
            success.type = WisprSuccessType.LogoffSucceeded;
            return success;
          case RESPONSE_CODE_ACCESS_GATEWAY_INTERNAL_ERROR:
            fail.type = WisprFailureType.AccessGatewayInternalError;
            return fail;
          default:
            fail.type = WisprFailureType.UnknownResponseCode;
            fail.responseCode = responseCode;
            return fail;
        }
      }
      catch (Exception ex)
      {
        var failure = GetSetUpWisprFailure4Exception("HttpGetLogoff()", ex);
        return failure;
      }
    }

    /// <summary>
    /// Shared by all Http* wrappers when the plug-in returned null or an empty array.
    /// </summary>
    private static WisprFailure GetPlugInExecuteFailure()
    {
      logger.Log(TraceLevel.Error, "LoadAndExecuteWisprPlugin(): result.Length < 1");
      var failure = new WisprFailure();
      failure.type = WisprFailureType.PlugInException;
      lastResult = WlanSessionResult.LoginFailedPlugIn;
      return failure;
    }

    /// <summary>
    /// Looks up the "Wispr" plug-in in the operator profile, activates an on-demand plug-in when
    /// needed, and refuses to run one that is still inactive. The thrown exceptions are caught by
    /// the calling Http* wrapper.
    /// </summary>
    private static object LoadAndExecuteWisprPlugin(object param)
    {
      QualaliaPlugin plugin = OpcoSettings.Profile.OpcoPlugins["Wispr"];

      if (plugin == null)
      {
        logger.Log(TraceLevel.Error, "LoadAndExecuteWisprPlugin(): Error; plugin = null");
        throw new Exception("Wispr plug-in does not exist");
      }

      // Any on-demand plug-in that is not active is activated, whatever its state; the check below
      // catches activations that did not succeed.
      if (plugin.StartMode == L0StartPlugin.OnDemand)
      {
        if (plugin.State != L0PluginState.Active)
        {
          plugin.Activate();
        }
      }

      if (plugin.State != L0PluginState.Active)
      {
        logger.Log(TraceLevel.Error, "LoadAndExecuteWisprPlugin(): Error; plugin.State = {0}", plugin.State);
        throw new Exception("Wispr plug-in not active");
      }

      // The profile from MisaliaSettings is passed along with the parameter array on every call.
      var result = plugin.Execute(param, MisaliaSettings.Profile);

      return result;
    }

    /// <summary>
    /// Builds the failure for a plug-in that stopped before Success. Element 1 holds an exception
    /// or an int marker, and for the XML phases element 2 holds the message body for diagnosis.
    /// </summary>
    private static WisprFailure PopulateWisprFailure(ActionPhase actionPhase, object[] wisprResult)
    {
      var failure = new WisprFailure();

      switch (actionPhase)
      {
        case ActionPhase.ParsingParameters:
          failure.type = WisprFailureType.ParameterException;
          failure.exception = (Exception)wisprResult[1];
          lastResult = WlanSessionResult.LoginFailedPlugInParameters;
          break;
        case ActionPhase.AcquiringHttpResponse:
          failure.type = WisprFailureType.HttpException;
          failure.exception = (Exception)wisprResult[1];
          lastResult = WlanSessionResult.LoginFailedPlugInHttp;
          break;
        case ActionPhase.ExtractingHttpResponseMessageBody:
          failure.type = WisprFailureType.MessageBodyException;
          failure.exception = (Exception)wisprResult[1];
          lastResult = WlanSessionResult.LoginFailedPlugInMessage;
          break;
        case ActionPhase.ExtractingWisprXmlElement:
          // Element 1 is either an exception or an int; 1 means the WISPr element was absent and
          // any other int means it was malformed.
          failure.messageBody = (string)wisprResult[2];
          if (wisprResult[1] is Exception)
          {
            failure.type = WisprFailureType.XmlException;
            failure.exception = (Exception)wisprResult[1];
            lastResult = WlanSessionResult.LoginFailedPlugInXmlException;
          }
          else
          {
            var xmlResult = (int)wisprResult[1];
            if (xmlResult == MISSING_WISPR_XML_ELEMENT)
            {
              failure.type = WisprFailureType.MissingXml;
              lastResult = WlanSessionResult.WisprMissingXml;
            }
            else
            {
              failure.type = WisprFailureType.MalformedXml;
              lastResult = WlanSessionResult.LoginFailedPlugInXmlMalformed;
            }
          }
          break;
        case ActionPhase.ParsingWisprXmlElement:
          failure.messageBody = (string)wisprResult[2];
          if (wisprResult[1] is Exception)
          {
            failure.type = WisprFailureType.XmlException;
            failure.exception = (Exception)wisprResult[1];
            lastResult = WlanSessionResult.LoginFailedPlugInXmlException;
          }
          else
          {
            failure.type = WisprFailureType.MalformedXml;
            lastResult = WlanSessionResult.LoginFailedPlugInXmlMalformed;
          }
          break;
        // Success or an unlisted phase gets here; the exception reaches the wrapper's catch, which
        // then overwrites lastResult with LoginFailedBusinessLogic.
        default:
          lastResult = WlanSessionResult.LoginFailedUnknown;
          throw new ArgumentOutOfRangeException(
            string.Format("actionPhase={0}", actionPhase));
      }

      logger.Log(TraceLevel.Warning, "PopulateWisprFailure(): {0}", failure.ToString());
      return failure;
    }
    #endregion Plug-In-interface

    /// <summary>
    /// Helper
    /// </summary>
    private static string GetNormWISPrMSISDN(IL2CoreSimInfo currentSim)
    {
      // Use international format
      string normedMsisdn = Tools.GetInternationalPhoneNumber(currentSim.Msisdn,
        OpcoSettings.Profile.OpcoData.SmscPhonePrefix, OpcoSettings.Profile.OpcoData.SmscTrunkPrefix);

      // Position of the first "44", used only by the HomeOpId_UK branch.
      int idx = 0;

      string homeOpId = currentSim.HomeOperatorId;
      switch (homeOpId)
      {
        case HomeOpId_UK:

          // The first "44" must start within the first three characters; "+44123" gives index 1
          // and becomes "44123", while "0044123" gives index 2 and becomes "44123". A later match
          // or none yields null.
          idx = normedMsisdn.IndexOf("44", StringComparison.Ordinal);
          if ((idx > 2) || (idx == -1))
          {
            return null;
          }

          normedMsisdn = normedMsisdn.Remove(0, idx);

          return normedMsisdn;

        case HomeOpId_SFR:

          // Strips "+33" or "0033" and then ensures a leading 0, so "+33123" becomes "123" and
          // then "0123"; a number already starting with 0 is left as is.
          if (normedMsisdn.StartsWith("+33", StringComparison.Ordinal))
          {
            normedMsisdn = normedMsisdn.Remove(0, 3);
          }
          else if (normedMsisdn.StartsWith("0033", StringComparison.Ordinal))
          {
            normedMsisdn = normedMsisdn.Remove(0, 4);
          }

          if (!normedMsisdn.StartsWith("0", StringComparison.Ordinal))
          {
            normedMsisdn = string.Format("0{0}", normedMsisdn);
          }

          return normedMsisdn;

        default:
          logger.Log(TraceLevel.Warning, "GetNormWISPrMSISDN(): HomeOpId({0}) not supported!", homeOpId);
          return null;
      }
    }

    /// <summary>
    /// Entry point for a login; returns true once the hotspot accepts the session or is already
    /// open, and false otherwise, with LastResult giving the reason.
    /// </summary>
    internal static bool WisprLogin(IL0OpcoWlanWispr myData, IL2CoreSimInfo currentSim)
    {
      wisprData = myData;
      // May be null; string.Replace with a null replacement removes the "%MSISDN%" placeholder
      // from the login template instead of failing.
      normMSISDN = GetNormWISPrMSISDN(currentSim);

      string userName = wisprData.Login.Replace("%MSISDN%", normMSISDN);

      LoggerProvider.LogStatus("OK: MSISDN formatted");

      string homeOpId = currentSim.HomeOperatorId;
      switch (homeOpId)
      {
        case HomeOpId_UK:
          // Must be set before the private WisprLogin runs, because every plug-in call in that
          // flow carries this flag.
          allowAutoRedirect = true;
          return WisprLogin(userName, currentSim, GetPasswordUK);

        case HomeOpId_SFR:
          allowAutoRedirect = false;
          return WisprLogin(userName, currentSim, GetPasswordSFR);

        default:
          logger.Log(TraceLevel.Warning, "WisprLogin(): HomeOpId({0}) not supported!", homeOpId);
          return false;
      }
    }

    /// <summary>
    /// Runs the login stages in a fixed order; each stage either ends the login or hands its result
    /// to the next.
    /// </summary>
    private static bool WisprLogin(string userName, IL2CoreSimInfo currentSim, GetPasswordDelegate getPassword)
    {
      var policy = new HttpRequestCachePolicy(HttpRequestCacheLevel.BypassCache);
      // HttpWebRequest.DefaultCachePolicy is process-wide, so bypassing the cache here also
      // affects every later HttpWebRequest in the application.
      HttpWebRequest.DefaultCachePolicy = policy;

      // Generated before the profile is validated, so a missing password plug-in fails before any
      // network traffic.
      string password = GetPassword(userName, currentSim, getPassword);
      if (password == null)
      {
        LoggerProvider.LogStatus("Error: Password not generated");
        return false;
      }
      LoggerProvider.LogStatus("OK: Password generated");

      // Also assigns wisprProfile, which every later stage reads.
      if (!IsWisprProfileValid())
      {
        LoggerProvider.LogStatus("Error: WISPr profile is not valid!!!");
        return false;
      }
      LoggerProvider.LogStatus("OK: WISPr profile is valid");

      string loginUrl = string.Empty;

      // Returns AlreadyAuthenticated, Error or GetLoginUrlSuccess; only the last fills loginUrl.
      WisprReturnCode retVal = LoadLoginURL(currentSim, ref loginUrl);
      if (retVal == WisprReturnCode.AlreadyAuthenticated)
      {
        LoggerProvider.LogStatus("OK: WISPr already authenticated");
        return true;
      }
      if (retVal == WisprReturnCode.Error)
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

      // Pending falls through to polling, which uses loginResultsUrl saved by PostCredentials.
      retVal = PostCredentials(loginUrl, userName, password);
      if (retVal == WisprReturnCode.LoginSucceeded)
      {
        return true;
      }
      if (retVal == WisprReturnCode.Error)
      {
        return false;
      }

      return (DoLoginPolling());
    }

    /// <summary>
    /// Reloads the profile from settings on every call, so a login or logoff always uses the
    /// current configuration and replaces the shared field.
    /// </summary>
    private static bool IsWisprProfileValid()
    {
      wisprProfile = OpcoSettings.Profile.AlwaysBestConnected.Wispr;
      if (wisprProfile == null)
      {
        logger.Log(TraceLevel.Error, "IsWisprProfileValid()= false;  wisprProfile == null");
        lastResult = WlanSessionResult.LoginFailedProfileNotFound;
        return false;
      }

      // A profile without an algorithm counts as unusable for WISPr.
      if (wisprProfile.Algorithm == L0WisprAlgorithm.None)
      {
        logger.Log(TraceLevel.Warning,
          "IsWisprProfileValid()= false;  Algorithm == None");
        lastResult = WlanSessionResult.LoginFailedAlgorithmNone;
        return false;
      }

      logger.Log(TraceLevel.Info,
        "IsWisprProfileValid()= true {0}", wisprProfile);
      return true;
    }

    /// <summary>
    /// Resolves the URL's host and reports through ipv4 the address it found, even when that
    /// address is rejected.
    /// </summary>
    private static bool IsUrlIpv4AddressValid(string strURL, ref IPAddress ipv4)
    {
      ipv4 = GetIpv4AddressUrl(strURL);
      return IsIP4AddressValid(ipv4);
    }

    private static bool IsIP4AddressValid(IPAddress ipv4)
    {
      if (ipv4 == null)
      {
        return false;
      }

      if (ipv4.ToString() == "192.168.9.1")
      {
        return false;
      }
      if (ipv4.Equals(IPAddress.Any))
      {
        return false;
      }
      if (ipv4.Equals(IPAddress.Broadcast))
      {
        return false;
      }
      if (ipv4.Equals(IPAddress.Loopback))
      {
        return false;
      }
      if (ipv4.Equals(IPAddress.None))
      {
        return false;
      }

      return true;
    }

    /// <summary>
    /// Retries resolution of the URL's host up to maxLoop times, a second apart, so IsSecure's
    /// value of 20 can wait about 20 seconds.
    /// </summary>
    private static bool IsUrlIpv4AddressValid(string urlString, int maxLoop)
    {
      // An empty host makes Dns.GetHostEntry resolve the local machine, so this starts with a
      // local IPv4 address that is only logged and then replaced by the loop.
      IPAddress ipv4Address = GetIpv4AddressHost(String.Empty);

      logger.Log(TraceLevel.Info,
        "IsUrlIpv4AddressValid(): return => null: Dns.Host => {0}", ipv4Address.ToString());

      for (int i = 0; i < maxLoop; i++)
      {
        if (IsUrlIpv4AddressValid(urlString, ref ipv4Address))
        {
          logger.Log(TraceLevel.Info,
            "IsUrlIpv4AddressValid(): return => true: {0} => {1}", urlString, ipv4Address.ToString());
          return true;
        }
        System.Threading.Thread.Sleep(1000);
      }

      logger.Log(TraceLevel.Warning,
        "IsUrlIpv4AddressValid(): return => false: {0} => 192.168.9.1", urlString);
      return false;
    }

    /// <summary>
    /// Finds the login URL by probing the arbitrary server from the profile. On success loginUrl is
    /// filled; otherwise it is left unchanged.
    /// </summary>
    private static WisprReturnCode LoadLoginURL(IL2CoreSimInfo currentSim, ref string loginUrl)
    {
      string uriArbitraryString = wisprProfile.Arbitrary.Server;
      // Latency is in seconds; a latency of 5 gives a 5000 ms timeout for both the socket probe
      // and the plug-in call.
      var timeoutMilliseconds = 1000 * wisprProfile.Arbitrary.Latency;
      var userAgent = wisprProfile.UserAgent;

      LoggerProvider.LogStatus("START: loading login-URL");

      logger.Log(TraceLevel.Info,
        "LoadLoginURL(): Server {0}; Latency {1} UserAgen {2}", uriArbitraryString, timeoutMilliseconds, userAgent);

      // null and false are treated alike here: both fall through to the plug-in probe.
      bool? wisprAuthenticated
        = IsWISPrAuthenticated(currentSim, uriArbitraryString, timeoutMilliseconds, userAgent);

      if (wisprAuthenticated == true)
      {
        logger.Log(TraceLevel.Warning,
          "LoadLoginURL(): return => AlreadyAuthenticated");
        return WisprReturnCode.AlreadyAuthenticated;
      }

      WisprResult wisprResult = null;
      WisprFailure wisprFailure = null;
      bool? logoffFlag = null;
      int count = 0;

      // Each pass asks the plug-in for the arbitrary URL; count limits the loop to 11 attempts,
      // one second apart.
      while (true)
      {
        count++;

        wisprResult = HttpGetArbitrary(uriArbitraryString, timeoutMilliseconds, userAgent);

        if (wisprResult is WisprSuccess)
        {
          // Only code 0 produces a success, so the URL here is the one the plug-in took from the
          // landing page.
          loginUrl = ((WisprSuccess)wisprResult).url;

          logger.Log(TraceLevel.Info,
            "LoadLoginURL(): return => success; LoginURL = {0}", loginUrl);
          return WisprReturnCode.GetLoginUrlSuccess;
        }

        wisprFailure = (WisprFailure)wisprResult;
        WisprFailureType wisprFailureType = wisprFailure.type;

        // Self healing: an old session may still be open on the hub,
        // so log off once and expect the landing page afterwards.
        if (wisprFailureType == WisprFailureType.MissingXml)
        {
          // Logoff is tried at most once per call because WisprLogoff always returns a bool,
          // giving logoffFlag a value.
          if (!logoffFlag.HasValue)
          {
            logoffFlag = WisprLogoff();
            // WisprLogoff resets lastResult, so the missing-XML reason is set again before giving
            // up.
            if (!(logoffFlag ?? false))
            {
              lastResult = WlanSessionResult.WisprMissingXml;
              logger.Log(TraceLevel.Info, "LoadLoginURL(): " + lastResult);
              return WisprReturnCode.Error;
            }
          }
        }

        if (count > 10)
        {
          break;
        }

        // Only web-level HTTP failures are retried, unless a logoff just succeeded. Example: pass
        // 1 reports MissingXml, logoff succeeds, the loop sleeps; pass 2 returns the landing page
        // and succeeds.
        if ((wisprFailureType != WisprFailureType.HttpException) ||
          !(wisprFailure.exception is WebException))
        {
          if (!(logoffFlag ?? false))
          {
            break;
          }
        }

        // else: sleep and try again
        logger.Log(TraceLevel.Verbose, "LoadLoginURL(): continue => " + count.ToString());
        System.Threading.Thread.Sleep(1000);
      }

      // wisprFailure holds the failure from the last pass.
      logger.Log(TraceLevel.Warning,
        "LoadLoginURL(): return => Error: {0}", wisprFailure.type);
      return WisprReturnCode.Error;
    }

    /// <summary>
    /// Accepts the login URL only if it is non-empty, resolves to an acceptable IPv4 address and
    /// uses https. When certificate data is configured, the server must also match it.
    /// </summary>
    private static bool IsSecure(string loginUrl)
    {
      if (String.IsNullOrEmpty(loginUrl))
      {
        logger.Log(TraceLevel.Warning,
          "IsSecure(): return => error: uriLogin is Null or Empty!");
        lastResult = WlanSessionResult.LoginFailedBusinessLogic;
        return false;
      }

      // A resolution failure returns false without setting lastResult, so the value from an
      // earlier step remains.
      if (!IsUrlIpv4AddressValid(loginUrl, 20))
      {
        logger.Log(TraceLevel.Warning,
          "IsSecure(): return => error: not valid IPv4-Address!");
        return false;
      }

      var uriLogin = new Uri(loginUrl);
      if (uriLogin.Scheme != Uri.UriSchemeHttps)
      {
        logger.Log(TraceLevel.Warning,
          "IsSecure(): return => error: uriLogin.Scheme != Uri.UriSchemeHttps");
        lastResult = WlanSessionResult.LoginFailedCertificateForOrigin;
        return false;
      }

      // Without certificate data the https check alone is enough.
      if (wisprData.ServerCertificate == null)
      {
        logger.Log(TraceLevel.Warning,
          "IsSecure(): return => true: wisprData.ServerCertificate == null");
        return true;
      }

      if (String.IsNullOrEmpty(wisprData.ServerCertificate.Fingerprint) &&
        String.IsNullOrEmpty(wisprData.ServerCertificate.PublicKey))
      {
        logger.Log(TraceLevel.Warning,
          "IsSecure(): return => true: Fingerprint && PublicKey = null");
        return true;
      }

      var sslHelper = new SslHelper();
      // Checks the server against the configured fingerprint and public key; any code other than
      // Success fails the login and is mapped to a certificate-specific session result.
      SslReturnCode sslResult = sslHelper.IsServerSecure(uriLogin,
        wisprData.ServerCertificate.Fingerprint, wisprData.ServerCertificate.PublicKey);

      if (sslResult != SslReturnCode.Success)
      {
        logger.Log(TraceLevel.Warning,
          "IsSecure(): return => false: SslReturnCode = {0}", sslResult);
        lastResult = ConvertSslReturnCodeToSessionResult(sslResult);
        return false;
      }

      logger.Log(TraceLevel.Info,
        "IsSecure(): return => true");
      return true;
    }

    private static WlanSessionResult ConvertSslReturnCodeToSessionResult(SslReturnCode returnCode)
    {
      // Policy errors, an exception during authentication and a callback timeout share one session
      // result; unlisted codes map to LoginFailedUnknown.
      switch (returnCode)
      {
        case SslReturnCode.ExceptionBySendAuthCall:
        case SslReturnCode.SslPolicyErrors:
        case SslReturnCode.CallBackTimeOut:
          return WlanSessionResult.LoginFailedCertificatePolicy;
        case SslReturnCode.FingerprintNotEqual:
          return WlanSessionResult.LoginFailedCertificateFingerprint;
        case SslReturnCode.PublicKeyNotEqual:
          return WlanSessionResult.LoginFailedCertificatePublicKey;
        default:
          return WlanSessionResult.LoginFailedUnknown;
      }
    }

    private static WisprReturnCode PostCredentials(string loginUrl, string userName, string password)
    {
      WisprResult wisprResult = null;

      string credentialsUrl = loginUrl;
      string credentialsUsername = userName;
      string credentialsPassword = password;
      // The arbitrary server URL is sent as the originating server with the credentials.
      string credentialsOriginatingServer = wisprProfile.Arbitrary.Server;
      // CredentialsTimeout is in seconds and is converted to milliseconds for the plug-in.
      int timeoutMilliseconds = 1000 * wisprProfile.CredentialsTimeout;

      wisprResult = HttpPostCredentials(credentialsUrl, timeoutMilliseconds,
        credentialsUsername, credentialsPassword, credentialsOriginatingServer, wisprProfile.UserAgent);

      WisprReturnCode retVal = CheckWisprLoginResult(wisprResult, "PostCredentials()");

      if (retVal == WisprReturnCode.AuthenticationPending)
      {
        // The cast holds because CheckWisprLoginResult returns AuthenticationPending only for a
        // WisprSuccess.
        loginResultsUrl = ((WisprSuccess)wisprResult).url;
      }

      return retVal;
    }

    /// <summary>
    /// Turns a post or poll result into Error, LoginSucceeded or AuthenticationPending. Any success
    /// type other than LoginSucceeded counts as pending.
    /// </summary>
    private static WisprReturnCode CheckWisprLoginResult(WisprResult wisprResult, string strFunctionName)
    {
      if (wisprResult is WisprFailure)
      {
        var wisprFailure = (WisprFailure)wisprResult;

        // A failure drops the logoff URL so it is not taken from a session that did not open.
        wisprLogoffUrl = null;

        logger.Log(TraceLevel.Warning,
        "{0}: WisprFailure = {1}", strFunctionName, wisprFailure.type);

        return WisprReturnCode.Error;
      }

      var wisprSuccess = (WisprSuccess)wisprResult;

      if (wisprSuccess.type == WisprSuccessType.LoginSucceeded)
      {
        wisprLogoffUrl = wisprSuccess.url;

        // Moves the session's logoff URL to the front so WisprLogoff tries it first; a list [A, B]
        // with B becomes [B, A], and a new URL C gives [C, A, B].
        wisprProfile.LogoffUrl.Remove(wisprLogoffUrl);
        wisprProfile.LogoffUrl.Insert(0, wisprLogoffUrl);

        // Joins the list only for the log line.
        string strUrlList = string.Empty;
        foreach (string strUrl in wisprProfile.LogoffUrl)
        {
          strUrlList = strUrlList + " " + strUrl;
        }

        logger.Log(TraceLevel.Info,
         "{0}: LoginSucceeded; LogoffURL = {1}", strFunctionName, strUrlList);

        return WisprReturnCode.LoginSucceeded;
      }

      return WisprReturnCode.AuthenticationPending;

    }

    /// <summary>
    /// Polls loginResultsUrl until the gateway reports success or a failure; PollingTimeout is in
    /// seconds per request.
    /// </summary>
    private static bool DoLoginPolling()
    {
      WisprResult wisprResult = null;

      string pollingUrl = loginResultsUrl;
      int timeoutMilliseconds = 1000 * wisprProfile.PollingTimeout;
      string userAgent = wisprProfile.UserAgent;

      int count = 0;

      while (true)
      {
        wisprResult = HttpGetPolling(pollingUrl, timeoutMilliseconds, userAgent);
        WisprReturnCode retVal = CheckWisprLoginResult(wisprResult, "DoLoginPolling()");

        // The loop ends only on Error or LoginSucceeded; a pending answer starts another round.
        if (retVal == WisprReturnCode.Error)
        {
          return false;
        }

        if (retVal == WisprReturnCode.LoginSucceeded)
        {
          return true;
        }

        // The cast holds because pending is only returned for a WisprSuccess.
        var wisprSuccess = (WisprSuccess)wisprResult;
        int delay = wisprSuccess.number;

        logger.Log(TraceLevel.Info,
          "DoLoginPolling(): delay = {0}, {1}({2})", delay.ToString(), retVal, (++count).ToString());

        // A delay of 5 waits 5000 ms before the next poll; a delay of 0 polls again at once.
        System.Threading.Thread.Sleep(1000 * delay);
      }
    }

    /// <summary>
    /// Helper.
    /// </summary>
    private static string GetWisprPasswordForUk(string userName, IL2CoreSimInfo currentSim)
    {
      logger.Log(TraceLevel.Verbose, "GetWisprPassword4UK(1): enter;");

      QualaliaPlugin plugin = GetWisprAuthPlugIn("UkWisprAuth");
      if (plugin == null)
      {
        return null;
      }

      string strPW = string.Empty;
      try
      {
        string imsi = currentSim.Imsi;

        var param1 = new StringBuilder(imsi, 17);
        var param2 = new StringBuilder(65);
        var p = new[] { param1, param2 };

        // The password is read from the second buffer, so the plug-in must write into the builder
        // it was given.
        int resval = (int)plugin.Execute(p, MisaliaSettings.Profile);
        strPW = p[1].ToString();

        logger.Log(TraceLevel.Info,
          "GetWisprPassword4UK(2): IMSI = {0}; User-Name = '{1}'; Password generated",
          imsi, userName);
      }
      catch (Exception ex)
      {
        logger.Log(TraceLevel.Error, ex, "GetWisprPassword4UK(3)");
        lastResult = WlanSessionResult.LoginFailedPlugIn;
        return null;
      }

      // An empty buffer counts as failure, which makes GetPassword try again.
      if (String.IsNullOrEmpty(strPW))
      {
        logger.Log(TraceLevel.Error, "GetWisprPassword4UK(4): UkWisprAuth password is empty!");
        lastResult = WlanSessionResult.LoginFailedPlugIn;
        return null;
      }

      logger.Log(TraceLevel.Verbose, "GetWisprPassword4UK(5): exit; success");

      return strPW;
    }

    /// <summary>
    /// Helper
    /// </summary>
    private static string GetWisprPasswordForSfr(string userName, IL2CoreSimInfo currentSim)
    {
      logger.Log(TraceLevel.Verbose, "GetWisprPassword4SFR(1): enter; username = {0}", userName);

      QualaliaPlugin plugin = GetWisprAuthPlugIn("NeufAuth");
      if (plugin == null)
      {
        return null;
      }

      string strPW = string.Empty;
      string imsi = currentSim.Imsi;
      var param = new[] { normMSISDN, imsi };

      try
      {
        strPW = (string)plugin.Execute(param, MisaliaSettings.Profile);

        logger.Log(TraceLevel.Info,
          "GetWisprPassword4SFR(2): IMSI = {0}; User-Name = '{1}'; Password generated",
          imsi, userName);
      }
      catch (Exception ex)
      {
        // A "bad password" exception returns null without setting lastResult, so GetPassword still
        // retries and the previous session result stays.
        if (ex.Message == "bad password")
        {
          logger.Log(TraceLevel.Warning, "GetWisprPassword4SFR(3): exit; error => bad password");
          return null;
        }

        logger.Log(TraceLevel.Error, ex, "GetWisprPassword4SFR(4)");
        lastResult = WlanSessionResult.LoginFailedPlugIn;
        return null;
      }

      if (String.IsNullOrEmpty(strPW))
      {
        logger.Log(TraceLevel.Error, "GetWisprPassword4SFR(5): SFR_WisprAuth password is empty!");
        lastResult = WlanSessionResult.LoginFailedPlugIn;
        return null;
      }

      logger.Log(TraceLevel.Verbose, "GetWisprPassword4SFR(6): exit; success;");

      return strPW;
    }

    /// <summary>
    /// Helper
    /// </summary>
    private static QualaliaPlugin GetWisprAuthPlugIn(string pluginName)
    {
      QualaliaPlugin plugin = OpcoSettings.Profile.OpcoPlugins[pluginName];
      if (plugin == null)
      {
        logger.Log(TraceLevel.Error, "GetWisprAuthPlugIn(): {0} plug-in is missing", pluginName);
        lastResult = WlanSessionResult.LoginFailedPlugIn;
        return null;
      }

      logger.Log(TraceLevel.Info, "GetWisprAuthPlugIn(): {0} plug-in found", pluginName);
      if (plugin.StartMode == L0StartPlugin.OnDemand)
      {
        // Unlike the Wispr plug-in, only a plug-in not yet activated is activated here, and the
        // state is not checked afterwards.
        if (plugin.State == L0PluginState.NotActivated)
        {
          plugin.Activate();
        }
      }

      logger.Log(TraceLevel.Info, "GetWisprAuthPlugIn(): {0} is activated", pluginName);

      return plugin;
    }

    /// <summary>
    /// Calls the generator up to 11 times, one second apart, until it returns non-null; a generator
    /// that keeps failing adds about 10 seconds before null.
    /// </summary>
    private static string GetPassword(string userName, IL2CoreSimInfo currentSim,
      GetPasswordDelegate getPassword)
    {
      string password = getPassword(userName, currentSim);

      for (var loop = 1; (password == null) && (loop < 11); loop++)
      {
        System.Threading.Thread.Sleep(1000);

        password = getPassword(userName, currentSim);
      }
      return password;
    }

    /// <summary>
    /// Tries each configured logoff URL in list order and stops at the first success. After a login
    /// the session's own URL is at the front.
    /// </summary>
    internal static bool WisprLogoff()
    {
      // Cleared first so a failure reason from a previous login does not survive a logoff.
      lastResult = WlanSessionResult.Unknown;

      // Revalidation also refreshes wisprProfile, so a logoff works without a prior login in this
      // process.
      if (!IsWisprProfileValid())
      {
        return false;
      }

      if (wisprProfile.LogoffUrl.Count < 1)
      {
        lastResult = WlanSessionResult.LoginFailedBusinessLogic;
        logger.Log(TraceLevel.Error,
          "WisprLogoff(): return => {0}: logoff URL is empty!", lastResult);
        return false;
      }

      foreach (string strLogoffUrl in wisprProfile.LogoffUrl)
      {
        string logoffUrl = strLogoffUrl;

        string userAgent = wisprProfile.UserAgent;
        // LogoffTimeout is in seconds, converted for each URL's request.
        var timeoutMilliseconds = 1000 * wisprProfile.LogoffTimeout;

        WisprResult wisprResult = HttpGetLogoff(logoffUrl, timeoutMilliseconds, userAgent);

        if (wisprResult is WisprFailure)
        {
          WisprFailureType wisprFailure = ((WisprFailure)wisprResult).type;
          // A business-logic failure means the plug-in or its result is unusable, so the remaining
          // URLs are not tried.
          if (wisprFailure == WisprFailureType.BusinessLogicException)
          {
            lastResult = WlanSessionResult.LoginFailedBusinessLogic;
            logger.Log(TraceLevel.Error,
              "WisprLogoff(): return => {0}", lastResult);
            return false;
          }

          logger.Log(TraceLevel.Warning,
            "WisprLogoff: WisprFailure = {0}", wisprFailure);
        }
        else
        {
          // Overwrites the Disconnected value recorded by HttpGetLogoff, so a successful logoff
          // leaves LastResult as Unknown.
          lastResult = WlanSessionResult.Unknown;
          logger.Log(TraceLevel.Info,
            "WisprLogoff(): return => {0}", lastResult);
          return true;
        }
      }
      // When every URL returned a non-business-logic failure, the result is false. The warnings
      // record the failures.
      return false;
    }
  }
}
