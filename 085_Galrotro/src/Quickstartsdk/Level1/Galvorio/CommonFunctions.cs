/*
 * Exchanges XML over HTTP with a Galvorio endpoint and converts its string-coded replies into the
 * SDK's own data types. GetRequestString builds the XML body for a request type and adds the token
 * where that type takes one. SendGetCommand and SendPostCommand send a request, test the reply
 * with IsErrorResponse, and return either an ErrorResponse or an object of the requested type. The
 * Convert overloads then map the numeric status codes in those objects onto network, profile,
 * device, SIM, SMS, PLMN and event data, with fallbacks for unknown codes. All XML parsing goes
 * through CreateSafeReader, and the request methods share informationLock.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using Quickstartsdk.Level0;
using CommonObjects.Level0;
using Contracts = Galrotro.Jalnetia.Contracts;
using System.Diagnostics;

namespace Quickstartsdk.Level1.Galvorio
{
    internal static class CommonFunctions
    {
        /// <summary>
        /// Sends a GET to url + command and deserializes the reply into responseType. A reply body
        /// whose root element is that of ErrorResponse is returned as an ErrorResponse instead, so
        /// callers must check the returned type.
        /// </summary>
        internal static object SendGetCommand(string url, string command, int timeout, Type responseType)
        {
            // The lock is held for the whole request, including the wait for the reply, so a slow
            // GET also holds up SendPostCommand and GetRequestString calls on other threads.
            lock (informationLock)
            {
                StringBuilder sb = new StringBuilder();

                sb.Append(url);
                // url and command are joined with no separator and no encoding, so any slash
                // between them must already be in one of the two strings.
                sb.Append(command);

                System.IO.Stream ReceiveStream = null;

                System.Net.HttpWebResponse WebResp = null;

                // The as-cast gives null when the URL does not produce an HTTP request, for
                // example a file URL. WebResp then stays null, and the method logs and returns
                // null without sending anything.
                System.Net.HttpWebRequest WebRequestObject = System.Net.WebRequest.Create(sb.ToString()) as System.Net.HttpWebRequest;

                //Setup the web request

                if (WebRequestObject != null)
                {
                    WebRequestObject.Method = "GET";

                    // This is set on the ServicePoint, which .NET shares among requests to the
                    // same host, so it applies to later requests there as well as to this GET.
                    WebRequestObject.ServicePoint.Expect100Continue = false;

                    //Request Timeout
                    WebRequestObject.Timeout = timeout;

                    WebRequestObject.ContentType = "text";

                    // GetResponse waits up to timeout milliseconds. A timeout, a failed connection
                    // or an HTTP error status raises a WebException, which is not caught here and
                    // reaches the caller.
                    WebResp = (System.Net.HttpWebResponse)WebRequestObject.GetResponse();
                }

                if (WebResp != null)
                {
                    ReceiveStream = WebResp.GetResponseStream();

                    StreamReader ReadStream = new StreamReader(ReceiveStream);

                    // The body is read into one string because it is parsed twice: once by
                    // IsErrorResponse and once by the deserializer for the chosen type.
                    string ResponseString = ReadStream.ReadToEnd();

                    ReceiveStream.Close();

                    // Only a reply whose root element is that of ErrorResponse takes this branch.
                    if (IsErrorResponse(ResponseString))
                    {
                        // GetLastError returns null when the error body fails to deserialize, so
                        // this branch can also give null.
                        return GetLastError(ResponseString);
                    }

                    // A body that does not deserialize as responseType gives null, the same as a
                    // missing response, so the return value alone does not tell the two cases
                    // apart.
                    return GetResponseObject(ResponseString, responseType);
                }
                LogError("GalvorioRndisSimHandler.SendGetCommand(). Response streem is null.");
                return null;
            }
        }

        /// <summary>
        /// Posts postData as UTF-8 to url and returns one of four things: an ErrorResponse, the raw
        /// body when typeOfResponse is string, an object of typeOfResponse, or null when there is
        /// no response or deserialization fails. It shares informationLock with SendGetCommand.
        /// </summary>
        internal static object SendPostCommand(string url, string postData, Type typeOfResponse)
        {
            lock (informationLock)
            {
                //Setup the web request

                var WebRequestObject = System.Net.WebRequest.Create(url);

                WebRequestObject.Method = "POST";

                //Request Timeout

                WebRequestObject.Timeout = 60000;

                // The body is encoded before ContentLength is set, so the length counts bytes, not
                // characters; "é" is one character but two UTF-8 bytes.
                byte[] PostBytes = Encoding.UTF8.GetBytes(postData);

                WebRequestObject.ContentType = "text";

                WebRequestObject.ContentLength = PostBytes.Length;

                var PostStream = WebRequestObject.GetRequestStream();

                PostStream.Write(PostBytes, 0, PostBytes.Length);

                PostStream.Close();

                // Unlike SendGetCommand, the timeout here is fixed at 60000 ms, 60 seconds. A
                // WebException from a timeout or an HTTP error status is not caught and reaches
                // the caller.
                var WebResp = WebRequestObject.GetResponse();

                if (WebResp != null)
                {
                    var ReceiveStream = WebResp.GetResponseStream();

                    var ReadStream = new StreamReader(ReceiveStream);

                    string ResponseString = ReadStream.ReadToEnd();

                    ReceiveStream.Close();

                    // The error check runs before the string shortcut below, so even a caller
                    // asking for a string gets an ErrorResponse object when the body's root
                    // element is that of ErrorResponse.
                    if (IsErrorResponse(ResponseString))
                    {
                        return GetLastError(ResponseString);
                    }
                    if (typeOfResponse == typeof (string))
                    {
                        return ResponseString;
                    }

                    return GetResponseObject(ResponseString, typeOfResponse);
                }
                LogError("GalvorioRndisSimHandler.SendPostCommand(). Response streem is null.");
                return null;
            }
        }

        /// <summary>
        /// Deserializes an error reply into ErrorResponse. If the text is not a valid ErrorResponse
        /// document, it logs the exception and returns null.
        /// </summary>
        internal static ErrorResponse GetLastError(string errorString)
        {
            ErrorResponse result = null;
            MemoryStream memStream = null;
            try
            {
                memStream = new MemoryStream();

                // Unlike the other parsers here, this uses ASCII, so any non-ASCII character in
                // the reply becomes '?' before parsing.
                var sendBytes = Encoding.ASCII.GetBytes(errorString);

                memStream.Write(sendBytes, 0, sendBytes.Length);

                memStream.Position = 0;

                XmlSerializer lastResponse = new XmlSerializer(typeof(ErrorResponse));

                result = (ErrorResponse)lastResponse.Deserialize(CreateSafeReader(memStream));

                memStream.Close();

                return result;
            }
            catch (Exception e)
            {
                LogError(e.ToString());
            }
            finally
            {
                if (memStream != null)
                    memStream.Close();
            }

            return result;
        }

        /// <summary>
        /// Deserializes responseString as type. Any failure, such as malformed XML or a root
        /// element that doesn't match type, is logged and gives null.
        /// </summary>
        internal static object GetResponseObject(string responseString, Type type)
        {
            MemoryStream memStream = null;

            try
            {
                memStream = new MemoryStream();

                var bytes = Encoding.UTF8.GetBytes(responseString);

                memStream.Write(bytes, 0, bytes.Length);

                memStream.Position = 0;

                XmlSerializer lastResponse = new XmlSerializer(type);

                object result = lastResponse.Deserialize(CreateSafeReader(memStream));

                memStream.Close();

                return result;
            }
            catch (Exception e)
            {
                LogError(e.ToString());
                if (memStream != null)
                    memStream.Close();
                return null;
            }
        }

        /// <summary>
        /// Reports whether the reply's root element is the one ErrorResponse deserializes from.
        /// CanDeserialize looks at the element name and namespace, not the content. Text that isn't
        /// well-formed XML at its start makes the reader throw, and the catch returns false.
        /// </summary>
        private static bool IsErrorResponse(string responseString)
        {
            try
            {
                using (XmlReader reader = CreateSafeReader(new MemoryStream(Encoding.UTF8.GetBytes(responseString))))
                {
                    return new XmlSerializer(typeof(ErrorResponse)).CanDeserialize(reader);
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Builds the reader used by every parser in this class. DOCTYPE declarations are skipped
        /// instead of processed, and with no XmlResolver no external entities or documents are
        /// fetched during parsing.
        /// </summary>
        private static XmlReader CreateSafeReader(Stream stream)
        {
            XmlReaderSettings settings = new XmlReaderSettings();
            settings.DtdProcessing = DtdProcessing.Ignore;
            settings.XmlResolver = null;
            return XmlReader.Create(stream, settings);
        }

        /// <summary>
        /// Builds the XML body for the request type chosen by requestType; each branch gives the
        /// params a different meaning. A requestType that matches no branch returns an empty
        /// string. Any exception, such as a param of the wrong type, is logged and returns null.
        /// </summary>
        internal static string GetRequestString(object param1, object param2, string param3, string param4, Type requestType, string token)
        {
            lock (informationLock)
            {
                string result = string.Empty;
                Stream stream = null;
                try
                {
                    // For a PIN request, param1 is the operation type text, param2 the current
                    // PIN, param3 the new PIN and param4 the PUK; param1 and param2 become null
                    // when they are not strings.
                    if (requestType == typeof(PinOperationRequest))
                    {
                        PinOperationRequest request = new PinOperationRequest();

                        request.OperateType = param1 as string;
                        request.CurrentPin = param2 as string;
                        request.NewPin = param3;
                        request.PukCode = param4;
                        request.Token = token;

                        result = Convert(request);
                    }
                    else if (requestType == typeof(DialUpRequest))
                    {
                        DialUpRequest request = new DialUpRequest();
                        // Only param1, the action text, and the token are used for a dial-up
                        // request.
                        request.Action = param1 as string;
                        request.Token = token;
                        result = Convert(request);
                    }
                    else if (requestType == typeof(SetProfileRequest))
                    {
                        // param1 must already be a SetProfileRequest, and the token is written
                        // into that same object. Any other type makes the as-cast null, the next
                        // line throws, and the method returns null.
                        SetProfileRequest request = param1 as SetProfileRequest;
                        request.Token = token;
                        result = Convert(request);
                    }
                    else if (requestType == typeof(QuerySmsListRequest))
                    {
                        // Here, and for SetSmsSettingsRequest below, param1 is cast and serialized
                        // without setting a token. A param1 of another type throws
                        // InvalidCastException and leads to the null return.
                        QuerySmsListRequest request = (QuerySmsListRequest)param1;
                        result = Convert(request);
                    }
                    else if (requestType == typeof(SetSmsSettingsRequest))
                    {
                        SetSmsSettingsRequest request = (SetSmsSettingsRequest)param1;
                        result = Convert(request);
                    }
                    else if (requestType == typeof(DeleteSmsRequest))
                    {
                        DeleteSmsRequest request = new DeleteSmsRequest();
                        // param1 must be a string array of message indexes; any other type throws
                        // and leads to the null return.
                        request.Index = (string[])param1;
                        request.Token = token;
                        result = Convert(request);
                    }
                    else if (requestType == typeof(Quickstartsdk.Level0.SendSmsRequest))
                    {
                        // For an SMS, param1 is the XML text of a SendSmsRequest rather than an
                        // object: it is parsed, given the token, then serialized again.
                        XmlSerializer serializer = new XmlSerializer(typeof(Quickstartsdk.Level0.SendSmsRequest));
                        stream = new MemoryStream();

                        var bytes = Encoding.UTF8.GetBytes(param1 as string);

                        stream.Write(bytes, 0, bytes.Length);

                        stream.Position = 0;

                        var request = (Quickstartsdk.Level0.SendSmsRequest)serializer.Deserialize(CreateSafeReader(stream));
                        request.Token = token;

                        stream = new MemoryStream();
                        serializer.Serialize(stream, request);

                        stream.Position = 0;

                        StreamReader reader = new StreamReader(stream);
                        result = reader.ReadToEnd();

                        stream.Close();
                    }
                    else if (requestType == typeof(SendUssdRequest))
                    {
                        // param1 must be a SendUssdRequest, and, as with profiles, the token is
                        // set on the caller's own object.
                        SendUssdRequest request = (SendUssdRequest)param1;
                        request.Token = token;
                        result = Convert(request);
                    }
                    // Still holds the empty string when requestType matched no branch above.
                    return result;
                }
                catch (Exception e)
                {
                    LogError(e.ToString());
                    if (stream != null)
                        stream.Close();
                    // null marks a failure while building the body, unlike the empty string
                    // returned for an unknown type.
                    return null;
                }
            }
        }

        /// <summary>
        /// Returns 0 for anything int.Parse rejects, such as null, "abc" or "99999999999", which is
        /// beyond int range; "3" gives 3. A real zero and a parse failure therefore look the same.
        /// </summary>
        internal static int ConvertToInt(string data)
        {
            int result = 0;
            try
            {
                result = int.Parse(data);
            }
            catch
            {
                return 0;
            }
            return result;
        }

        /// <summary>
        /// Maps a network type code to a radio access technology; for example, "4" gives UMTS and
        /// "9" gives HSPAPlus. Codes "8" and "10" to "12" return Unknown without logging. Any other
        /// code, including null, is logged through Logger directly, without the JalnetiaManager
        /// prefix, and also returns Unknown.
        /// </summary>
        private static Contracts.JalnetiaRadioAccessTechnology GetBearer(string api)
        {
            switch (api)
            {
                case "2":
                    return Contracts.JalnetiaRadioAccessTechnology.JalnetiaRadioAccessTechnologyGPRS;
                case "3":
                    return Contracts.JalnetiaRadioAccessTechnology.JalnetiaRadioAccessTechnologyEDGE;
                case "4":
                    return Contracts.JalnetiaRadioAccessTechnology.JalnetiaRadioAccessTechnologyUMTS;
                case "5":
                    return Contracts.JalnetiaRadioAccessTechnology.JalnetiaRadioAccessTechnologyHSDPA;
                case "6":
                    return Contracts.JalnetiaRadioAccessTechnology.JalnetiaRadioAccessTechnologyHSUPA;
                case "7":
                    return Contracts.JalnetiaRadioAccessTechnology.JalnetiaRadioAccessTechnologyHSPA;
                case "8":
                    return Contracts.JalnetiaRadioAccessTechnology.JalnetiaRadioAccessTechnologyUnknown;
                case "9":
                    return Contracts.JalnetiaRadioAccessTechnology.JalnetiaRadioAccessTechnologyHSPAPlus;
                case "10":
                    return Contracts.JalnetiaRadioAccessTechnology.JalnetiaRadioAccessTechnologyUnknown;
                case "11":
                    return Contracts.JalnetiaRadioAccessTechnology.JalnetiaRadioAccessTechnologyUnknown;
                case "12":
                    return Contracts.JalnetiaRadioAccessTechnology.JalnetiaRadioAccessTechnologyUnknown;
                default:
                    Logger.LogError(String.Format("Invalid NetworkType {0}",api));
                    return Contracts.JalnetiaRadioAccessTechnology.JalnetiaRadioAccessTechnologyUnknown;
            }
        }

        /// <summary>
        /// Parses an unsigned counter and returns 0 when ulong.Parse fails. Negative text such as
        /// "-1" also fails, so it gives 0 too.
        /// </summary>
        private static ulong ConvertToUlong (string str)
        {
            try
            {
                ulong result = ulong.Parse(str);
                return result;
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// Maps a connection status code to QuickStartNetworkState; for example, "900" gives
        /// Connecting and "903" gives Disconnecting. "112", "113" and "115" all give Forbidden, and
        /// any unknown or null code also gives Forbidden.
        /// </summary>
        private static QuickStartNetworkState ConnectionStateFromApi(string api)
        {
            switch (api)
            {
                case "900": return QuickStartNetworkState.Connecting;
                case "901": return QuickStartNetworkState.Connected;
                case "902": return QuickStartNetworkState.Disconnected;
                case "112": return QuickStartNetworkState.Forbidden;
                case "113": return QuickStartNetworkState.Forbidden;
                case "114": return QuickStartNetworkState.Disconnected;
                case "115": return QuickStartNetworkState.Forbidden;
                case "903": return QuickStartNetworkState.Disconnecting;
                default:
                    return QuickStartNetworkState.Forbidden;
            }
        }

        //the API of the Galvorio returns a signal strength in percentage while jalnetia need a value that represent to dbm
        //so this function is just doing this aproximatly calculation :-)
        private static int ConvertSignalStrength(string signal)
        {
            try
            {
                int sig = int.Parse(signal);
                // Scales 0 to 100 onto 0 to 31, and adding 50 before dividing by 100 rounds to the
                // nearest step. For example, 100 gives (3100 + 50) / 100 = 31, 50 gives 1600 / 100
                // = 16, and 0 gives 0. Inputs above 100 give results above 31; 200 gives 62.
                int dbmValue = ((sig * 31) + 50) / 100;
                return dbmValue;
            }
            catch
            {
                // Text that isn't an integer, including null, returns 99 instead of a scaled
                // value.
                return 99;
            }
        }

        /// <summary>
        /// Merges four replies into one QsCurrentNetworkData. Traffic counters come from api3, and
        /// the operator name and numeric id come from api4 when it is present. State, roaming,
        /// signal and technology come from api. api, api2 and api3 must not be null, and neither
        /// may api.RoamingStatus, since Equals is called on it.
        /// </summary>
        internal static QsCurrentNetworkData Convert(QueryNetworkStatusResponse api, QueryCsPsStateResponse api2, QueryTrafficStatisticsResponse api3, QueryRegisteredNetworkInformationResponse api4)
        {
            QsCurrentNetworkData data = new QsCurrentNetworkData();

            switch (api2.CsState)
            {
                case "0":
                    data.State = QuickStartNetworkState.Forbidden;
                    break;
                case "1":
                    data.State = QuickStartNetworkState.Registered;
                    break;
                case "2":
                    data.State = QuickStartNetworkState.Registering;
                    break;
                case "3":
                    data.State = QuickStartNetworkState.Forbidden;
                    break;
                case "5":
                    data.State = QuickStartNetworkState.Registered;
                    break;
                default:
                    data.State = QuickStartNetworkState.Forbidden;
                    break;
            }

            // Counters that are missing or unparsable come through as 0.
            data.DataDownload = ConvertToUlong(api3.TotalDownload);

            data.DataUpload = ConvertToUlong(api3.TotalUpload);

            // When api4 is null, Name and CarrierId keep the values a new QsCurrentNetworkData
            // starts with.
            if (api4 != null)
            {
                data.Name = api4.FullName;
                data.CarrierId = api4.Numeric;
            }
            // The State returned comes from the connection status code; for example, "901" gives
            // Connected.
            data.State = ConnectionStateFromApi(api.ConnectionStatus);

            // Roaming is true only for exactly "1"; any other text, such as "0" or "01", gives
            // false.
            data.Roaming = api.RoamingStatus.Equals("1");

            data.SignalStrength = ConvertSignalStrength(api.SignalStrength);

            data.RadioAccessTechnology = GetBearer(api.CurrentNetworkType);

            return data;
        }

        /// <summary>
        /// Splits a comma-separated list of auth codes and ORs the matching modes together. "1"
        /// gives PAP, "2" gives CHAP, and "1,2" gives PAP | CHAP, underlying value 3, which has no
        /// named member. Other codes, and parts with spaces such as " 2", are ignored. secStr must
        /// not be null.
        /// </summary>
        private static QuickStartAuthenticationMode GetSecurity(string secStr)
        {
            QuickStartAuthenticationMode result = QuickStartAuthenticationMode.None;
            string[] authModes = secStr.Split(',');
            foreach (string s in authModes)
            {
                switch (s)
                {
                    case "1":
                        result |= QuickStartAuthenticationMode.PAP;
                        break;
                    case "2":
                        result |= QuickStartAuthenticationMode.CHAP;
                        break;
                    default:
                        break;
                }
            }
            return result;
        }

        /// <summary>
        /// Turns every profile in the reply into a QsProfile, in reply order, and marks as current
        /// each one whose Index equals CurrentProfile. api.Profiles and each Index must not be
        /// null.
        /// </summary>
        internal static List<QsProfile> Convert(QueryProfilesResponse api)
        {
            List<QsProfile> result = new List<QsProfile>();

            foreach (Profile profile in api.Profiles)
            {
                QsProfile newProfile = new QsProfile();

                newProfile.APN = profile.ApnName;
                newProfile.Authentication = GetSecurity(profile.AuthMode);
                newProfile.IpAddress = profile.IpAddress;
                newProfile.Name = profile.Name;
                newProfile.Password = profile.Password;
                newProfile.PrimaryDNS = profile.PrimaryDns;
                newProfile.SecondaryDNS = profile.SecondaryDns;
                newProfile.UserName = profile.Username;
                // This is plain string equality, so "01" and "1" do not match.
                if (profile.Index.Equals(api.CurrentProfile))
                {
                    newProfile.IsCurrent = QsBool.True;
                }
                else
                {
                    newProfile.IsCurrent = QsBool.False;
                }

                result.Add(newProfile);
            }

            return result;
        }

        /// <summary>
        /// Combines the static details in supportedDevice, which may be null, with the identifiers
        /// in api and the selected radio access preference code.
        /// </summary>
        internal static QuickStartDeviceData Convert(QsDevice supportedDevice, QueryDeviceInformationResponse api, string selectedRap)
        {
            QuickStartDeviceData result = new QuickStartDeviceData();
            if (supportedDevice != null)
            {
                result.Manufacturer = supportedDevice.Manufacturer;
                result.Model = supportedDevice.Model;
                result.SecurityEnabled = supportedDevice.SecurityEnabled;
                result.IsWiFiAvailible = supportedDevice.IsWiFiAvailable;
                result.SupportedRadioAccessPreference = supportedDevice.SupportedRadioAccessPreference;
            }
            result.IMEI = api.Imei;
            result.IMSI = api.Imsi;
            result.ICCID = api.Iccid;
            result.Msisdn = api.Msisdn;
            result.SoftwareVersion = api.SoftwareVersion;
            result.SecurityEnabled = true; //Because ALWAYS !!!!! :D

            // Codes "1" to "5" each pick a preference; for example, "2" gives UmtsPref. Any other
            // code, including null, leaves SelectedRndisRadioAccessPreference at its starting
            // value.
            switch (selectedRap)
            {
                case "1":
                    result.SelectedRndisRadioAccessPreference = Contracts.JalnetiaRadioAccessPreference.JalnetiaRadioAccessPreferenceGprsPref;
                    break;
                case "2":
                    result.SelectedRndisRadioAccessPreference = Contracts.JalnetiaRadioAccessPreference.JalnetiaRadioAccessPreferenceUmtsPref;
                    break;
                case "3":
                    result.SelectedRndisRadioAccessPreference = Contracts.JalnetiaRadioAccessPreference.JalnetiaRadioAccessPreferenceEdgePref;
                    break;
                case "4":
                    result.SelectedRndisRadioAccessPreference = Contracts.JalnetiaRadioAccessPreference.JalnetiaRadioAccessPreferenceCdmaEvdoRev0Pref;
                    break;
                case "5":
                    result.SelectedRndisRadioAccessPreference = Contracts.JalnetiaRadioAccessPreference.JalnetiaRadioAccessPreferenceCdmaEvdoRevAPref;
                    break;
                default:
                    break;
            }
            return result;
        }

        /// <summary>
        /// Only "257", the code GetSimStatus reads as unlocked, gives false. Every other code,
        /// including the PIN, PUK and unknown states, gives true. data must not be null.
        /// </summary>
        private static bool GetReqiresPin(string data)
        {
            if (data.Equals("257"))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Maps "257", "260" and "261" to Unlocked, PinRequired and PukRequired; any other code,
        /// including null, gives Unknown.
        /// </summary>
        private static Contracts.JalnetiaSimStatus GetSimStatus(string statStr)
        {
            Contracts.JalnetiaSimStatus status = Contracts.JalnetiaSimStatus.JalnetiaSimStatusUnknown; //fail safe
            switch (statStr)
            {
                //------ UNLOCKED -------
                case "257":
                    status = Contracts.JalnetiaSimStatus.JalnetiaSimStatusUnlocked;
                    break;

                //---- PIN / PUK NEEDED ----
                case "260":
                    status = Contracts.JalnetiaSimStatus.JalnetiaSimStatusPinRequired;
                    break;
                case "261":
                    status = Contracts.JalnetiaSimStatus.JalnetiaSimStatusPukRequired;
                    break;
                default:
                    status = Contracts.JalnetiaSimStatus.JalnetiaSimStatusUnknown;
                    break;
            }
            return status;
        }

        /// <summary>
        /// Builds the SIM view from the SIM state reply plus api2, the device data that supplies
        /// ICCID, IMSI and MSISDN.
        /// </summary>
        internal static Sim Convert(QuerySimCardStateResponse api, QuickStartDeviceData api2)
        {
            Sim result = new Sim();
            result.Status = GetSimStatus(api.State);
            // Missing or unparsable attempt counts become 0, which looks the same as no attempts
            // left.
            result.PinAttemptsRemaining = ConvertToInt(api.SimPinTimes);
            result.PukAttemptsRemaining = ConvertToInt(api.SimPukTimes);
            result.RequiresPin = GetReqiresPin(api.State);
            result.IccId = api2.ICCID;
            result.Imsi = api2.IMSI;
            if (!string.IsNullOrEmpty(api2.IMSI))
            {
                // HomeOpId is the first five characters of the IMSI; "123456789012345" gives
                // "12345". A non-empty IMSI shorter than five characters makes Substring throw.
                result.HomeOpId = api2.IMSI.Substring(0, 5);
            }
            result.Msisdn = api2.Msisdn;
            return result;
        }

        /// <summary>
        /// Copies every message into a QsSmsMessage, in reply order. api.Messages must not be null.
        /// </summary>
        internal static List<QsSmsMessage> Convert(QuerySmsListResponse api)
        {
            List<QsSmsMessage> result = new List<QsSmsMessage>();

            foreach (Message message in api.Messages)
            {
                QsSmsMessage newMsg = new QsSmsMessage();
                try
                {
                    // If Index isn't an integer, the exception is swallowed and the message keeps
                    // the id a new QsSmsMessage starts with.
                    newMsg.id = int.Parse(message.Index);
                }
                catch { }
                newMsg.Content = message.Content;
                newMsg.Date = message.Date;
                newMsg.Phone = message.Phone;
                newMsg.priority = message.Priority;
                newMsg.status = message.Smstat;
                newMsg.type = message.SmsType;
                result.Add(newMsg);
            }

            return result;
        }

        /// <summary>
        /// Returns null, not an empty list, when the reply has no networks, so callers must check
        /// for null.
        /// </summary>
        internal static List<NetworkDescription> Convert(QueryPlmnListResponse api)
        {
            if (api.Networks == null || api.Networks.Length ==  0)
            {
                return null;
            }
            List<NetworkDescription> result = new List<NetworkDescription>();
            foreach (Network network in api.Networks)
            {
                NetworkDescription newDesc = new NetworkDescription();
                newDesc.CarrierId = network.Numeric;
                newDesc.Name = network.ShortName;
                // Only Rat "2" is read as UMTS; any other value is reported as GPRS. network.Rat
                // must not be null.
                if (network.Rat.Equals("2"))
                {
                    newDesc.RadioAccessTechnology = Contracts.JalnetiaRadioAccessTechnology.JalnetiaRadioAccessTechnologyUMTS;
                }
                else
                {
                    newDesc.RadioAccessTechnology = Contracts.JalnetiaRadioAccessTechnology.JalnetiaRadioAccessTechnologyGPRS;
                }
                // States "1" to "3" map to Available, Current and Forbidden; anything else gives
                // Unknown.
                switch (network.State)
                {
                    case "1":
                        newDesc.Status = Contracts.JalnetiaNetworkStatus.JalnetiaNetworkStatusAvailable;;
                        break;
                    case "2":
                        newDesc.Status = Contracts.JalnetiaNetworkStatus.JalnetiaNetworkStatusCurrent;
                        break;
                    case "3": 
                        newDesc.Status = Contracts.JalnetiaNetworkStatus.JalnetiaNetworkStatusForbidden;
                        break;
                    default:
                        newDesc.Status = Contracts.JalnetiaNetworkStatus.JalnetiaNetworkStatusUnknown;
                        break;
                }
                result.Add(newDesc);
            }
            return result;
        }

        /// <summary>
        /// Keeps only the event codes that have a QsNewsEvent counterpart, in reply order. "1001"
        /// adds NewSmsArrived and "2001" adds UssdResponseArrived; "2002", "2003" and unknown codes
        /// are dropped. A repeated code adds a repeated entry, and a null items array gives an
        /// empty list.
        /// </summary>
        internal static List<QsNewsEvent> Convert(QueryNewEventResponse api)
        {
            List<QsNewsEvent> result = new List<QsNewsEvent>();

            for (int i = 0; api.items != null && i < api.items.Length; i++)
            {
                switch (api.items[i].NewsType)
                {
                    case "2002":
                        break;
                    case "2003":
                        break;
                    case "1001":
                        result.Add(QsNewsEvent.NewSmsArrived);
                        break;
                    case "2001":
                        result.Add(QsNewsEvent.UssdResponseArrived);
                        break;
                    default:
                        break;
                }
            }

            return result;
        }

        #region Serialize Functions

        /// <summary>
        /// Each overload in this region serializes its request with XmlSerializer into a
        /// MemoryStream and reads the text back. The stream is rewound to 0 first because Serialize
        /// leaves it at the end, where ReadToEnd would return nothing.
        /// </summary>
        private static string Convert(QuerySmsListRequest api)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(QuerySmsListRequest));
            var stream = new MemoryStream();
            serializer.Serialize(stream, api);
            stream.Position = 0;
            var reader = new StreamReader(stream);
            string result = reader.ReadToEnd();
            stream.Close();
            return result;
        }
        private static string Convert(SetSmsSettingsRequest api)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(SetSmsSettingsRequest));
            var stream = new MemoryStream();
            serializer.Serialize(stream, api);
            stream.Position = 0;
            var reader = new StreamReader(stream);
            string result = reader.ReadToEnd();
            stream.Close();
            return result;
        }
        private static string Convert(DeleteSmsRequest api)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(DeleteSmsRequest));
            var stream = new MemoryStream();
            serializer.Serialize(stream, api);
            stream.Position = 0;
            var reader = new StreamReader(stream);
            string result = reader.ReadToEnd();
            stream.Close();
            return result;
        }
        private static string Convert(PinOperationRequest api)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(PinOperationRequest));
            var stream = new MemoryStream();
            serializer.Serialize(stream, api);
            stream.Position = 0;
            var reader = new StreamReader(stream);
            string result = reader.ReadToEnd();
            stream.Close();
            return result;
        }
        private static string Convert(DialUpRequest api)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(DialUpRequest));
            var stream = new MemoryStream();
            serializer.Serialize(stream, api);
            stream.Position = 0;
            var reader = new StreamReader(stream);
            string result = reader.ReadToEnd();
            stream.Close();
            return result;
        }
        private static string Convert(SetProfileRequest api)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(SetProfileRequest));
            var stream = new MemoryStream();
            serializer.Serialize(stream, api);
            stream.Position = 0;
            var reader = new StreamReader(stream);
            string result = reader.ReadToEnd();
            stream.Close();
            return result;
        }
        private static string Convert(SendUssdRequest api)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(SendUssdRequest));
            var stream = new MemoryStream();
            serializer.Serialize(stream, api);
            stream.Position = 0;
            var reader = new StreamReader(stream);
            string result = reader.ReadToEnd();
            stream.Close();
            return result;
        }

        #endregion

        #region Log functions
        private static void LogError(string message)
        {
            Log(TraceLevel.Error, message);
        }

        private static void LogWarning(string message)
        {
            Log(TraceLevel.Warning, message);
        }
        private static void LogInfo(string message)
        {
            Log(TraceLevel.Info, message);
        }

        private static void LogVerbose(string message)
        {
            Log(TraceLevel.Verbose, message);
        }

        /// <summary>
        /// Writes through Logger at the given TraceLevel; the four helpers above differ only in the
        /// level they pass.
        /// </summary>
        private static void Log(TraceLevel level, string message)
        {
            // Every message gets the "JalnetiaManager: " prefix.
            Logger.Log(level, String.Format("JalnetiaManager: {0}", message));
        }
        #endregion
        /// <summary>
        /// This static lock is shared by SendGetCommand, SendPostCommand and GetRequestString, so
        /// only one of them runs at a time across threads. The parsing helpers they call also run
        /// while the lock is held.
        /// </summary>
        static object informationLock = new object();
    }
}
