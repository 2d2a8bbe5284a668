/*
 * Drives a device over HTTP with GET requests for relative command paths and with POSTed
 * serialized bodies that carry the Token a caller has set, which GetSecurityToken can fetch. Each
 * reply is first tested for ErrorResponse, which is logged with its code and message. Otherwise
 * the reply is cast to the expected type, and a mismatch is logged as a serializer error; most
 * methods also catch exceptions, so failures surface as null or false. POST commands report
 * success when the reply text contains "OK". SelectProfile searches the profiles for the wanted
 * APN and, if it is absent, creates one through CreateNewProfile and queries again; no locking is
 * done.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Text;
using Quickstartsdk.Level0;
using CommonObjects.Level0;
using System.Threading;
using Galrotro.Jalnetia.Contracts;
using Galrotro.Jalnetia;
using System.Xml.Serialization;

namespace Quickstartsdk.Level1.Galvorio
{
    // execute device operations 
    // setup device profiles
    internal class GalvorioDeviceHandler : IRndisDeviceHandler
    {
        #region constants
        // server
        private const int ShortTimeout = 10000;

        // sdk
        private const string QueryTokenCommand = "global/token";
        /// <summary>
        /// The GET paths go to SendGetCommand along with the base URL, while the POST paths are
        /// appended to deviceUrlString by string concatenation.
        /// </summary>
        private const string QueryNewEventCommand = "monitoring/checknews";
        private const string QueryDeviceInformationCommand = "device/information";
        private const string DialUpCommand = "dialup/dial";
        /// <summary>
        /// Serves both the profile-list GET and the profile-creation POST.
        /// </summary>
        private const string QueryProfilesOrSetProfileCommand = "dialup/profiles";
        private const string SendUssdCommand = "ussd/send";
        private const string ReceiveUssdCommand = "ussd/get";
        private const string ReleaseUssdSessionCommand = "ussd/release";
        private const string QueryNetworkCommand = "net/network";
        #endregion
        
        /// <summary>
        /// POST targets are built as this URL plus the command, so the resulting path is correct
        /// only if this URL ends with a path separator.
        /// </summary>
        private readonly string deviceUrlString;
        private readonly QsDevice supportedDevice;
        /// <summary>
        /// Settable from outside but readable only here. It is passed into every POST body and
        /// stays null until set; the GET commands in this class do not send it.
        /// </summary>
        public string Token { private get; set; }
        /// <summary>
        /// Holds the APN chosen in SelectProfile for CreateNewProfile to use; it is assigned right
        /// before each creation.
        /// </summary>
        private string newProfileApn;
        
        public GalvorioDeviceHandler(String uri, QsDevice supportedDevice)
        {
            deviceUrlString = uri;
            this.supportedDevice = supportedDevice;
        }

        /// <summary>
        /// @GeneratedMethodStub("retrieves the security token used for cross site requests")
        /// </summary>
        public string GetSecurityToken()
        {
            // Fetches the token with a GET; an error reply, a reply of another type or any
            // exception gives null.
            try
            {
                object obj = CommonFunctions.SendGetCommand(deviceUrlString, QueryTokenCommand, ShortTimeout, typeof(QueryTokenResponse));
                if (obj is ErrorResponse)
                {
                    var error = (ErrorResponse)obj;
                    Logger.Log(TraceLevel.Error, "GalvorioDeviceHandler.GetSecurityToken: Http error code = " + error.Code + ". Description = " + error.Message);
                    return null;
                }

                var response = obj as QueryTokenResponse;
                if (response == null)
                {
                    Logger.Log(TraceLevel.Error, "GalvorioDeviceHandler.GetSecurityToken: XML serializer error.");
                    return null;
                }

                return response.Token;
            }
            catch (Exception ex)
            {
                Logger.Log(TraceLevel.Error, ex.ToString());
                return null;
            }
        }

        /// <summary>
        /// @GeneratedMethodStub("retrieves the NDIS device information and the network mode")
        /// </summary>
        public QuickStartDeviceData GetQuickStartDeviceInfo()
        {
            // Makes two GETs, device information and then network. An error reply to either
            // returns null, but a second reply of another type only leaves networkMode empty.
            object obj = CommonFunctions.SendGetCommand(deviceUrlString, QueryDeviceInformationCommand, ShortTimeout, typeof(QueryDeviceInformationResponse));
            if (obj is ErrorResponse)
            {
                var error = (ErrorResponse)obj;
                Logger.Log(TraceLevel.Error, "GalvorioDeviceHandler.GetQuickStartDeviceInfo(1): Http error code = " + error.Code + ". Description = " + error.Message);
                return null;
            }

            var response = obj as QueryDeviceInformationResponse;
            if (response == null)
            {
                Logger.Log(TraceLevel.Error, "GalvorioDeviceHandler.GetQuickStartDeviceInfo(1): XML serializer error.");
                return null;
            }

            obj = CommonFunctions.SendGetCommand(deviceUrlString, QueryNetworkCommand, ShortTimeout, typeof(QueryNetworkResponse));
            if (obj is ErrorResponse)
            {
                var error = (ErrorResponse)obj;
                Logger.Log(TraceLevel.Error, "GalvorioDeviceHandler.GetQuickStartDeviceInfo(2): Http error code = " + error.Code + ". Description = " + error.Message);
                return null;
            }

            var networkMode = string.Empty;
            var queryNetworkResponse = obj as QueryNetworkResponse;
            if (queryNetworkResponse != null)
            {
                networkMode = queryNetworkResponse.NetworkMode;
            }

            // The device data is built from the supported device, the device information and the
            // network mode, which may be empty.
            return CommonFunctions.Convert(supportedDevice,response, networkMode);
        }

        /// <summary>
        /// @GeneratedMethodStub("dial up operation")
        /// </summary>
        public Boolean ExecuteDeviceOperation(DeviceOperation operation)
        {
            var uri = deviceUrlString + DialUpCommand;
            var method = string.Empty;

            // Connect sends "1" and Disconnect sends "0"; any other operation is logged, and the
            // request is still posted with an empty value.
            switch (operation)
            {
                case DeviceOperation.Connect:
                    method = "1";
                    break;

                case DeviceOperation.Disconnect:
                    method = "0";
                    break;
                default:
                    Logger.Log(TraceLevel.Error, "GalvorioRndisDeviceHandler.DialUp(" + method + "). Notsupported operation");
                    break;
            }
            
            // Built outside the try, so an exception while composing the body reaches the caller.
            string body = CommonFunctions.GetRequestString(method, string.Empty, string.Empty, string.Empty,
                typeof(DialUpRequest), Token);
            
            try
            {
                // Asking for string keeps the reply as raw text for the "OK" test below.
                object obj = CommonFunctions.SendPostCommand(uri, body, typeof(string));
                if (obj is ErrorResponse)
                {
                    var error = (ErrorResponse)obj;
                    Logger.Log(TraceLevel.Error, "GalvorioDeviceHandler.ExecuteDeviceOperation(" + method + "): Http error code = " + error.Code + ". Description = " + error.Message);
                    return false;
                }

                var response = obj as string;
                if (response == null)
                {
                    Logger.Log(TraceLevel.Error, "GalvorioDeviceHandler.ExecuteDeviceOperation: XML serializer error.");
                    return false;
                }

                // String.Contains is ordinal and case-sensitive, so a reply of "ok" counts as
                // failure.
                return response.Contains("OK");
            }
            catch (Exception ex)
            {
                Logger.Log(TraceLevel.Error, ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// @GeneratedMethodStub("Query profiles")
        /// </summary>
        public List<QsProfile> QueryProfiles()
        {
            try
            {
                // Fetches the list with a GET and hands it to CommonFunctions.Convert; errors,
                // mistyped replies and exceptions give null.
                object obj = CommonFunctions.SendGetCommand(deviceUrlString, QueryProfilesOrSetProfileCommand, ShortTimeout, typeof(QueryProfilesResponse));
                if (obj is ErrorResponse)
                {
                    var error = (ErrorResponse)obj;
                    Logger.Log(TraceLevel.Error, "GalvorioDeviceHandler.QueryProfiles: Http error code = " + error.Code + ". Description = " + error.Message);
                    return null;
                }

                var response = obj as QueryProfilesResponse;
                if (response == null)
                {
                    Logger.Log(TraceLevel.Error, "GalvorioDeviceHandler.QueryProfiles: XML serializer error.");
                    return null;
                }
                Logger.Log(TraceLevel.Verbose, string.Format("GalvorioDeviceHandler.QueryProfiles: Profiles = {0}", response.ToString()));

                return CommonFunctions.Convert(response);
            }
            catch (Exception ex)
            {
                Logger.Log(TraceLevel.Error, ex.ToString());
                return null;
            }
        }


        /// <summary>
        /// Returns true only when the profile matching the APN is the current one; none is
        /// selected here.
        /// </summary>
        public Boolean SelectProfile(string apn, IJalnetiaProfile jalnetiaProfile)
        {
            QsProfile targetProfile = null;
            var notCurrentlySelectedUnwantedProfileIndex = string.Empty;
            string internetApn = string.Empty;

            // When apn is null or empty, the APN comes from jalnetiaProfile, which must then be
            // non-null. The chosen APN must also be non-null for the comparison below.
            if (string.IsNullOrEmpty(apn))
            {
                internetApn = jalnetiaProfile.Apn;
            }
            else
            {
                //also consider the value of apn that was passed in from the first overload in Level2
                internetApn = apn;
            }

            // Makes at most two passes. Trace: pass one finds no match and jalnetiaProfile is set,
            // so a profile is created; pass two queries again and breaks on the new match. If the
            // profile is still missing, a second creation is posted and the loop ends with
            // targetProfile null, which gives false.
            for (int i = 0; i < 2; i++)
            {
                List<QsProfile> existingProfileList = QueryProfiles();
                if (existingProfileList == null)    // Error getting profiles
                    existingProfileList = new List<QsProfile>();

                Logger.Log(TraceLevel.Info, "Device profiles are:");
                foreach (QsProfile itemProfile in existingProfileList)
                {
                    Logger.Log(
                        TraceLevel.Info,
                        "Name - " + itemProfile.Name + "; IsCurrent - " + itemProfile.IsCurrent + "; ApnName - " +
                        itemProfile.APN);
                }

                // search existing profiles for an internet profile for the jalnetia profile
                foreach (QsProfile itemProfile in existingProfileList)
                {
                    // Both sides are lower-cased and the first matching profile in list order
                    // wins; every listed APN must be non-null.
                    if (itemProfile.APN.ToLower().Equals(internetApn.ToLower()))
                    {
                        targetProfile = itemProfile;
                        break;
                    }
                }

                // evaluate the results 
                // there is an internetprofile
                if ((targetProfile != null) || jalnetiaProfile == null)
                    break;

                {
                    // the internetprofile is not selected
                    // delete the unwantedProfile
                    // set the new internetProfile
                    if (!string.IsNullOrEmpty(notCurrentlySelectedUnwantedProfileIndex))
                    {
                        SelectOrDeleteProfile("0", "0", notCurrentlySelectedUnwantedProfileIndex);
                    }

                    //create and select a new profile
                    newProfileApn = internetApn;
                    CreateNewProfile(jalnetiaProfile);
                }
            }
            return targetProfile != null && targetProfile.IsCurrent == QsBool.True;
        }

        /// <summary>
        /// Builds a profile named Custom from jalnetiaProfile, turning null user, password, IP and
        /// DNS values into empty strings and flags into "1" or "0" text. It then posts the profile
        /// as a SetProfileRequest with Modify set and SetDefault and Delete cleared. Nothing is
        /// returned and failures are only logged, so the caller learns the outcome only by querying
        /// the profiles again.
        /// </summary>
        private void CreateNewProfile(IJalnetiaProfile jalnetiaProfile) 
        {
            Profile profile = new Profile();
            profile.Index = string.Empty;
            profile.IsValid = "1";
            profile.Name = "Custom";

            // apn
            profile.ApnName = newProfileApn ?? jalnetiaProfile.Apn;
            profile.ApnIsStatic = "1";
            profile.DialUpNum = string.Empty;

            // advanced setting
            profile.IpIsStatic = "0";
            profile.DnsIsStatic = "1";

            // user name
            if (jalnetiaProfile.User != null) 
                profile.Username = jalnetiaProfile.User;
            else 
                profile.Username = string.Empty;
            
            // password
            if (jalnetiaProfile.Password != null) 
                profile.Password = jalnetiaProfile.Password;
            else 
                profile.Password = string.Empty;
            
            // ipaddress
            if (jalnetiaProfile.IpAddress != null) 
                profile.IpAddress = jalnetiaProfile.IpAddress.ToString();
            else 
                profile.IpAddress = string.Empty;

            // primary dns
            if (jalnetiaProfile.Dns1 != null) 
                profile.PrimaryDns = jalnetiaProfile.Dns1.ToString();
            else 
                profile.PrimaryDns = string.Empty;
            
            // secondary dns
            if (jalnetiaProfile.Dns2 != null) 
                profile.SecondaryDns = jalnetiaProfile.Dns2.ToString();
            else 
                profile.SecondaryDns = string.Empty;

            // security (auth mode)
            JalnetiaSecurity internetSecurity = jalnetiaProfile.Security;
            // Pap maps to "1", Chap to "2", and every other security value to "0".
            switch (internetSecurity) 
            {
                case JalnetiaSecurity.Pap:
                    profile.AuthMode = "1";
                    break;
                case JalnetiaSecurity.Chap:
                    profile.AuthMode = "2";
                    break;
                default:
                    profile.AuthMode = "0";
                    break;
            }

            // other data for create a good RNDIS-profile	
            profile.ReadOnly = "0";
            var uri = deviceUrlString + QueryProfilesOrSetProfileCommand;

            var request = new SetProfileRequest();
            request.SetDefault = "0";
            request.Modify = "1";
            request.Delete = "0";
            request.ProfileToSet = profile;
            
            // The request object itself goes in the first slot, together with Token.
            string body = CommonFunctions.GetRequestString(request, string.Empty, string.Empty, string.Empty,
                typeof(SetProfileRequest), Token);

            try
            {
                object obj = CommonFunctions.SendPostCommand(uri, body, typeof(string));
                if (obj is ErrorResponse)
                {
                    var error = (ErrorResponse)obj;
                    Logger.Log(TraceLevel.Error, "GalvorioDeviceHandler.CreateNewProfile: Http error code = " + error.Code + ". Description = " + error.Message);
                    return;
                }

                var response = obj as string;
                // A mistyped reply is logged but, unlike the error case, does not return early;
                // the method ends either way.
                if (response == null)
                {
                    Logger.Log(TraceLevel.Error, "GalvorioDeviceHandler.CreateNewProfile: XML serializer error.");
                }
            }
            catch (Exception ex)
            {
                Logger.Log(TraceLevel.Error, ex.ToString());
            }
        }

        private Boolean SelectOrDeleteProfile(string defaultProfileIndex, string modifyProfileIndex, string deleteProfileIndex)
        {
            return true;
        }

        /// <summary>
        /// @GeneratedMethodStub("Query new events")
        /// </summary>
        public List<QsNewsEvent> QueryNewEvent()
        {
            try 
            {
                // Checks news with a GET and converts the reply into the event list; an error, a
                // mismatch or an exception gives null.
                object obj = CommonFunctions.SendGetCommand(deviceUrlString, QueryNewEventCommand, ShortTimeout, typeof(QueryNewEventResponse));
                if (obj is ErrorResponse)
                {
                    var error = (ErrorResponse)obj;
                    Logger.Log(TraceLevel.Error, "GalvorioDeviceHandler.QueryNewEvent: Http error code = " + error.Code + ". Description = " + error.Message);
                    return null;
                }

                var response = obj as QueryNewEventResponse;
                if (response == null)
                {
                    Logger.Log(TraceLevel.Error, "GalvorioDeviceHandler.QueryNewEvent: XML serializer error.");
                    return null;
                }

                return CommonFunctions.Convert(response);
            }
            catch (Exception ex)
            {
                Logger.Log(TraceLevel.Error, ex.ToString());
                return null;
            }
        }

        /// <summary>
        /// @GeneratedMethodStub("Send ussd")
        /// </summary>
        public bool SendUssd(string ussdCommand)
        {
            // The command text goes in the request's content field and is posted with Token;
            // success again means the reply contains "OK".
            var request = new SendUssdRequest();
            request.content = ussdCommand;
            var uri = deviceUrlString + SendUssdCommand;
            string body = CommonFunctions.GetRequestString(request, string.Empty, string.Empty, string.Empty,
                typeof(SendUssdRequest), Token);

            try
            {
                object obj = CommonFunctions.SendPostCommand(uri, body, typeof(string));
                if (obj is ErrorResponse)
                {
                    var error = (ErrorResponse)obj;
                    Logger.Log(TraceLevel.Error, "GalvorioDeviceHandler.SendUssd(" + ussdCommand + "): Http error code = " + error.Code + ". Description = " + error.Message);
                    return false;
                }

                var response = obj as string;
                if (response == null)
                {
                    Logger.Log(TraceLevel.Error, "GalvorioDeviceHandler.SendUssd: XML serializer error.");
                    return false;
                }

                return response.Contains("OK");
            }
            catch (Exception ex)
            {
                Logger.Log(TraceLevel.Error, ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// @GeneratedMethodStub("release ussd session")
        /// </summary>
        public void ReleaseUssdSession()
        {
            try
            {
                // Only an error reply is logged; any other reply is ignored and nothing is
                // reported back.
                object obj = CommonFunctions.SendGetCommand(deviceUrlString, ReleaseUssdSessionCommand, ShortTimeout, typeof(string));
                if (obj is ErrorResponse)
                {
                    var error = (ErrorResponse)obj;
                    Logger.Log(TraceLevel.Error, "GalvorioDeviceHandler.ReleaseUssdSession: Http error code = " + error.Code + ". Description = " + error.Message);
                    return;
                }
            }
            catch (Exception ex)
            {
                Logger.Log(TraceLevel.Error, ex.ToString());
                return;
            }
        }

        /// <summary>
        /// @GeneratedMethodStub("get ussd response")
        /// </summary>
        public string GetUssdResponse()
        {
            try
            {
                // Returns the reply's content text, or null on an error, a mismatch or an
                // exception.
                object obj = CommonFunctions.SendGetCommand(deviceUrlString, ReceiveUssdCommand, ShortTimeout, typeof(ReceiveUssdResponse));
                if (obj is ErrorResponse)
                {
                    var error = (ErrorResponse)obj;
                    Logger.Log(TraceLevel.Error, "GalvorioDeviceHandler.GetUssdResponse: Http error code = " + error.Code + ". Description = " + error.Message);
                    return null;
                }

                var response = obj as ReceiveUssdResponse;
                if (response == null)
                {
                    Logger.Log(TraceLevel.Error, "GalvorioDeviceHandler.GetUssdResponse: XML serializer error.");
                    return null;
                }

                return response.content;
            }
            catch (Exception ex)
            {
               	Logger.Log(TraceLevel.Error, ex.ToString());
                return null;
            }
        }

        /// <summary>
        /// @GeneratedMethodStub("wait for result during executing operation")
        /// </summary>
        public void WaitingForResultExecutingOperation(DeviceOperation op)
        {
            // Waits a fixed 200 ms and returns; op is not used and the device is not polled.
            Thread.Sleep(200);
        }
    }
}
