/*
 * Talks to one modem's HTTP interface. GET commands are read into typed response objects, and POST
 * commands carry a body built by GetRequestString with the Token. Every call handles a result the
 * same way: an ErrorResponse is logged and turned into null or false, and an object of an
 * unexpected type is logged as a serializer error. Most methods also catch exceptions, log them
 * and return the same failure value. The handler keeps only the base URL, the supported-device
 * descriptor and the Token, so Token has to be assigned before any POST method for the request to
 * carry it. SelectProfile is the one multi-step flow: it queries profiles, creates one if needed,
 * then queries again.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using System.Xml.Serialization;

namespace Galrotro.Jalnetia.Quickstartsdk.Galvorio
{
    internal class GalvorioRndisDeviceHandler : Galrotro.Jalnetia.Quickstartsdk.Internal.IRndisDeviceHandler
    {
        /// <summary>
        /// GET calls pass this base and the command path to SendGetCommand separately. POST calls
        /// instead concatenate them with no separator, so the base must end with one: a base ending
        /// in "/api/" plus "dialup/dial" gives ".../api/dialup/dial".
        /// </summary>
        private string deviceUrlString = null;

        /// <summary>
        /// Passed as the timeout to every GET in this class.
        /// </summary>
        private const int shortTimeOut = 10000;
        private const int longTomeOut = 20000;

        #region Galvorio Commands

        /// <summary>
        /// Paths relative to deviceUrlString; several are shared between a GET and a POST on the
        /// same resource.
        /// </summary>
        private const string getTokenCommand = "global/token";
        private const string deviceInfoCommand = "device/information";
        private const string apiVersionCommand = "device/api-version";
        private const string deviceModeCommand = "device/mode";
        /// <summary>
        /// Same path as setNetworkCommand: GET reads the network mode, and POST (SetNetwork)
        /// changes it.
        /// </summary>
        private const string queryNetworkCommand = "net/network";
        private const string setNetworkCommand = "net/network";
        private const string dialUpCommand = "dialup/dial";
        private const string connectionSettingsCommand = "dialup/connection";
        /// <summary>
        /// Also the POST target for CreateNewProfile and SetProfile, not only the GET profile list.
        /// </summary>
        private const string queryProfilesCommand = "dialup/profiles";
        private const string queryNewEventCommand = "monitoring/checknews";
        private const string sendUssdCommand = "ussd/send";
        private const string releaseUssdSessionCommand = "ussd/release";
        private const string getUssdResponseCommand = "ussd/get";
        private const string getWiFiBasicSettingsCommand = "wlan/basic-settings";
        private const string getWiFiSecurityCommand = "wlan/security-settings";
        private const string getWiFiHostListCommand = "wlan/host-list";

        #endregion

        #region Implementation of IRndisDeviceHandler

        /// <summary>
        /// Only used as the argument to the device-info Convert call in GetRndisDeviceInfo.
        /// </summary>
        private readonly Galrotro.Jalnetia.Quickstartsdk.Internal.QsDevice supportedDevice;

        /// <summary>
        /// Passed to GetRequestString by every POST in this class. No method here assigns it,
        /// including GetSecurityToken.
        /// </summary>
        public string Token { get; set; }

        /// <summary>
        /// Only stores its arguments; no request is made until a method is called.
        /// </summary>
        public GalvorioRndisDeviceHandler(string uri, Galrotro.Jalnetia.Quickstartsdk.Internal.QsDevice supportedDevice)
        {
            this.deviceUrlString = uri;
            this.supportedDevice = supportedDevice;
        }

        /// <summary>
        /// Fetches a token from the device and returns it without storing it in Token. Returns null
        /// on an HTTP error, an unexpected response type or an exception.
        /// </summary>
        public string GetSecurityToken()
        {
            SecurityResponse SecResp = null;
            try
            {
                object response = CommonFunctions.SendGetCommand(deviceUrlString, getTokenCommand, "GET", shortTimeOut, "text", typeof (SecurityResponse));

                // SendGetCommand reports HTTP failures as an ErrorResponse object rather than
                // throwing, so each method checks for it first.
                if (response is ErrorResponse)
                {
                    ErrorResponse error = response as ErrorResponse;
                    CommonObjects.Level0.Logger.Log(TraceLevel.Error, "GalvorioRndisDeviceHandler.GetRndisDeviceInfo(1). Http error code " + error.Code + ". Description " + error.Message);
                    return null;
                }

                // A null response also fails this type test, so it ends up in the serializer-error
                // branch.
                if (response is SecurityResponse)
                    SecResp = response as SecurityResponse;
                else
                {
                    CommonObjects.Level0.Logger.Log(TraceLevel.Error, "XML serializer error.");
                    return null;
                }

                return SecResp.Token;
            }
            catch (Exception exc)
            {
                CommonObjects.Level0.Logger.Log(TraceLevel.Error, exc.ToString());
                return null;
            }
        }

        /// <summary>
        /// Only writes the device's connection settings to the log; nothing is returned or kept on
        /// the handler.
        /// </summary>
        public void QueryConnectionSetting()
        {
            ConnectionSettingsResponse resp = null;

            try
            {
                object response = CommonFunctions.SendGetCommand(deviceUrlString, connectionSettingsCommand, "GET", shortTimeOut, "text", typeof(ConnectionSettingsResponse));

                if (response is ErrorResponse)
                {
                    ErrorResponse error = response as ErrorResponse;
                    CommonObjects.Level0.Logger.Log(TraceLevel.Error, "GalvorioRndisDeviceHandler.QueryConnectionSetting(). Http error code " + error.Code + ". Description " + error.Message);
                    return;
                }

                if (response is ConnectionSettingsResponse)
                {
                    resp = response as ConnectionSettingsResponse;
                    CommonObjects.Level0.Logger.Log(TraceLevel.Info, "GalvorioRndisDeviceHandler.QueryConnectionSetting(). " +
                        "ConnectMode " + resp.ConnectMode + " RoamAutoConnectEnable " + resp.RoamAutoConnectEnable + " AutoReconnect " + resp.AutoReconnect +
                        " RoamAutoReconnectEnable " + resp.RoamAutoReconnectEnable + " ReconnectInterval " + resp.ReconnectInterval + " MaxIdleTime " + resp.MaxIdleTime);
                }
                else
                {
                    CommonObjects.Level0.Logger.Log(TraceLevel.Error, "XML serializer error.");
                }
            }
            catch (Exception exc)
            {
                CommonObjects.Level0.Logger.Log(TraceLevel.Error, exc.ToString());
            }
        }

        /// <summary>
        /// Serializes the given settings together with the Token and posts them to the connection
        /// path. Returns true only when the reply text contains "OK".
        /// </summary>
        public bool ChangeConnectingSettings(ConnectionSettingsRequest settings)
        {
            string queryUrl = deviceUrlString + connectionSettingsCommand;

            string request = CommonFunctions.GetRequestString(settings, string.Empty, string.Empty, string.Empty, typeof (ConnectionSettingsRequest), Token);

            try
            {
                object response = CommonFunctions.SendPostCommand(queryUrl, request, typeof (string));

                if (response is ErrorResponse)
                {
                    ErrorResponse error = response as ErrorResponse;
                    CommonObjects.Level0.Logger.Log(TraceLevel.Error, "GalvorioRndisDeviceHandler.ChangeConnectingSettings(" + settings + "). Http error code " + error.Code + ". Description " + error.Message);
                    return false;
                }

                if (response is string)
                {
                    string result = response as string;
                    // This is a case-sensitive substring test: a reply of "Result: OK" counts as
                    // success, but "ok" does not.
                    if (result.Contains("OK"))
                        return true;
                    return false;
                }
                else
                {
                    CommonObjects.Level0.Logger.Log(TraceLevel.Error, "GalvorioRndisDeviceHandler.DialUp().XML serializer error.");
                    return false;
                }
            }
            catch (Exception exc)
            {
                CommonObjects.Level0.Logger.Log(TraceLevel.Error, exc.ToString());
                return false;
            }
        }

        /// <summary>
        /// Its only effect is the logging done by QueryConnectionSetting.
        /// </summary>
        public void GetAdditionalDeviceInfos()
        {
            QueryConnectionSetting();
        }

        /// <summary>
        /// Combines two GETs: device information first, then the network mode. Unlike the other
        /// methods it has no try/catch, so exceptions from SendGetCommand reach the caller.
        /// </summary>
        public Galrotro.Jalnetia.Quickstartsdk.Internal.QuickStartDeviceData GetRndisDeviceInfo()
        {
            GalvorioRndisDeviceInfo info = null;

            object response = CommonFunctions.SendGetCommand(deviceUrlString, deviceInfoCommand, "GET", shortTimeOut, "text", typeof (GalvorioRndisDeviceInfo));

            if (response is ErrorResponse)
            {
                ErrorResponse error = response as ErrorResponse;
                CommonObjects.Level0.Logger.Log(TraceLevel.Error, "GalvorioRndisDeviceHandler.GetRndisDeviceInfo(1). Http error code " + error.Code + ". Description " + error.Message);
                return null;
            }
            
            if (response is GalvorioRndisDeviceInfo)
                info = response as GalvorioRndisDeviceInfo;
            else
            {
                CommonObjects.Level0.Logger.Log(TraceLevel.Error, "XML serializer error.");
                return null;
            }

            // Runs only after the first request succeeded, since info must be non-null before
            // SelectedRap is set on it.
            response = CommonFunctions.SendGetCommand(deviceUrlString, queryNetworkCommand, "GET", shortTimeOut, "text", typeof (GalvorioNetworkResponse));

            if (response is ErrorResponse)
            {
                ErrorResponse error = response as ErrorResponse;
                CommonObjects.Level0.Logger.Log(TraceLevel.Error, "GalvorioRndisDeviceHandler.GetRndisDeviceInfo(2). Http error code " + error.Code + ". Description " + error.Message);
                return null;
            }

            // If this reply is neither an error nor the expected type, info is still converted,
            // with SelectedRap left unset.
            if (response is GalvorioNetworkResponse)
            {
                GalvorioNetworkResponse netResponse = response as GalvorioNetworkResponse;
                info.SelectedRap = netResponse.NetworkMode;
            }
            
            return info.Convert(supportedDevice);
        }

        /// <summary>
        /// network and band become the first two values of a GalvorioNetworkRequest body. Returns
        /// true only on an "OK" reply.
        /// </summary>
        public bool SetNetwork(string network, string band)
        {
            string url = deviceUrlString + setNetworkCommand;

            string request = CommonFunctions.GetRequestString(network, band, string.Empty, string.Empty, typeof (GalvorioNetworkRequest), Token);

            try
            {
                object response = CommonFunctions.SendPostCommand(url, request, typeof (string));

                if (response is ErrorResponse)
                {
                    ErrorResponse error = response as ErrorResponse;
                    CommonObjects.Level0.Logger.Log(TraceLevel.Error, "GalvorioRndisDeviceHandler.SetNetwork(). Http error code " + error.Code + ". Description " + error.Message);
                    return false;
                }

                if (response is string)
                {
                    string result = response as string;
                    if (result.Contains("OK"))
                        return true;
                    return false;
                }
                else
                {
                    CommonObjects.Level0.Logger.Log(TraceLevel.Error, "GalvorioRndisDeviceHandler.SetNetwork().XML serializer error.");
                    return false;
                }
            }
            catch (Exception exc)
            {
                CommonObjects.Level0.Logger.Log(TraceLevel.Error, exc.ToString());
                return false;
            }
        }

        /// <summary>
        /// Dials or hangs up by posting an action of "1" for Connect or "0" for Disconnect to the
        /// dial path.
        /// </summary>
        public bool ExecuteDeviceOperation(Galrotro.Jalnetia.Quickstartsdk.Internal.DeviceOperation operation)
        {
            string url = deviceUrlString + dialUpCommand;

            string action = string.Empty;

            switch (operation)
            {
                case Quickstartsdk.Internal.DeviceOperation.Connect:
                    action = "1";
                    break;
                case Quickstartsdk.Internal.DeviceOperation.Disconnect:
                    action = "0";
                    break;
                default:
                    CommonObjects.Level0.Logger.Log(TraceLevel.Error, "GalvorioRndisDeviceHandler.DialUp(" + action + "). Notsupported operation");
                    break;
            }

            string request = CommonFunctions.GetRequestString(action, string.Empty, string.Empty, string.Empty, typeof (Dialup), Token);
            
            try
            {
                // Same success rule as the other POSTs: an ErrorResponse, a non-string reply or a
                // reply without "OK" gives false.
                object response = CommonFunctions.SendPostCommand(url, request, typeof (string));

                if (response is ErrorResponse)
                {
                    ErrorResponse error = response as ErrorResponse;
                    CommonObjects.Level0.Logger.Log(TraceLevel.Error, "GalvorioRndisDeviceHandler.DialUp(" + action + "). Http error code " + error.Code + ". Description " + error.Message);
                    return false;
                }

                if (response is string)
                {
                    string result = response as string;
                    if (result.Contains("OK"))
                        return true;
                    return false;
                }
                else
                {
                    CommonObjects.Level0.Logger.Log(TraceLevel.Error, "GalvorioRndisDeviceHandler.DialUp().XML serializer error.");
                    return false;
                }
            }
            catch (Exception exc)
            {
                CommonObjects.Level0.Logger.Log(TraceLevel.Error, exc.ToString());
                return false;
            }
        }

        /// <summary>
        /// Returns the device's profiles converted to QsProfile. It returns null for an HTTP error,
        /// an unexpected type or an exception, which callers can tell apart from an empty list.
        /// </summary>
        public List<Galrotro.Jalnetia.Quickstartsdk.Internal.QsProfile> QueryProfiles()
        {
            GalvorioProfileResponse resp = null;

            try
            {
                object response = CommonFunctions.SendGetCommand(deviceUrlString, queryProfilesCommand, "GET", shortTimeOut, "text", typeof (GalvorioProfileResponse));

                if (response is ErrorResponse)
                {
                    ErrorResponse error = response as ErrorResponse;
                    CommonObjects.Level0.Logger.Log(TraceLevel.Error, "GalvorioRndisDeviceHandler.QueryProfiles(). Http error code " + error.Code + ". Description " + error.Message);
                    return null;
                }

                if (response is GalvorioProfileResponse)
                {
                    resp = response as GalvorioProfileResponse;
                    CommonObjects.Level0.Logger.Log(TraceLevel.Verbose, string.Format("GalvorioRndisDeviceHandler.QueryProfiles().Profiles = {0}", resp.ToString()));
                    return resp.Convert();
                }
                else
                {
                    CommonObjects.Level0.Logger.Log(TraceLevel.Error, "XML serializer error.");
                    return null;
                }
            }
            catch (Exception exc)
            {
                CommonObjects.Level0.Logger.Log(TraceLevel.Error, exc.ToString());
                return null;
            }
        }

        /// <summary>
        /// Looks up the profile by APN, ignoring case; if none matches, creates one and checks
        /// again on a second pass. Returns whether the matching profile is the current one.
        /// </summary>
        public bool SelectProfile(string apn, Contracts.IJalnetiaProfile jalnetiaProfile)
        {
            // Declared outside the loop so a match found on either pass survives to the final
            // return.
            Galrotro.Jalnetia.Quickstartsdk.Internal.QsProfile currentProfile = null;
            string defaultProfilePath = string.Empty;
            string currentApn = string.Empty;
            // An explicit apn takes priority; otherwise jalnetiaProfile must not be null, because its
            // Apn is read here.
            if (string.IsNullOrEmpty(apn))
                currentApn = jalnetiaProfile.Apn;
            else
                currentApn = apn;

            // At most two passes. If pass one finds no APN match, it creates the profile, and pass
            // two re-queries to pick it up. With a jalnetiaProfile whose Apn "internet" is absent,
            // pass one creates it and pass two finds it.
            for (int attempt = 0; attempt < 2; attempt++)
            {
                List<Galrotro.Jalnetia.Quickstartsdk.Internal.QsProfile> profiles = QueryProfiles();

                CommonObjects.Level0.Logger.Log(TraceLevel.Info, "Device profiles are :");
                // QueryProfiles can return null, in which case the profiles cannot be checked.
                if (profiles == null)
                    return false;
                foreach (Galrotro.Jalnetia.Quickstartsdk.Internal.QsProfile prof in profiles)
                {
                    CommonObjects.Level0.Logger.Log(TraceLevel.Info, "Name - " + prof.Name + "; IsCurrent - " + prof.IsCurrent
                                                                         + "; ApnName - " + prof.APN);
                }

                foreach (Galrotro.Jalnetia.Quickstartsdk.Internal.QsProfile prof in profiles)
                {
                    // Matching ignores case and takes the first match in list order: an APN
                    // "Internet" matches a profile APN "internet".
                    if (prof.APN.ToLower().Equals(currentApn.ToLower()))
                    {
                        currentProfile = prof;
                        break;
                    }
                }

                if (currentProfile != null)
                    break;

                if (jalnetiaProfile == null) //it is forced to connect by apn, no information to create profile
                    break;

                if (!string.IsNullOrEmpty(defaultProfilePath))
                    SelectOrDeleteProfile("0", "0", defaultProfilePath);

                // The outcome is not checked here; the next pass's QueryProfiles shows whether
                // creation worked.
                CreateNewProfile(jalnetiaProfile);
            }

            // True only when a profile of the APN is the device's current one; none is selected here.
            return currentProfile != null && currentProfile.IsCurrent == Galrotro.Jalnetia.Quickstartsdk.Internal.QsBool.True;
        }

        /// <summary>
        /// Builds a "Custom" profile from jalnetiaProfile and posts it as a modification to the
        /// profiles path. Every null optional field becomes an empty string.
        /// </summary>
        private void CreateNewProfile(Contracts.IJalnetiaProfile jalnetiaProfile)
        {
            Profile profile = new Profile();
            profile.Index = string.Empty;
            profile.IsValid = "1";
            profile.Name = "Custom";
            profile.ApnName = jalnetiaProfile.Apn;
            profile.ApnIsStatic = "1";
            profile.DialUpNum = string.Empty;
            profile.IpIsStatic = "0";
            profile.DnsIsStatic = "1";
            if (jalnetiaProfile.User != null)
                profile.Username = jalnetiaProfile.User;
            else
                profile.Username = string.Empty;
            if (jalnetiaProfile.Password != null)
                profile.Password = jalnetiaProfile.Password;
            else
                profile.Password = string.Empty;
            if (jalnetiaProfile.IpAddress != null)
                profile.IpAddress = jalnetiaProfile.IpAddress.ToString();
            else
                profile.IpAddress = string.Empty;
            if (jalnetiaProfile.Dns1 != null)
                profile.PrimaryDns = jalnetiaProfile.Dns1.ToString();
            else
                profile.PrimaryDns = string.Empty;
            if (jalnetiaProfile.Dns2 != null)
                profile.SecondaryDns = jalnetiaProfile.Dns2.ToString();
            else
                profile.SecondaryDns = string.Empty;
            // PAP maps to "1" and CHAP to "2"; every other security value maps to "0".
            switch (jalnetiaProfile.Security)
            {
                case Contracts.JalnetiaSecurity.PAP:
                    profile.AuthMode = "1";
                    break;
                case Contracts.JalnetiaSecurity.CHAP:
                    profile.AuthMode = "2";
                    break;
                default:
                    profile.AuthMode = "0";
                    break;
            }
            profile.ReadOnly = "0";

            string url = deviceUrlString + queryProfilesCommand;

            // Matches the request in SetProfile except that SetDefault is "0" here instead of "1".
            GalvorioProfileRequest req = new GalvorioProfileRequest();
            req.SetDefault = "0";
            req.Modify = "1";
            req.Delete = "0";
            req.ProfileToSet = profile;
            
            string request = CommonFunctions.GetRequestString(req, string.Empty, string.Empty, string.Empty, typeof (GalvorioProfileRequest), Token);

            try
            {
                // Only an ErrorResponse is logged. Any other reply body is ignored, and nothing is
                // returned to the caller.
                object response = CommonFunctions.SendPostCommand(url, request, typeof (string));

                if (response is ErrorResponse)
                {
                    ErrorResponse error = response as ErrorResponse;
                    CommonObjects.Level0.Logger.Log(TraceLevel.Error, "GalvorioRndisDeviceHandler.CreateNewProfile(). Http error code " + error.Code + ". Description " + error.Message);
                    return;
                }
            }
            catch (Exception exc)
            {
                CommonObjects.Level0.Logger.Log(TraceLevel.Error, exc.ToString());
            }
        }

        public bool SelectOrDeleteProfile(string defaultProfileIndex, string modifyProfileIndex, string deleteProfileIndex)
        {
            return true;
        }

        /// <summary>
        /// Posts the given profile with SetDefault, Modify and Delete set to "1", "1" and "0".
        /// Returns true only when the reply contains "OK".
        /// </summary>
        public bool SetProfile(Profile profile)
        {
            string url = deviceUrlString + queryProfilesCommand;

            GalvorioProfileRequest req = new GalvorioProfileRequest();
            req.ProfileToSet = profile;
            req.Delete = "0";
            req.SetDefault = "1";
            req.Modify = "1";

            string request = CommonFunctions.GetRequestString(req, string.Empty, string.Empty, string.Empty, typeof (GalvorioProfileRequest), Token);

            try
            {
                object response = CommonFunctions.SendPostCommand(url, request, typeof (string));

                if (response is ErrorResponse)
                {
                    ErrorResponse error = response as ErrorResponse;
                    CommonObjects.Level0.Logger.Log(TraceLevel.Error, "GalvorioRndisDeviceHandler.SetProfile(). Http error code " + error.Code + ". Description " + error.Message);
                    return false;
                }

                if (response is string)
                {
                    string result = response as string;
                    if (result.Contains("OK"))
                        return true;
                    return false;
                }
                else
                {
                    CommonObjects.Level0.Logger.Log(TraceLevel.Error, "GalvorioRndisDeviceHandler.SetProfile().XML serializer error.");
                    return false;
                }
            }
            catch (Exception exc)
            {
                CommonObjects.Level0.Logger.Log(TraceLevel.Error, exc.ToString());
                return false;
            }
        }

        /// <summary>
        /// Polls the device for news events and converts them. It returns null on an HTTP error, an
        /// unexpected type or an exception.
        /// </summary>
        public List<Galrotro.Jalnetia.Quickstartsdk.Internal.QsNewsEvent> QueryNewEvent()
        {
            NewEventResponse resp = null;

            try
            {
                object response = CommonFunctions.SendGetCommand(deviceUrlString, queryNewEventCommand, "GET", shortTimeOut, "text", typeof (NewEventResponse));

                if (response is ErrorResponse)
                {
                    ErrorResponse error = response as ErrorResponse;
                    CommonObjects.Level0.Logger.Log(TraceLevel.Error, "GalvorioRndisDeviceHandler.QueryNewEvent(). Http error code " + error.Code + ". Description " + error.Message);
                    return null;
                }

                if (response is NewEventResponse)
                {
                    resp = response as NewEventResponse;
                    return resp.Convert();
                }
                else
                {
                    CommonObjects.Level0.Logger.Log(TraceLevel.Error, "XML serializer error.");
                    return null;
                }
            }
            catch (Exception exc)
            {
                CommonObjects.Level0.Logger.Log(TraceLevel.Error, exc.ToString());
                return null;
            }
        }

        /// <summary>
        /// Only submits the USSD string. A true result means the device accepted it with "OK"; the
        /// network's reply is read later by GetUssdResponse.
        /// </summary>
        public bool SendUssd(string ussdCommand)
        {
            GalvorioUssdData ussdData = new GalvorioUssdData();
            ussdData.content = ussdCommand;

            string url = deviceUrlString + sendUssdCommand;

            string request = CommonFunctions.GetRequestString(ussdData, string.Empty, string.Empty, string.Empty, typeof (GalvorioUssdData), Token);

            try
            {
                object response = CommonFunctions.SendPostCommand(url, request, typeof (string));

                if (response is ErrorResponse)
                {
                    ErrorResponse error = response as ErrorResponse;
                    CommonObjects.Level0.Logger.Log(TraceLevel.Error, "GalvorioRndisDeviceHandler.SendUssd(" + ussdCommand + "). Http error code " + error.Code + ". Description " + error.Message);
                    return false;
                }

                if (response is string)
                {
                    string result = response as string;
                    if (result.Contains("OK"))
                        return true;
                    return false;
                }
                else
                {
                    CommonObjects.Level0.Logger.Log(TraceLevel.Error, "GalvorioRndisDeviceHandler.SendUssd().XML serializer error.");
                    return false;
                }
            }
            catch (Exception exc)
            {
                CommonObjects.Level0.Logger.Log(TraceLevel.Error, exc.ToString());
                return false;
            }
        }

        /// <summary>
        /// Failures are only logged, so the caller cannot tell whether the session was released.
        /// </summary>
        public void ReleaseUssdSession()
        {
            try
            {
                object response = CommonFunctions.SendGetCommand(deviceUrlString, releaseUssdSessionCommand, "GET", shortTimeOut, "text", typeof (string));

                if (response is ErrorResponse)
                {
                    ErrorResponse error = response as ErrorResponse;
                    CommonObjects.Level0.Logger.Log(TraceLevel.Error, "GalvorioRndisDeviceHandler.ReleaseUssdSession(). Http error code " + error.Code + ". Description " + error.Message);
                }
            }
            catch (Exception exc)
            {
                CommonObjects.Level0.Logger.Log(TraceLevel.Error, exc.ToString());
            }
        }

        /// <summary>
        /// Returns the content of the pending USSD reply. It returns null on an HTTP error, an
        /// unexpected type or an exception.
        /// </summary>
        public string GetUssdResponse()
        {
            GalvorioUssdResponse resp = null;

            try
            {
                object response = CommonFunctions.SendGetCommand(deviceUrlString, getUssdResponseCommand, "GET", shortTimeOut, "text", typeof (GalvorioUssdResponse));

                if (response is ErrorResponse)
                {
                    ErrorResponse error = response as ErrorResponse;
                    CommonObjects.Level0.Logger.Log(TraceLevel.Error, "GalvorioRndisDeviceHandler.GetUssdResponse(). Http error code " + error.Code + ". Description " + error.Message);
                    return null;
                }

                if (response is GalvorioUssdResponse)
                {
                    resp = response as GalvorioUssdResponse;
                    return resp.content;
                }
                else
                {
                    CommonObjects.Level0.Logger.Log(TraceLevel.Error, "XML serializer error.");
                    return null;
                }
            }
            catch (Exception exc)
            {
                CommonObjects.Level0.Logger.Log(TraceLevel.Error, exc.ToString());
                return null;
            }
        }
        
        /// <summary>
        /// Blocks the calling thread for a fixed 200 ms whatever op is passed.
        /// </summary>
        public void WaitingForResultExecutingOperation(Galrotro.Jalnetia.Quickstartsdk.Internal.DeviceOperation op)
        {
            System.Threading.Thread.Sleep(200);
        }

        #endregion
    }
}
