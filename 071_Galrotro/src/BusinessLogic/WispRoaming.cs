/*
 * Signs a device in to and out of a WISPr hotspot by driving an external "Wispr" plug-in through a
 * fixed series of HTTP steps, using the current SIM's number and a password from an
 * operator-specific auth plug-in. WisprLogin checks the session and SIM and builds the user name
 * from the normalized MSISDN. It then fetches a password, probes a known server for the login URL,
 * requires HTTPS (with optional pinning), posts credentials and polls while the gateway answers
 * pending. WisprLogoff walks the stored logoff URL list. All state lives in static fields shared
 * between calls, and each step records its outcome in lastResult, which callers read through
 * LastResult after a false return.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using System.Threading;
using System.Net;

#region Log Helper

using Galrotro.Data;
using Galrotro.DataAccessor;
using Galrotro.LogEngine;

#endregion Log Helper


namespace Galrotro.BusinessLogic
{
    /// <summary>
    /// Summary description for WispRoaming.
    /// </summary>
    internal static class WispRoaming
    {
        #region Local Constants
        /// <summary>
        /// Plug-in code for a response page with no embedded WISPr XML; it shares SetUpLastResult's
        /// switch with the gateway response codes below, so its value must differ from all of them.
        /// </summary>
        const int MISSING_WISPR_XML_ELEMENT = 1;

        /// <summary>
        /// Numeric WISPr response codes returned by the plug-in in result[1]; each Http* method
        /// accepts only a subset of these and reports any other as UnknownResponseCode.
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
        /// Looks up the operator-specific password for a user name; returns null on any failure,
        /// which GetPassword treats as a reason to retry.
        /// </summary>
        private delegate string GetPasswordDelegate(string userName);

        /// <summary>
        /// Compared with sim.HomeOpId to choose both the MSISDN normalization and the password
        /// source; any other value is reported as unsupported.
        /// </summary>
        private const string HomeOpId_UK = "23415";
        private const string HomeOpId_SFR = "20810";
        #endregion

        #region Local Enums
        /// <summary>
        /// First element of the argument array passed to the Wispr plug-in, telling it which HTTP
        /// exchange to perform.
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
        /// First element of the plug-in's result array; anything but Success names the stage that
        /// failed and makes PopulateWisprFailure read result[1] and result[2] as failure details.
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
        /// Internal outcome of the login steps; WisprLogin stops early on LoginSucceeded,
        /// AlreadyAuthenticated or Error and otherwise moves on to the next step.
        /// </summary>
        private enum WisprReturnCode
        {
            None,
            AlreadyAuthenticated,
            GetLoginURLSuccess,
            LoginSucceeded,
            AuthenticationPending,
            MissingXml,
            Error
        }
        #endregion

        #region Local Variables
        /// <summary>
        /// Guards only the SIM check in IsSimValid(); the other static fields are read and written
        /// without it.
        /// </summary>
        private static readonly object objectLocker = new object(); 
        private static readonly Logger logger = LoggerProvider.GetKnownLogger(KnownLoggerType.Data, "*WspRmg*");

        /// <summary>
        /// SIM loaded by LoadCurrentSIM; later steps such as GetNormWISPrMSISDN and the password
        /// delegates read it and rely on IsSimValid having succeeded first.
        /// </summary>
        private static SimCard sim = null;

        /// <summary>
        /// Set only by LoadImsiAndNormMsisdn; GetWisprPassword4SFR passes it to the NeufAuth
        /// plug-in, so the SFR password depends on that method having run.
        /// </summary>
        private static string normMSISDN = null;

        private static string normImsi = null;

        /// <summary>
        /// Session of the current WisprLogin call; LoadWISPrData reads its profile.
        /// </summary>
        private static WlanSession wlanSes = null;

        /// <summary>
        /// Reloaded from the OPCO settings by each IsWisprProfileValid call; supplies the probe
        /// server, timeouts in seconds, the user agent and the logoff URL list.
        /// </summary>
        private static OPCO.WisprDef wisprProfile = null;

        /// <summary>
        /// Authentication data from the session's WISPr profile: the login template and optional
        /// server certificate data used by IsSecure.
        /// </summary>
        private static WISPrData wisprData = null;

        /// <summary>
        /// Passed as the last argument of every plug-in call; WisprLogin sets it to true for the UK
        /// operator and to false for SFR before any HTTP step.
        /// </summary>
        private static bool allowAutoRedirect = false;

        /// <summary>
        /// Holds the URL from the last successful login and is cleared by any failed login post or
        /// poll.
        /// </summary>
        private static string wisprLogoffUrl = null;

        /// <summary>
        /// Polling URL taken from a pending credentials response; DoLoginPolling reads it.
        /// </summary>
        private static string loginResultsUrl = null;

        /// <summary>
        /// Makes only the first IsSimValid() call wait longer for SIM data.
        /// </summary>
        private static bool isFirstSimValidCall = true;

        /// <summary>
        /// Detailed outcome of the latest operation; the public methods return only bool, so
        /// callers read this through LastResult to learn the reason.
        /// </summary>
        private static WlanSessionResult lastResult = WlanSessionResult.Unknown;

        /// <summary>
        /// Bound once so WisprLogin can pass the per-operator password lookup into the shared login
        /// sequence.
        /// </summary>
        private static GetPasswordDelegate GetPasswordUK = new GetPasswordDelegate(GetWisprPassword4UK);
        private static GetPasswordDelegate GetPasswordSFR = new GetPasswordDelegate(GetWisprPassword4SFR);
        #endregion

        #region Local Properties
        internal static WlanSessionResult LastResult
        {
            get { return WispRoaming.lastResult; }
            set { WispRoaming.lastResult = value; }
        }
        #endregion

        #region Local Methods
        /// <summary>
        /// Maps a plug-in response code to the session result; unlisted codes yield Unknown.
        /// Example: 201 becomes WisprAuthenticationPending, while 42 becomes Unknown.
        /// </summary>
        private static void SetUpLastResult(int responseCode)
        {
            switch (responseCode)
            {
                case RESPONSE_CODE_NO_ERROR:
                    lastResult = WlanSessionResult.Success;
                    return;

                case MISSING_WISPR_XML_ELEMENT:
                    lastResult = WlanSessionResult.WisprMissingInitialEmbeddedXml;
                    return;

                case RESPONSE_CODE_LOGIN_SUCCEEDED:
                    lastResult = WlanSessionResult.WisprLoginSucceeded;
                    return;

                case RESPONSE_CODE_LOGIN_FAILED:
                    lastResult = WlanSessionResult.WisprLoginAccessReject;
                    return;

                case RESPONSE_CODE_RADIUS_SERVER_ERROR_OR_TIMEOUT:
                    lastResult = WlanSessionResult.WisprTimeout;
                    return;

                case RESPONSE_CODE_NETWORK_ADMINISTRATOR_ERROR:
                    lastResult = WlanSessionResult.WisprNetworkAdministratorError;
                    return;

                case RESPONSE_CODE_LOGOFF_SUCCEEDED:
                    lastResult = WlanSessionResult.WisprLogoffSucceeded;
                    return;

                case RESPONSE_CODE_AUTHENTICATION_PENDING:
                    lastResult = WlanSessionResult.WisprAuthenticationPending;
                    return;

                case RESPONSE_CODE_ACCESS_GATEWAY_INTERNAL_ERROR:
                    lastResult = WlanSessionResult.WisprServerInternalError;
                    return;

                default:
                    lastResult = WlanSessionResult.Unknown;
                    break;
            }
        }

        /// <summary>
        /// Turns an exception caught around a plug-in call into a BusinessLogicException failure
        /// and logs it under the given function name; WisprLogoff aborts its URL loop on this type.
        /// </summary>
        private static WisprResult GetSetUpWisprFailure4Exception(string functionName, Exception ex)
        {
            WisprFailure result = new WisprFailure();
            {
                result.type = WisprFailureType.BusinessLogicException;
                result.exception = ex;
                logger.Log(TraceLevel.Error, functionName + ": " + ex.ToString());
                lastResult = WlanSessionResult.BusinessLogicException;
            }
            return result;
        }

        /// <summary>
        /// Asks the plug-in for the probe server page; on code 0, result[2] carries the login URL
        /// that LoadLoginURL passes on.
        /// </summary>
        private static WisprResult HttpGetArbitrary(string arbitraryUrl, int timeoutMilliseconds, string userAgent)
        {
            try
            {
                // Arguments are positional: action, URL, timeout in milliseconds, user agent, then
                // the redirect flag; the credentials call inserts user name, password and server
                // before the user agent.
                object[] result = (object[])LoadAndExecuteWisprPlugin(new object[] { ActionType.HttpGetArbitrary, arbitraryUrl, timeoutMilliseconds, userAgent, allowAutoRedirect });
                // A missing or empty array cannot carry even the phase, so it is reported as a
                // plug-in failure.
                if ((result == null) || (result.Length < 1))
                {
                    return GetPlugInExecuteFailure();
                }

                ActionPhase actionPhase = (ActionPhase)result[0];
                if (actionPhase != ActionPhase.Success)
                {
                    return PopulateWisprFailure(actionPhase, result);
                }

                int wisprResponseCode = (int)result[1];
                // Runs before the switch so that lastResult reflects the code even when this
                // method does not accept it.
                SetUpLastResult(wisprResponseCode);

                WisprSuccess success = new WisprSuccess();
                WisprFailure failure = new WisprFailure();
                switch (wisprResponseCode)
                {
                    case RESPONSE_CODE_NO_ERROR:           // 0
                        success.type = WisprSuccessType.NoError;
                        success.url = (string)result[2];
                        return success;

                    case RESPONSE_CODE_NETWORK_ADMINISTRATOR_ERROR: // 105
                        failure.type = WisprFailureType.NetworkAdministratorError;
                        return failure;

                    case RESPONSE_CODE_ACCESS_GATEWAY_INTERNAL_ERROR: // 255
                        failure.type = WisprFailureType.AccessGatewayInternalError;
                        return failure;

                    default:
                        failure.type = WisprFailureType.UnknownResponseCode;
                        failure.responseCode = wisprResponseCode;
                        return failure;
                }
            }
            catch (Exception ex)
            {
                // Also catches exceptions thrown by LoadAndExecuteWisprPlugin, failed casts of
                // result entries, and the ArgumentOutOfRangeException from PopulateWisprFailure.
                return GetSetUpWisprFailure4Exception("HttpGetArbitrary()", ex);
            }
        }

        /// <summary>
        /// Posts user name and password to the login URL; PostCredentials passes the profile's
        /// probe server as the originating server.
        /// </summary>
        private static WisprResult HttpPostCredentials(string credentialsUrl, int timeoutMilliseconds, string credentialsUsername, string credentialsPassword, string credentialsOriginatingServer, string userAgent)
        {
            try
            {
                object[] result = (object[])LoadAndExecuteWisprPlugin(new object[] { ActionType.HttpPostCredentials, credentialsUrl, timeoutMilliseconds, credentialsUsername, credentialsPassword, credentialsOriginatingServer, userAgent, allowAutoRedirect });
                if ((result == null) || (result.Length < 1))
                {
                    return GetPlugInExecuteFailure();
                }

                ActionPhase actionPhase = (ActionPhase)result[0];
                if (actionPhase != ActionPhase.Success)
                {
                    return PopulateWisprFailure(actionPhase, result);
                }

                int wisprResponseCode = (int)result[1];
                SetUpLastResult(wisprResponseCode);

                WisprSuccess success = new WisprSuccess();
                WisprFailure failure = new WisprFailure();

                switch (wisprResponseCode)
                {
                    // In this action's result the logoff URL sits at index 3 on success; a pending
                    // answer carries the polling URL at index 2, and a failure carries a reply
                    // message at index 5.
                    case RESPONSE_CODE_LOGIN_SUCCEEDED: // 50
                        success.type = WisprSuccessType.LoginSucceeded;
                        success.url = (string)result[3];
                        return success;

                    case RESPONSE_CODE_LOGIN_FAILED: // 100
                        failure.type = WisprFailureType.LoginFailed;
                        logger.Log(TraceLevel.Error, "HttpPostCredentials(): {0}", (string)result[5]);
                        return failure;

                    case RESPONSE_CODE_RADIUS_SERVER_ERROR_OR_TIMEOUT: // 102
                        failure.type = WisprFailureType.RadiusServerErrorOrTimeout;
                        return failure;

                    case RESPONSE_CODE_AUTHENTICATION_PENDING: // 201
                        success.type = WisprSuccessType.AuthenticationPending;
                        success.url = (string)result[2];
                        return success;

                    case RESPONSE_CODE_ACCESS_GATEWAY_INTERNAL_ERROR: // 255
                        failure.type = WisprFailureType.AccessGatewayInternalError;
                        return failure;

                    default:
                        failure.type = WisprFailureType.UnknownResponseCode;
                        failure.responseCode = wisprResponseCode;
                        return failure;
                }
            }
            catch (Exception ex)
            {
                return GetSetUpWisprFailure4Exception("HttpPostCredentials()", ex);
            }
        }

        /// <summary>
        /// Polls the login results URL; on code 201, result[3] holds the number of seconds to wait
        /// before the next poll, which DoLoginPolling uses.
        /// </summary>
        private static WisprResult HttpGetPolling(string pollingUrl, int timeoutMilliseconds, string userAgent)
        {
            try
            {
                object[] result = (object[])LoadAndExecuteWisprPlugin(new object[] { ActionType.HttpGetPolling, pollingUrl, timeoutMilliseconds, userAgent, allowAutoRedirect });
                if ((result == null) || (result.Length < 1))
                {
                    return GetPlugInExecuteFailure();
                }

                ActionPhase actionPhase = (ActionPhase)result[0];
                if (actionPhase != ActionPhase.Success)
                {
                    return PopulateWisprFailure(actionPhase, result);
                }

                int wisprResponseCode = (int)result[1];
                SetUpLastResult(wisprResponseCode);

                WisprSuccess success = new WisprSuccess();
                WisprFailure failure = new WisprFailure();
                switch (wisprResponseCode)
                {
                    case RESPONSE_CODE_LOGIN_SUCCEEDED: // 50
                        success.type = WisprSuccessType.LoginSucceeded;
                        success.url = (string)result[2];
                        return success;

                    case RESPONSE_CODE_LOGIN_FAILED: // 100
                        failure.type = WisprFailureType.LoginFailed;
                        return failure;

                    case RESPONSE_CODE_RADIUS_SERVER_ERROR_OR_TIMEOUT: // 102
                        failure.type = WisprFailureType.RadiusServerErrorOrTimeout;
                        return failure;

                    case RESPONSE_CODE_AUTHENTICATION_PENDING: // 201
                        success.type = WisprSuccessType.AuthenticationPending;
                        success.number = (int)result[3];
                        return success;

                    case RESPONSE_CODE_ACCESS_GATEWAY_INTERNAL_ERROR: // 255
                        failure.type = WisprFailureType.AccessGatewayInternalError;
                        return failure;

                    default:
                        failure.type = WisprFailureType.UnknownResponseCode;
                        failure.responseCode = wisprResponseCode;
                        return failure;
                }
            }
            catch (Exception ex)
            {
                return GetSetUpWisprFailure4Exception("HttpGetPolling()", ex);
            }
        }

        /// <summary>
        /// Sends one logoff request; only code 150 counts as success, so WisprLogoff moves to the
        /// next URL on anything else.
        /// </summary>
        private static WisprResult HttpGetLogoff(string logoffUrl, int timeoutMilliseconds, string userAgent)
        {
            try
            {
                object[] result = (object[])LoadAndExecuteWisprPlugin(new object[] { ActionType.HttpGetLogoff, logoffUrl, timeoutMilliseconds, userAgent, allowAutoRedirect });
                if ((result == null) || (result.Length < 1))
                {
                    return GetPlugInExecuteFailure();
                }

                ActionPhase actionPhase = (ActionPhase)result[0];
                if (actionPhase != ActionPhase.Success)
                {
                    return PopulateWisprFailure(actionPhase, result);
                }

                int wisprResponseCode = (int)result[1];
                SetUpLastResult(wisprResponseCode);

                WisprSuccess success = new WisprSuccess();
                WisprFailure failure = new WisprFailure();
                switch (wisprResponseCode)
                {
                    case RESPONSE_CODE_LOGOFF_SUCCEEDED:    // 150
                        success.type = WisprSuccessType.LogoffSucceeded;
                        return success;

                    case RESPONSE_CODE_ACCESS_GATEWAY_INTERNAL_ERROR: // 255
                        failure.type = WisprFailureType.AccessGatewayInternalError;
                        return failure;

                    default:
                        failure.type = WisprFailureType.UnknownResponseCode;
                        failure.responseCode = wisprResponseCode;
                        return failure;
                }
            }
            catch (Exception ex)
            {
                return GetSetUpWisprFailure4Exception("HttpGetLogoff()", ex);
            }
        }

        /// <summary>
        /// Shared by all Http* methods when the plug-in returns null or an empty array.
        /// </summary>
        private static WisprFailure GetPlugInExecuteFailure()
        {
            logger.Log(TraceLevel.Error, "LoadAndExecuteWisprPlugin(): result.Length < 1");
            WisprFailure result = new WisprFailure();
            {
                result.type = WisprFailureType.PlugInException;
                lastResult = WlanSessionResult.PlugInException;
            }
            return result;
        }

        /// <summary>
        /// Resolves the "Wispr" plug-in and activates it if it is an OnStart plug-in that is not
        /// yet active. It refuses to run it unless it ends up active; these errors are thrown
        /// rather than returned, so each Http* caller's catch turns them into
        /// BusinessLogicException.
        /// </summary>
        private static object LoadAndExecuteWisprPlugin(object param)
        {
            QualaliaPlugin plugin = OpcoSettings.Profile.OpcoPlugins["Wispr"];

            if (plugin == null)
            {
                logger.Log(TraceLevel.Error, "LoadAndExecuteWisprPlugin(): Error; plugin = null");
                throw new Exception("Wispr plug-in does not exist");
            }

            if ((plugin.StartMode == StartPlugin.OnStart) && (plugin.State != PluginState.Active))
            {
                plugin.Activate();
            }

            if (plugin.State != PluginState.Active)
            {
                logger.Log(TraceLevel.Error, "LoadAndExecuteWisprPlugin(): Error; plugin.State = {0}", plugin.State);
                throw new Exception("Wispr plug-in not active");
            }

            return plugin.Execute(param, MisaliaSettings.Profile);
            // possible Exception from plugin.Execute()
            //     ==> Handling in the callers: catch (Exception ex)
        }

        /// <summary>
        /// Builds a failure from a non-success phase. The first three phases carry an exception at
        /// index 1. The two XML phases carry the message body at index 2 and, at index 1, either an
        /// exception or an int code.
        /// </summary>
        private static WisprFailure PopulateWisprFailure(ActionPhase actionPhase, object[] wisprResult)
        {
            WisprFailure result = new WisprFailure();
            int missingXmlElement;
            switch (actionPhase)
            {
                case ActionPhase.ParsingParameters:
                    result.type = WisprFailureType.ParameterException;
                    result.exception = (Exception) wisprResult[1];
                    lastResult = WlanSessionResult.ParameterException;
                    break;

                case ActionPhase.AcquiringHttpResponse:
                    result.type = WisprFailureType.HttpException;
                    result.exception = (Exception)wisprResult[1];
                    lastResult = WlanSessionResult.HttpException;
                    break;

                case ActionPhase.ExtractingHttpResponseMessageBody:
                    result.type = WisprFailureType.MessageBodyException;
                    result.exception = (Exception)wisprResult[1];
                    lastResult = WlanSessionResult.MessageBodyException;
                    break;

                case ActionPhase.ExtractingWisprXmlElement:
                    result.messageBody   = (string)wisprResult[2];
                    if (wisprResult[1] is Exception)
                    {
                        result.type      = WisprFailureType.XmlException;
                        result.exception = (Exception)wisprResult[1];
                        lastResult       = WlanSessionResult.XmlException;
                    }
                    else
                    {
                        // For the extraction phase, code 1 means the page had no WISPr XML, which
                        // LoadLoginURL answers with a logoff and a retry; any other int is treated
                        // as malformed XML.
                        missingXmlElement = (int)wisprResult[1];
                        if (missingXmlElement == MISSING_WISPR_XML_ELEMENT)
                        {
                            result.type  = WisprFailureType.MissingXml;
                            lastResult   = WlanSessionResult.WisprMissingInitialEmbeddedXml;
                        }
                        else
                        {
                            result.type  = WisprFailureType.MalformedXml;
                            lastResult   = WlanSessionResult.WisprResponseXmlNotWellFormed;
                        }
                    }
                    break;

                case ActionPhase.ParsingWisprXmlElement:
                    result.messageBody = (string) wisprResult[2];
                    if (wisprResult[1] is Exception)
                    {
                        result.type      = WisprFailureType.XmlException;
                        result.exception = (Exception)wisprResult[1];
                        lastResult = WlanSessionResult.XmlException;
                    }
                    else
                    {
                        result.type      = WisprFailureType.MalformedXml;
                        lastResult   = WlanSessionResult.WisprResponseXmlNotWellFormed;
                    }
                    break;

                // Success never gets here because the callers filter it out; an unknown phase
                // throws, and the calling Http* method's catch reports it as a
                // BusinessLogicException.
                default:
                    lastResult = WlanSessionResult.Unknown;
                    throw new ArgumentOutOfRangeException(string.Format("actionPhase={0}", actionPhase));
            }
            logger.Log(TraceLevel.Warning, "PopulateWisprFailure(): " + result.ToString());
            return result;
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Serialized by objectLocker. On the very first call, a check that allows up to about 10
        /// seconds for SIM and number runs first; the value returned is always that of the
        /// one-attempt check that follows.
        /// </summary>
        internal static bool IsSimValid()
        {
            bool result;
            lock (objectLocker)
            {
                if (isFirstSimValidCall)
                {
                    isFirstSimValidCall = false;
                    result = IsSimValid(10, 10); // 10s
                }
                result = IsSimValid(1, 1); // 1s
            }
            return result;
        }

        /// <summary>
        /// Checks in order that a SIM exists, has an IMSI and has an own number; each failing step
        /// sets its own lastResult.
        /// </summary>
        private static bool IsSimValid(int simLoops, int ownmumLoops)
        {
            // Reset first so that a passing check leaves Success even after an earlier failure.
            lastResult = WlanSessionResult.Success;
            if (!LoadCurrentSIM(simLoops))
            {
                lastResult = WlanSessionResult.NoSim;
                return false;
            }

            if (string.IsNullOrEmpty(sim.IMSI))
            {
                logger.Log(TraceLevel.Warning, "IsSimValid(): SIM.IMSI is empty!");
                lastResult = WlanSessionResult.NoValidSIM;
                return false;
            }

            if (!LoadOwnNumber(ownmumLoops))
            {
                lastResult = WlanSessionResult.NoMSISDN;
                return false;
            }

            logger.Log(TraceLevel.Info, "IsSimValid(): SIM is valid. {0}", sim.ToString());

            return true;
        }

        /// <summary>
        /// Reads the current SIM up to loops times, one second apart. With loops = 10 that is up to
        /// 9 sleeps; with loops = 1 it reads once without sleeping.
        /// </summary>
        private static bool LoadCurrentSIM(int loops)
        {
            int counter = 1;

            sim = MisaliaSettings.Profile.Sims.Current;

            for (; (sim == null) && (counter < loops); counter++)
            {
                logger.Log(TraceLevel.Info, "IsSimValid(): SIM is empty! {0}", counter);
                Thread.Sleep(1000);
                sim = MisaliaSettings.Profile.Sims.Current;
            }

            if (sim == null)
            {
                logger.Log(TraceLevel.Warning, "IsSimValid(): SIM is empty!");
                return false;
            }

            logger.Log(TraceLevel.Info, "IsSimValid(): SIM is not empty.");
            return true;
        }

        /// <summary>
        /// Waits up to ownmumLoops - 1 seconds for the SIM's OwnNumber to become non-empty, reading
        /// the property again on each check.
        /// </summary>
        private static bool LoadOwnNumber(int ownmumLoops)
        {
            for (int counter = 1; (string.IsNullOrEmpty(sim.OwnNumber)) && (counter < ownmumLoops); counter++)
            {
                logger.Log(TraceLevel.Info, "LoadOwnNumber(): SIM.MSISDN(OwnNumber) is empty! {0}", counter);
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

        /// <summary>
        /// Validates the SIM, then returns the IMSI and normalized MSISDN through the ref
        /// parameters; on any failure the ref values are left untouched.
        /// </summary>
        internal static WlanSessionResult LoadImsiAndNormMsisdn(ref string imsi, ref string msisdn)
        {
            if (!IsSimValid())
            {
                return WlanSessionResult.NoValidSIM;
            }

            normImsi = sim.IMSI;
            normMSISDN = GetNormWISPrMSISDN();
            if (string.IsNullOrEmpty(normMSISDN))
            {
                return WlanSessionResult.NoMSISDN;
            }
            
            imsi = normImsi;
            msisdn = normMSISDN;
            logger.Log(TraceLevel.Info, "LoadImsiAndNormMsisdn(): normImsi = {0}; normMsisdn = {1}", normImsi, normMSISDN);
            return WlanSessionResult.Success;
        }

        /// <summary>
        /// Normalizes OwnNumber according to the home operator; other operators get null.
        /// </summary>
        private static string GetNormWISPrMSISDN()
        {
            string msisdn = sim.OwnNumber;
            int startPos = 0;

            if (sim.HomeOpId == HomeOpId_UK)
            {
                // Uses the first "44" found and accepts it only within the first three characters,
                // then drops whatever precedes it. Example: "+447700900123" finds it at 1 and
                // "00447700900123" at 2, and both yield "447700900123".
                startPos = msisdn.IndexOf("44");
                if (startPos > 2 || startPos == -1)
                {
                    return null;
                }
                msisdn = msisdn.Remove(0, startPos);
                return msisdn;
            }

            if (sim.HomeOpId == HomeOpId_SFR)
            {
                // Strips an international prefix and forces a leading zero. Example:
                // "+33612345678" becomes "612345678" and then "0612345678"; "0612345678" is
                // returned unchanged.
                if (msisdn.StartsWith("+33"))
                {
                    msisdn = msisdn.Remove(0, 3);
                }
                else if (msisdn.StartsWith("0033"))
                {
                    msisdn = msisdn.Remove(0, 4);
                }
                if (!msisdn.StartsWith("0"))
                {
                    msisdn = string.Format("0{0}", msisdn);
                }
                return msisdn;
            }

            logger.Log(TraceLevel.Warning, "GetNormWISPrMSISDN(): HomeOpId({0}) not supported!", sim.HomeOpId);
            return null;
        }

        /// <summary>
        /// Entry point for login: checks the session and its WISPr data, checks the SIM again, then
        /// fills %MSISDN% in the login template. It then runs the shared sequence with the
        /// operator's password source and redirect setting.
        /// </summary>
        internal static bool WisprLogin(WlanSession ses)
        {
            // Reset so the result reflects only this login attempt; each failing step below
            // overwrites it.
            lastResult = WlanSessionResult.Success;

            wlanSes = ses;
            if (wlanSes == null)
            {
                lastResult = WlanSessionResult.BusinessLogicException;
                return false;
            }

            if (!LoadWISPrData())
            {
                return false;
            }

            if (!IsSimValid())
            {
                return false;
            }

            // The login template comes from wisprData, so LoadWISPrData must succeed before this
            // line.
            string userName = wisprData.Login.Replace("%MSISDN%", GetNormWISPrMSISDN());
            if (sim.HomeOpId == HomeOpId_UK)
            {
                allowAutoRedirect = true;
                return WisprLogin(userName, GetPasswordUK);
            }

            if (sim.HomeOpId == HomeOpId_SFR)
            {
                allowAutoRedirect = false;
                return WisprLogin(userName, GetPasswordSFR);
            }

            logger.Log(TraceLevel.Warning, "WisprLogin(): HomeOpId({0}) not supported!", sim.HomeOpId);
            return false;
        }

        /// <summary>
        /// Requires the session's profile to be a WisprWlanConnectionProfile with authentication
        /// info; only then is wisprData replaced.
        /// </summary>
        private static bool LoadWISPrData()
        {
            WisprWlanConnectionProfile wisprWlanProfile = wlanSes.WlanProfile as WisprWlanConnectionProfile;
            if (wisprWlanProfile == null)
            {
                logger.Log(TraceLevel.Error, "LoadWISPrData()= false;  wisprWlanProfile = null");
                lastResult = WlanSessionResult.NoWlanProfile;
                return false;
            }

            if (wisprWlanProfile.AuthenticationInfo == null)
            {
                logger.Log(TraceLevel.Error, "LoadWISPrData()= false;  AuthenticationInfo = null");
                lastResult = WlanSessionResult.NoAuthenticationInfo;
                return false;
            }
            wisprData = wisprWlanProfile.AuthenticationInfo;
            return true;
        }

        /// <summary>
        /// Runs the login in order: password, profile check, login URL, HTTPS check, credentials
        /// post, and polling only if the post answered pending.
        /// </summary>
        private static bool WisprLogin(string userName, GetPasswordDelegate getPassword)
        {
            string password = GetPassword(userName, getPassword);
            if (password == null)
            {
                return false;
            }

            if (!IsWisprProfileValid())
            {
                return false;
            }

            // 1.) get login URL
            string loginURL = "";
            // A MissingXml result is not stopped here; loginURL then stays empty and IsSecure
            // below rejects it.
            WisprReturnCode loadLoginURLResult = LoadLoginURL(ref loginURL);

            if (loadLoginURLResult == WisprReturnCode.AlreadyAuthenticated)
            {
                // Terminal is already authenticated
                return true;
            }

            if (loadLoginURLResult == WisprReturnCode.Error)
            {
                return false;
            }

            if (!IsSecure(loginURL))
            {
                // lastResult is set!
                return false;
            }

            // 2.) post credentials
            WisprReturnCode postCredentialsResult = PostCredentials(loginURL, userName, password);

            // A pending answer has already stored the polling URL in loginResultsUrl, which
            // DoLoginPolling needs.
            if (postCredentialsResult == WisprReturnCode.LoginSucceeded)
            {
                // Success !!!
                return true;
            }

            if (postCredentialsResult == WisprReturnCode.Error)
            {
                return false;
            }

            // 3.) do login polling
            return DoLoginPolling();
        }

        /// <summary>
        /// Loads the OPCO WISPr settings into wisprProfile; later steps read that field, so this
        /// must run before LoadLoginURL, PostCredentials or the logoff loop.
        /// </summary>
        private static bool IsWisprProfileValid()
        {
            wisprProfile = OpcoSettings.Profile.AlwaysBestConnected.Wispr;

            if (wisprProfile == null)
            {
                logger.Log(TraceLevel.Error, "IsWisprProfileValid()= false;  wisprProfile == null");
                lastResult = WlanSessionResult.NoWisprProfile;
                return false;
            }

            if (wisprProfile.Algorithm == WisprAlgorithm.None)
            {
                logger.Log(TraceLevel.Warning, "IsWisprProfileValid()= false;  Algorithm == None");
                lastResult = WlanSessionResult.NoWisprAlgorithm;
                return false;
            }

            logger.Log(TraceLevel.Info, "IsWisprProfileValid()= true {0}", wisprProfile.ToString());
            return true;
        }

        /// <summary>
        /// Probes the profile's server for the login URL, with up to 10 attempts. A WebException
        /// retries after one second. A missing-XML answer triggers one logoff: if the logoff fails,
        /// MissingXml is returned; if it succeeds, the probe is retried, and a second missing-XML
        /// answer returns MissingXml.
        /// </summary>
        private static WisprReturnCode LoadLoginURL(ref string loginURL)
        {
            WisprResult result = null;
            bool? loggedOff = null;
            WisprFailure wisprFailure = null;
            int counter = 0;
            do
            {
                counter++;

                // after Logoff (Login off ...) - Header X-ACMEPACKET-WISPR loses its value.
                // So we call HttpGetArbitrary a second time.
                // But never more then once.
                logger.Log(TraceLevel.Warning, "LoadLoginURL(1): Server {0}; Latency {1} UserAgen {2}", wisprProfile.Arbitrary.Server, 1000 * wisprProfile.Arbitrary.Latency, wisprProfile.UserAgent);
                // Latency is configured in seconds; for example, 5 becomes a 5000 ms timeout.
                result = HttpGetArbitrary(wisprProfile.Arbitrary.Server, 1000 * wisprProfile.Arbitrary.Latency, wisprProfile.UserAgent);
                if (!(result is WisprFailure)) // success
                {
                    break;
                }
                // error
                wisprFailure = (WisprFailure)result;
                if (wisprFailure.type == WisprFailureType.MissingXml)
                {
                    if (!loggedOff.HasValue)
                    {
                        // try a WISPr Logoff
                        loggedOff = WisprLogoff();
                        // True only when the logoff ran and returned false.
                        if ((!loggedOff == true) && (loggedOff.HasValue))
                        {
                            logger.Log(TraceLevel.Info, "LoadLoginURL(2): WisprFailureType.MissingXml");
                            lastResult = WlanSessionResult.WisprMissingInitialEmbeddedXml;
                            return WisprReturnCode.MissingXml;
                        }
                    }
                    else
                    {
                        logger.Log(TraceLevel.Info, "LoadLoginURL(3): WisprFailureType.MissingXml");
                        lastResult = WlanSessionResult.WisprMissingInitialEmbeddedXml;
                        return WisprReturnCode.MissingXml;
                    }
                }
                // Caps the loop at 10 probes whatever the failure; the last failure then leads to
                // the Error return below.
                if (counter >= 10)
                {
                    break;
                }
                // Once a logoff has succeeded, any later failure also retries, up to the 10-probe
                // cap.
                if (((wisprFailure.type == WisprFailureType.HttpException) && (wisprFailure.exception is WebException)) || (loggedOff == true))
                {
                    // Some deviation found. Sometimes (Acer Aspire only) the Preview GET Response by itself is delivering 401. 
                    // What should be received is a 200 response
                    logger.Log(TraceLevel.Verbose, "LoadLoginURL(4): continue => " + counter.ToString());
                    Thread.Sleep(1000);
                    continue;
                }
                break;
            }
            while (true); // we have called break
            // Reached by break on success, at the 10-probe cap, or on a failure that is neither a
            // WebException nor after a successful logoff.
            if (result is WisprFailure)
            {
                logger.Log(TraceLevel.Warning, "LoadLoginURL(5): Error: {0}", wisprFailure.type.ToString());
                return WisprReturnCode.Error;
            }

            // success result
            loginURL = ((WisprSuccess)result).url;
            logger.Log(TraceLevel.Info, "GetLoginURL(6): success; LoginURL = {0}", loginURL);
            return WisprReturnCode.GetLoginURLSuccess;
        }

        /// <summary>
        /// Requires an HTTPS login URL; certificate checks run only when the session supplies a
        /// fingerprint or a public key, otherwise the scheme check alone decides.
        /// </summary>
        private static bool IsSecure(string loginURL)
        {
            if (string.IsNullOrEmpty(loginURL))
            {
                logger.Log(TraceLevel.Warning, "IsSecure(1): Error: uriLogin is Null or Empty;");
                lastResult = WlanSessionResult.BusinessLogicException;
                return false;
            }                

            Uri uriLogin = new Uri(loginURL);
            if (uriLogin.Scheme != Uri.UriSchemeHttps)
            {
                logger.Log(TraceLevel.Warning, "IsSecure(2): Error: uriLogin.Scheme != Uri.UriSchemeHttps");
                lastResult = WlanSessionResult.SslNoHttps;
                return false;
            }

            if (wisprData.ServerCertificate == null)
            {
                return true;
            }
            
            if (string.IsNullOrEmpty(wisprData.ServerCertificate.Fingerprint) && string.IsNullOrEmpty(wisprData.ServerCertificate.PublicKey))
            {
                return true;
            }

            SslHelper sslHelper = new SslHelper();
            // Each non-success SSL code maps to its own session result, so callers can tell a
            // handshake problem from a fingerprint or key mismatch.
            SslReturnCode result = sslHelper.IsServerSecure(uriLogin, wisprData.ServerCertificate.Fingerprint, wisprData.ServerCertificate.PublicKey);
            if (result != SslReturnCode.NoSslError)
            {
                logger.Log(TraceLevel.Warning, "IsSecure(3): Error: SslReturnCode = {0}", result);
                switch (result)
                {
                    case SslReturnCode.ExceptionBySendAuthCall:
                    case SslReturnCode.SslPolicyErrors:
                    case SslReturnCode.CallBackTimeOut:
                        lastResult = WlanSessionResult.SslException;
                        break;

                    case SslReturnCode.FingerprintNotEqual:
                        lastResult = WlanSessionResult.SslFingerprintNotEqual;
                        break;

                    case SslReturnCode.PublicKeyNotEqual:
                        lastResult = WlanSessionResult.SslPublicKeyNotEqual;
                        break;

                    default:
                        lastResult = WlanSessionResult.Unknown;
                        break;
                }
                return false;
            }

            return true;
        }

        /// <summary>
        /// The credentials timeout is configured in seconds and converted to milliseconds here; a
        /// pending answer's URL is kept for polling.
        /// </summary>
        private static WisprReturnCode PostCredentials(string loginUrl, string userName, string password)
        {
            WisprResult result = HttpPostCredentials(loginUrl, 1000 * wisprProfile.CredentialsTimeout, userName, password, wisprProfile.Arbitrary.Server, wisprProfile.UserAgent);
            WisprReturnCode wisprReturnCode = CheckWisprLoginResult(result, "PostCredentials()");

            if (wisprReturnCode == WisprReturnCode.AuthenticationPending)
            {
                loginResultsUrl = ((WisprSuccess)result).url;
            }
            return wisprReturnCode;
        }

        /// <summary>
        /// Shared by the credentials post and each poll. A failure clears the stored logoff URL and
        /// returns Error, a login success records the logoff URL, and any other success counts as
        /// pending.
        /// </summary>
        private static WisprReturnCode CheckWisprLoginResult(WisprResult wisprResult, string strFunctionName)
        {
            if (wisprResult is WisprFailure)
            {
                WisprFailure wisprFailure = (WisprFailure)wisprResult;
                wisprLogoffUrl = null;
                logger.Log(TraceLevel.Warning, strFunctionName + ": WisprFailure = {0}", wisprFailure.type.ToString());
                return WisprReturnCode.Error;
            }

            if (((WisprSuccess)wisprResult).type == WisprSuccessType.LoginSucceeded)
            {
                wisprLogoffUrl = ((WisprSuccess)wisprResult).url;

                // We save the last Success.Url at the front.
                wisprProfile.LogoffUrl.Remove(wisprLogoffUrl);
                // Removing before inserting keeps one copy of the URL, at index 0, so WisprLogoff
                // tries the most recent one first. Example: the list [A, B] with new URL B becomes
                // [B, A].
                wisprProfile.LogoffUrl.Insert(0, wisprLogoffUrl);

                string strUrlList = "";
                foreach (string url in wisprProfile.LogoffUrl)
                {
                    strUrlList = strUrlList + " " + url;
                }
                logger.Log(TraceLevel.Info, strFunctionName + ": LoginSucceeded; LogoffURL = {0}", strUrlList);
                return WisprReturnCode.LoginSucceeded;
            }

            return WisprReturnCode.AuthenticationPending;
        }

        /// <summary>
        /// Polls as long as each answer is pending, sleeping the server-given number of seconds
        /// between polls; returns true on login success and false on any failure.
        /// </summary>
        private static bool DoLoginPolling()
        {
            WisprResult result = null;
            int tryNr = 0;
            do
            {
                result = HttpGetPolling(loginResultsUrl, 1000 * wisprProfile.PollingTimeout, wisprProfile.UserAgent);
                WisprReturnCode wisprReturnCode = CheckWisprLoginResult(result, "DoLoginPolling()");

                if (wisprReturnCode != WisprReturnCode.AuthenticationPending)
                {
                    if (wisprReturnCode == WisprReturnCode.LoginSucceeded)
                    {
                        // Success
                        return true;
                    }
                    // Error
                    return false;
                }
                // A pending code here can only come from a successful poll result, so the cast
                // holds and number carries the delay from result[3].
                int number = ((WisprSuccess)result).number;
                logger.Log(TraceLevel.Info, "DoLoginPolling(): delay = {0}, {1}({2})", number.ToString(), wisprReturnCode.ToString(), ++tryNr);
                Thread.Sleep(1000 * number);
            }
            while (true);
        }

        /// <summary>
        /// Runs the UkWisprAuth plug-in with two string builders: the IMSI, and an empty buffer
        /// with capacity 65 that the plug-in fills with the password.
        /// </summary>
        private static string GetWisprPassword4UK(string userName)
        {
            logger.Log(TraceLevel.Verbose, "GetWisprPassword4UK(1): enter;");

            QualaliaPlugin plugin = GetWisprAuthPlugIn("UkWisprAuth");
            if (plugin == null)
            {
                return null;
            }

            string password = "";
            try
            {
                StringBuilder IMSI = new StringBuilder(sim.IMSI, 17);
                StringBuilder pwd = new StringBuilder(65);
                // A StringBuilder[] is passed as object[] so the plug-in can write into the second
                // builder; the password is then read back from that same array.
                object[] result = new StringBuilder[] { IMSI, pwd };
                int returnValue = (int)plugin.Execute(result, MisaliaSettings.Profile);
                password = result[1].ToString();
                logger.Log(TraceLevel.Info, "GetWisprPassword4UK(2): IMSI = {0}; User-Name = '{1}'", sim.IMSI, userName);
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, "GetWisprPassword4UK(3): " + ex.ToString());
                lastResult = WlanSessionResult.PlugInException;
                return null;
            }

            if (string.IsNullOrEmpty(password))
            {
                logger.Log(TraceLevel.Error, "GetWisprPassword4UK(4): UkWisprAuth password is empty!");
                lastResult = WlanSessionResult.PlugInException;
                return null;
            }

            logger.Log(TraceLevel.Verbose, "GetWisprPassword4UK(5): exit; success");
            return password;
        }

        /// <summary>
        /// Fetches the password from the NeufAuth plug-in using the stored normalized MSISDN and
        /// the IMSI.
        /// </summary>
        private static string GetWisprPassword4SFR(string userName)
        {
            logger.Log(TraceLevel.Verbose, "GetWisprPassword4SFR(1): enter; username = " + userName);

            if (userName.Equals("0600000000@wlan.example"))
            {
                logger.Log(TraceLevel.Info, "GetWisprPassword4SFR(): Test-User; User-Name = '{0}'", userName);
                return "TEST_USER_PASSWORD";
            }

            QualaliaPlugin plugin = GetWisprAuthPlugIn("NeufAuth");
            if (plugin == null)
            {
                return null;
            }

            string password = "";
            string[] param = new string[] { normMSISDN, sim.IMSI };

            try
            {
                password = (string)plugin.Execute(param, MisaliaSettings.Profile);
                logger.Log(TraceLevel.Info, "GetWisprPassword4SFR(2): IMSI = {0}; User-Name = '{1}'", sim.IMSI, userName);
            }
            catch (Exception ex)
            {
                // A "bad password" message returns null without changing lastResult, while other
                // exceptions set PlugInException; in both cases GetPassword retries.
                if (ex.Message == "bad password")
                {
                    logger.Log(TraceLevel.Warning, "GetWisprPassword4SFR(3): exit; error => bad password");
                    return null;
                }
                logger.Log(TraceLevel.Error, "GetWisprPassword4SFR(4): error;" + ex.ToString());
                lastResult = WlanSessionResult.PlugInException;
                return null;
            }

            if (string.IsNullOrEmpty(password))
            {
                logger.Log(TraceLevel.Error, "GetWisprPassword4SFR(5): SFR_WisprAuth password is empty!");
                lastResult = WlanSessionResult.PlugInException;
                return null;
            }

            logger.Log(TraceLevel.Verbose, "GetWisprPassword4SFR(6): exit; success;");
            return password;
        }

        /// <summary>
        /// Looks up a plug-in by name and activates it only when it is an OnStart plug-in that is
        /// still Inactive; the plug-in is returned in whatever state results.
        /// </summary>
        private static QualaliaPlugin GetWisprAuthPlugIn(string pluginName)
        {
            QualaliaPlugin plugin = OpcoSettings.Profile.OpcoPlugins[pluginName];

            if (plugin == null)
            {
                logger.Log(TraceLevel.Error, "GetWisprAuthPlugIn(): {0} plug-in is missing", pluginName);
                lastResult = WlanSessionResult.PlugInException;
                return null;
            }
            logger.Log(TraceLevel.Info, "GetWisprAuthPlugIn(): {0} plug-in found", pluginName);

            if ((plugin.StartMode == StartPlugin.OnStart) && (plugin.State == PluginState.Inactive))
            {
                plugin.Activate();
            }
            logger.Log(TraceLevel.Info, "GetWisprAuthPlugIn(): {0} is activated", pluginName);
            return plugin;
        }

        /// <summary>
        /// Calls the lookup once and retries up to 10 times, one second apart, while it returns
        /// null, so a lasting failure costs about 10 seconds and 11 calls.
        /// </summary>
        private static string GetPassword(string userName, GetPasswordDelegate getPassword)
        {
            string password = getPassword(userName);

            for (int i = 1; (password == null) && (i < 11); i++)
            {
                Thread.Sleep(1000);
                password = getPassword(userName);
            }

            return password;
        }

        /// <summary>
        /// Tries each stored logoff URL in list order and stops at the first success. A
        /// BusinessLogicException aborts at once; other failures move on to the next URL, and if
        /// all fail, lastResult keeps the value set by the last failure.
        /// </summary>
        internal static bool WisprLogoff()
        {
            // Reset here too, which matters when LoadLoginURL calls this method in the middle of a
            // login.
            lastResult = WlanSessionResult.Success;

            if (!IsWisprProfileValid())
            {
                return false;
            }
            // An empty list is an error, because there is no URL to request.
            if (wisprProfile.LogoffUrl.Count < 1)
            {
                logger.Log(TraceLevel.Error, "WisprLogoff(): logoff URL is empty!");
                lastResult = WlanSessionResult.BusinessLogicException;
                return false;
            }
            foreach (string uri in wisprProfile.LogoffUrl)
            {
                WisprResult result = HttpGetLogoff(uri, 1000 * wisprProfile.LogoffTimeout, wisprProfile.UserAgent);

                if (result is WisprFailure)
                {
                    // try next wisprProfile.LogoffUrl[n]
                    WisprFailureType wisprFailureType = ((WisprFailure)result).type;
                    if (wisprFailureType == WisprFailureType.BusinessLogicException)
                    {
                        logger.Log(TraceLevel.Error, "WisprLogoff: WisprFailure = {0}", wisprFailureType.ToString());
                        lastResult = WlanSessionResult.BusinessLogicException;
                        return false;
                    }
                    else
                    {
                        logger.Log(TraceLevel.Warning, "WisprLogoff: WisprFailure = {0}", wisprFailureType.ToString());
                    }
                }
                else
                {
                    logger.Log(TraceLevel.Info, "WisprLogoff: {0}", ((WisprSuccess)result).type.ToString());
                    lastResult = WlanSessionResult.Success;
                    return true;
                }
            }
            return false;
        }
        #endregion
    }
}
