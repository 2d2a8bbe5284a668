/*
 * Adapts a mobile broadband gateway, reached through MainGalvorioApiHandler, to the IApiHandler
 * operations: polling device, SIM, network, connection, SMS and USSD state, managing dial-up
 * profiles, dialing, and sending or deleting SMS and USSD. Update is the polling entry point. On
 * its first passes it fetches an encrypted token and the device identity, decrypts the token with
 * the IMEI and caches all of these in fields. It then queries each area in turn under a lock and
 * publishes results only when every step communicates. Commands use a two-level result: the bool
 * return says the gateway was reached, while operationSuccess says whether it accepted the
 * request.
 */
using System;
using System.Collections.Generic;
using System.Net;
using CommonObjects.Level0;
using Microsoft.Win32;
using Quickstartsdk.Level0;
using Galrotro.Jalnetia.Contracts;

namespace Quickstartsdk.Level1.Galvorio
{
  /// <summary>
  /// Holds the cached identity and token fields plus two lists that track unread messages between
  /// polls; the decrypted token is attached to every Post request.
  /// </summary>
  internal class GalvorioApiHandler : IApiHandler
  {
    /// <summary>
    /// Every Post call answers with a string, and only an exact match with this value counts as
    /// success, so any other text or null sets operationSuccess to false while the method still
    /// returns true.
    /// </summary>
    private const string OK = "OK";
    /// <summary>
    /// Composite format for the USSD reply passed out of Update; {0} is replaced by the gateway
    /// content, so content "Balance 5" becomes 0,"Balance 5",15.
    /// </summary>
    private const string CorrectUssdFormat = "0,\"{0}\",15";

    /// <summary>
    /// Obtained once from GetGlobalToken; while it is null or empty, Update requests it again, and
    /// it is the first input to token decryption.
    /// </summary>
    private string encryptedToken;
    /// <summary>
    /// Cached IMEI; while it is empty, Update fetches device information, which also fills model,
    /// firmware version and ICC ID, so these four are set together and then reused by GetGsmDevice
    /// and GetSim.
    /// </summary>
    private string imei;
    private string model;
    private string firmwareVersion;
    private string iccId;
    /// <summary>
    /// Result of decrypting the encrypted token with the IMEI, sent with every Post request of this
    /// class; it stays null until an Update reaches the decryption step, so commands issued earlier
    /// send a null token.
    /// </summary>
    private string decryptedToken;

    /// <summary>
    /// Working list of unread messages known from earlier polls; GetSmsHandler matches the current
    /// unread messages against it and rewrites it, and it is only touched inside Update under
    /// informationLock.
    /// </summary>
    private readonly List<IncomingSmsWithFakePdu> knownUnreadShortMessages;
    /// <summary>
    /// Committed copy of the known unread list; Update moves it into the working list at the start
    /// and refills it only after GetSmsHandler returns true, so a call that stops earlier leaves it
    /// empty for the next Update.
    /// </summary>
    private readonly List<IncomingSmsWithFakePdu> oldKnownUnreadShortMessages;
    /// <summary>
    /// Performs the gateway calls; each of its methods returns false when the gateway could not be
    /// reached and delivers the parsed response or reply string through an out parameter.
    /// </summary>
    private readonly MainGalvorioApiHandler mainHandler;
    /// <summary>
    /// Serializes Update calls so the two message lists and the cached identity fields are not
    /// changed by two polls at once.
    /// </summary>
    private readonly object informationLock;

    /// <summary>
    /// Deletes every message whose attribute matches, or every listed message for
    /// JalnetiaSmsAttribute.All, and returns false when either the inbox read or the delete call
    /// fails to communicate.
    /// </summary>
    public bool DeleteSms(JalnetiaSmsAttribute attribute, out bool operationSuccess)
    {
      // Before executing that code we must know (index;status) of all SMS; we want to delete some of them
      // and not-deleted part is 'remembered' at the Update(...) method
      var incomingSmsList = new List<IncomingSmsWithFakePdu>();
      // The list is filled fresh by the inbox read; a communication failure here ends the method
      // before any delete request is built.
      var updateResult = UpdateIncomingShortMessages(incomingSmsList);
      if (updateResult == false)
      {
        operationSuccess = false;
        return false;
      }

      var myRequest = new PostSmsDeleteSmsRequest();
      myRequest.DecryptedToken = this.decryptedToken;
      foreach (var incomingSmsItem in incomingSmsList)
      {
        // Messages whose status could not be mapped keep whatever default attribute
        // IncomingSmsWithFakePdu gives them, so they are selected only by All or by a request for
        // that same default.
        if ((attribute == JalnetiaSmsAttribute.All) || (attribute == incomingSmsItem.Attribute))
        {
          myRequest.IndexList.Add(incomingSmsItem.Index);
        }
      }
      if (myRequest.IndexList.Count == 0)
      {
        operationSuccess = true; // failed request is not necessary - there is no necessary SMS
        return true;
      }

      string gatewayResult;
      // All selected indexes go into a single request, so the one gateway reply covers the whole
      // batch and there is no per-message result.
      var gatewayCallResult = this.mainHandler.PostSmsDeleteSms(myRequest, out gatewayResult);
      if (gatewayCallResult == false)
      {
        operationSuccess = false;
        return false;
      }

      operationSuccess = ((gatewayResult != null) && (gatewayResult == OK));
      return true;
    }

    /// <summary>
    /// The index is sent as given, without re-reading the inbox and without checking that a message
    /// with that index exists.
    /// </summary>
    public bool DeleteSms(int index, out bool operationSuccess)
    {
      var myRequest = new PostSmsDeleteSmsRequest();
      myRequest.DecryptedToken = this.decryptedToken;
      myRequest.IndexList.Add(index);

      string gatewayResult;
      var gatewayCallResult = this.mainHandler.PostSmsDeleteSms(myRequest, out gatewayResult);
      if (gatewayCallResult == false)
      {
        operationSuccess = false;
        return false;
      }

      operationSuccess = ((gatewayResult != null) && (gatewayResult == OK));
      return true;
    }

    /// <summary>
    /// Sends one message whose phone, service centre, content and date are passed to the gateway as
    /// separate plain fields.
    /// </summary>
    public bool SendSms(FakePdu fakePdu, out bool operationSuccess)
    {
      // Length is the character count of Content as a decimal string, so "Hello" gives "5"; a null
      // Content throws a NullReferenceException here before any request is sent.
      var myRequest = new PostSmsSendSmsRequest
      {
        Phone = fakePdu.Phone,
        Sca = fakePdu.Smsc,
        Content = fakePdu.Content,
        Length = fakePdu.Content.Length.ToString(),
        Date = fakePdu.Date,

        DecryptedToken = this.decryptedToken,
      };

      string gatewayResult;
      var gatewayCallResult = this.mainHandler.PostSmsSendSms(myRequest, out gatewayResult);
      if (gatewayCallResult == false)
      {
        operationSuccess = false;
        return false;
      }

      operationSuccess = ((gatewayResult != null) && (gatewayResult == OK));
      return true;
    }

    /// <summary>
    /// Every out value is reset first, then computed in locals and copied out only after all steps
    /// inside the lock have communicated. Any failure returns early with the reset values (null
    /// objects, Unknown error, false flags), so callers never see a partial poll, although cached
    /// fields and message lists may already have changed.
    /// </summary>
    public void Update(bool ussdResponseNeeded, out GsmDevice device, out Sim sim, out Network network, out Connection connection, out JalnetiaErrorDescription errorDescription, out SmsHandler smsHandler, out bool forceSmsHandlerStatusChanged, out bool ussdCommandsExist, out string ussdResponse)
    {
      device = null;
      sim = null;
      network = null;
      connection = null;
      errorDescription = JalnetiaErrorDescription.Unknown;
      smsHandler = null;
      forceSmsHandlerStatusChanged = false;
      ussdCommandsExist = false;
      ussdResponse = null;

      // Locals keep partial results away from the out parameters until the whole sequence
      // succeeds.
      GsmDevice myDevice = null;
      Sim mySim = null;
      Network myNetwork = null;
      Connection myConnection = null;
      var myErrorDescription = JalnetiaErrorDescription.Unknown;
      SmsHandler mySmsHandler = null;
      bool myForceSmsHandlerStatusChanged = false;
      var myUssdCommandsExist = false;
      string myUssdResponse = null;

      lock (this.informationLock)
      {
        // Restores the working list from the committed copy and empties the copy, which is
        // refilled below only if the SMS step communicates.
        this.knownUnreadShortMessages.Clear();
        this.knownUnreadShortMessages.AddRange(this.oldKnownUnreadShortMessages);
        this.oldKnownUnreadShortMessages.Clear();

        bool gatewayCallResult;

        if (string.IsNullOrEmpty(this.encryptedToken))
        // means, that we are trying to update an gateway information for the first time
        {
          GetGlobalTokenResponse globalTokenResponse;
          // When this call fails or returns an empty token, the cached token stays empty, so the
          // next Update requests it again before anything else.
          gatewayCallResult = this.mainHandler.GetGlobalToken(out globalTokenResponse);
          if (gatewayCallResult == false)
          {
            Logger.LogWarning(string.Format("{0}: no communication exists", "Update"));
            return;
          }
          if ((globalTokenResponse == null) || (string.IsNullOrEmpty(globalTokenResponse.Token)))
          {
            Logger.LogWarning(string.Format("{0}: no GlobalToken.Token", "Update"));
            return;
          }
          this.encryptedToken = globalTokenResponse.Token;

          Logger.LogInfo(string.Format("{0}: encrypted token is received", "Update"));
        }

        GetDeviceInformationResponse deviceInformationResponse = null;
        if (string.IsNullOrEmpty(this.imei))
        // means, that we are trying to update an gateway information for the first time
        {
          // Device information is read only while the IMEI is unknown; the response is kept in
          // this local so GetSim can reuse it on this pass, while later passes give GetSim null
          // and it fetches the data itself.
          gatewayCallResult = this.mainHandler.GetDeviceInformation(out deviceInformationResponse);
          if (gatewayCallResult == false)
          {
            Logger.LogWarning(string.Format("{0}: no communication exists", "Update"));
            return;
          }
          // The IMEI is required because it is the second argument to token decryption; a missing
          // name, version or ICC ID just becomes an empty string.
          if ((deviceInformationResponse == null) || (string.IsNullOrEmpty(deviceInformationResponse.Imei)))
          {
            Logger.LogWarning(string.Format("{0}: no DeviceInformation.Imei", "Update"));
            return;
          }
          this.imei = deviceInformationResponse.Imei;

          this.model = ((deviceInformationResponse.DeviceName ?? string.Empty));
          this.firmwareVersion = ((deviceInformationResponse.SoftwareVersion ?? string.Empty));
          this.iccId = deviceInformationResponse.IccId ?? string.Empty;

          Logger.LogInfo(string.Format("{0}: IMEI is {1}", "Update", this.imei));
          Logger.LogInfo(string.Format("{0}: model is <{1}>", "Update", this.model));
          Logger.LogInfo(string.Format("{0}: FW version is <{1}>", "Update", this.firmwareVersion));
          Logger.LogInfo(string.Format("{0}: ICC ID is <{1}>", "Update", this.iccId));
        }

        // Decryption needs both the encrypted token and the IMEI set above; its result is cached,
        // so it does not run again on later polls.
        if (string.IsNullOrEmpty(this.decryptedToken))
        {
          var newDecryptedToken = Security.DecryptSecurityToken(this.encryptedToken, this.imei);
          if (string.IsNullOrEmpty(newDecryptedToken))
          {
            Logger.LogWarning(string.Format("{0}: security token is not decrypted", "Update"));
            return;
          }
          this.decryptedToken = newDecryptedToken;

          Logger.LogInfo(string.Format("{0}: security token is decrypted", "Update"));
        }

        // The order matters: the device comes first because GetNetworkAndConnection later writes
        // its registration status, then the SIM, whose accessibility gates the network, SMS and
        // USSD steps.
        gatewayCallResult = GetGsmDevice("Update", out myDevice);
        if (gatewayCallResult == false)
        {
          Logger.LogWarning(string.Format("{0}: no communication exists", "Update"));
          return;
        }

        gatewayCallResult = GetSim("Update", deviceInformationResponse, out mySim);
        if (gatewayCallResult == false)
        {
          Logger.LogWarning(string.Format("{0}: no communication exists", "Update"));
          return;
        }
        // A missing SIM object or any status other than Accessible (PIN, PUK, blocked, device
        // locked) skips network polling and leaves network, connection and error description at
        // their reset values.
        var simAccessible = ((mySim != null) && (mySim.Status == JalnetiaSimStatus.Accessible));

        if (simAccessible)
        {
          gatewayCallResult = GetNetworkAndConnection("Update", myDevice, out myNetwork, out myConnection, out myErrorDescription);
          if (gatewayCallResult == false)
          {
            Logger.LogWarning(string.Format("{0}: no communication exists", "Update"));
            return;
          }
        }

        // The field list is passed by reference, so GetSmsHandler rewrites it in place; only after
        // this call succeeds is it copied back to the committed list.
        gatewayCallResult = GetSmsHandler("Update", simAccessible, this.knownUnreadShortMessages, out mySmsHandler, out myForceSmsHandlerStatusChanged);
        if (gatewayCallResult == false)
        {
          Logger.LogWarning(string.Format("{0}: no communication exists", "Update"));
          return;
        }
        this.oldKnownUnreadShortMessages.AddRange(this.knownUnreadShortMessages);

        // The USSD step comes last; its failure still discards every output gathered above, though
        // the message lists were already committed on the previous line.
        gatewayCallResult = GetUssdCommands("Update", simAccessible, ussdResponseNeeded, out myUssdCommandsExist, out myUssdResponse);
        if (gatewayCallResult == false)
        {
          Logger.LogWarning(string.Format("{0}: no communication exists", "Update"));
          return;
        }
      }

      // Reached only when every step communicated; individual outputs can still be null when the
      // gateway returned no usable data for that area.
      device = myDevice;
      sim = mySim;
      network = myNetwork;
      connection = myConnection;
      errorDescription = myErrorDescription;
      smsHandler = mySmsHandler;
      forceSmsHandlerStatusChanged = myForceSmsHandlerStatusChanged;
      ussdCommandsExist = myUssdCommandsExist;
      ussdResponse = myUssdResponse;
    }

    /// <summary>
    /// Builds the device from the cached identity fields and attaches the dial-up profiles; a
    /// missing profile list still yields a device with no profiles and no current profile, and only
    /// a communication failure returns false.
    /// </summary>
    private bool GetGsmDevice(string functionName, out GsmDevice myDevice)
    {
      myDevice = new GsmDevice
        {
          FirmwareVersion = this.firmwareVersion,
          Imei = this.imei,
          Model = this.model,
        };

      GetDialupProfilesResponse dialupProfilesResponse;
      var gatewayCallResult = this.mainHandler.GetDialupProfiles(out dialupProfilesResponse);
      if (gatewayCallResult == false)
      {
        return false;
      }
      if ((dialupProfilesResponse == null) || (dialupProfilesResponse.Profiles == null) || (dialupProfilesResponse.Profiles.Profiles == null))
      {
        Logger.LogWarning(string.Format("{0}: no DialupProfiles.Profiles", functionName));
        return true;
      }

      // The current profile is found by comparing this string with each entry's Index; when no
      // index is reported, no profile is marked current.
      var currentProfileIndex = dialupProfilesResponse.CurrentProfile;
      var existsCurrentProfileIndex = (string.IsNullOrEmpty(currentProfileIndex) == false);

      foreach (var item in dialupProfilesResponse.Profiles.Profiles)
      {
        // Entries without an APN are skipped entirely, so they are neither listed nor able to
        // become current.
        if ((item != null) && (string.IsNullOrEmpty(item.ApnName) == false))
        {
          var profile = ConvertProfile(functionName, item);
          myDevice.AvailableProfiles.Add(profile);

          if (existsCurrentProfileIndex)
          {
            var profileIndex = item.Index;
            if ((string.IsNullOrEmpty(profileIndex) == false) && (profileIndex == currentProfileIndex))
            {
              myDevice.CurrentProfile = profile;
            }
          }
        }
      }

      return true;
    }

    /// <summary>
    /// Returns false only on a communication failure; unknown or unusable data yields true with a
    /// null or partly filled Sim.
    /// </summary>
    private bool GetSim(string functionName, GetDeviceInformationResponse deviceInformation, out Sim mySim)
    {
      mySim = null;

      GetPinStatusResponse pinStatusResponse;
      var gatewayCallResult = this.mainHandler.GetPinStatus(out pinStatusResponse);
      if (gatewayCallResult == false)
      {
        return false;
      }
      if ((pinStatusResponse == null) || (string.IsNullOrEmpty(pinStatusResponse.SimState)))
      {
        Logger.LogWarning(string.Format("{0}: no PinStatus.SimState", functionName));
        return true;
      }

      var simStatus = JalnetiaSimStatus.Unknown;
      // SIM state codes map to statuses as coded; "255" and unrecognized codes (the latter logged)
      // both leave Unknown, which makes the method return a null SIM.
      switch (pinStatusResponse.SimState)
      {
        case "255":
          break;
        case "257":
          simStatus = JalnetiaSimStatus.Accessible;
          break;
        case "260":
          simStatus = JalnetiaSimStatus.PinRequired;
          break;
        case "261":
          simStatus = JalnetiaSimStatus.PukRequired;
          break;
        default:
          Logger.LogError(string.Format("{0}: wrong PinStatus.SimState ({1})", functionName, pinStatusResponse.SimState));
          break;
      }
      if (simStatus == JalnetiaSimStatus.Unknown)
      {
        return true;
      }

      // RequiresPin is true for every mapped status except Accessible, including the PUK state;
      // the ICC ID comes from the value cached by Update.
      mySim = new Sim
      {
        Status = simStatus,
        IccId = this.iccId,
        RequiresPin = (simStatus != JalnetiaSimStatus.Accessible),
      };

      // Attempt counters are optional: absent strings are skipped silently, while unparseable ones
      // are logged and leave the property at its default.
      int attempts;
      if (string.IsNullOrEmpty(pinStatusResponse.SimPinTimes) == false)
      {
        var gotAttempts = int.TryParse(pinStatusResponse.SimPinTimes, out attempts);
        if (gotAttempts)
        {
          mySim.PinAttemptsRemaining = attempts;
        }
        else
        {
          Logger.LogError(string.Format("{0}: wrong PinStatus.SimPinTimes ({1})", functionName, pinStatusResponse.SimPinTimes));
        }
      }
      if (string.IsNullOrEmpty(pinStatusResponse.SimPukTimes) == false)
      {
        var gotAttempts = int.TryParse(pinStatusResponse.SimPukTimes, out attempts);
        if (gotAttempts)
        {
          mySim.PukAttemptsRemaining = attempts;
        }
        else
        {
          Logger.LogError(string.Format("{0}: wrong PinStatus.SimPukTimes ({1})", functionName, pinStatusResponse.SimPukTimes));
        }
      }
      // A PUK-required SIM with no PUK attempts left is reported as blocked, e.g. SimPukTimes "0"
      // gives PukAttemptsRemaining 0 and status SimBlocked; when SimPukTimes is missing, the
      // outcome depends on the default of PukAttemptsRemaining.
      if ((mySim.Status == JalnetiaSimStatus.PukRequired) && (mySim.PukAttemptsRemaining < 1))
      {
        mySim.Status = JalnetiaSimStatus.SimBlocked;
      }

      // Update passes a response only on the pass that first read the IMEI; on every other poll it
      // is fetched here with one extra call.
      if (deviceInformation == null)
      {
        gatewayCallResult = this.mainHandler.GetDeviceInformation(out deviceInformation);
        if (gatewayCallResult == false)
        {
          return false;
        }
      }
      // Without device information, the SIM is still returned with its status and counters, but
      // MSISDN, IMSI and home operator stay unset and the SIM lock check is skipped.
      if (deviceInformation == null)
      {
        Logger.LogWarning(string.Format("{0}: no DeviceInformation", functionName));
        return true;
      }

      mySim.Msisdn = deviceInformation.Msisdn ?? string.Empty;
      mySim.Imsi = deviceInformation.Imsi ?? string.Empty;
      var homeOpId = deviceInformation.HomeOperatorId ?? string.Empty;
      // Falls back to the first five IMSI digits when the gateway gives no home operator, e.g.
      // IMSI "123456789012345" gives "12345"; a shorter IMSI leaves it empty.
      if (string.IsNullOrEmpty(homeOpId) && (mySim.Imsi.Length >= 5))
      {
        homeOpId = mySim.Imsi.Substring(0, 5);
      }
      mySim.HomeOpId = homeOpId;

      // The SIM lock is queried only for an Accessible SIM, and a set lock overrides Accessible
      // with DeviceLocked.
      if (mySim.Status == JalnetiaSimStatus.Accessible)
      {
        GetPinSimlockResponse pinSimlockResponse;
        gatewayCallResult = this.mainHandler.GetPinSimlock(out pinSimlockResponse);
        if (gatewayCallResult == false)
        {
          return false;
        }
        // Only the exact value "1" counts as a set lock; any other value or a null response keeps
        // the SIM Accessible.
        if ((pinSimlockResponse != null) && (string.IsNullOrEmpty(pinSimlockResponse.SimLockEnable) == false) && (pinSimlockResponse.SimLockEnable == "1"))
        {
          mySim.Status = JalnetiaSimStatus.DeviceLocked;
        }
      }

      return true;
    }

    /// <summary>
    /// Reads the monitoring status and derives registration, connection state and error
    /// description, then builds Network and Connection. It adds cell location when a network exists
    /// and traffic totals when connected. Only communication failures return false; missing fields
    /// are logged and left unset.
    /// </summary>
    private bool GetNetworkAndConnection(string functionName, GsmDevice myDevice, out Network myNetwork, out Connection myConnection, out JalnetiaErrorDescription myErrorDescription)
    {
      myNetwork = null;
      myConnection = null;
      myErrorDescription = JalnetiaErrorDescription.Unknown;

      GetMonitoringStatusResponse monitoringStatus;
      var gatewayCallResult = this.mainHandler.GetMonitoringStatus(out monitoringStatus);
      if (gatewayCallResult == false)
      {
        return false;
      }
      if (monitoringStatus == null)
      {
        Logger.LogWarning(string.Format("{0}: no MonitoringStatus", functionName));
        return true;
      }

      // -------------- GsmDevice.NetworkRegistrationStatus --------------

      var registrationStatus = JalnetiaNetworkRegistrationStatus.Unknown;
      // Only service status "2" counts as registered; "0" to "4" otherwise map silently to
      // Unknown, other values are logged, and the result is written to the device passed in by
      // Update.
      if (string.IsNullOrEmpty(monitoringStatus.ServiceStatus))
      {
        Logger.LogError(string.Format("{0}: no MonitoringStatus.ServiceStatus", functionName));
      }
      else
      {
        switch (monitoringStatus.ServiceStatus)
        {
          case "2":
            registrationStatus = JalnetiaNetworkRegistrationStatus.Registered;
            break;
          case "0":
          case "1":
          case "3":
          case "4":
            registrationStatus = JalnetiaNetworkRegistrationStatus.Unknown;
            break;
          default:
            Logger.LogError(string.Format("{0}: wrong MonitoringStatus.ServiceStatus ({1})", functionName, monitoringStatus.ServiceStatus));
            break;
        }
      }
      myDevice.NetworkRegistrationStatus = registrationStatus;

      // -------------- Connection.State + Connection.ErrorDescription --------------

      var connectionState = JalnetiaConnectionState.Disconnected;
      if (string.IsNullOrEmpty(monitoringStatus.ConnectionStatus))
      {
        Logger.LogWarning(string.Format("{0}: no MonitoringStatus.ConnectionStatus", functionName));
      }
      else
      {
        // Only "900", "901" and "903" change the state, while "902" keeps Disconnected; every
        // other code, listed or not, leaves the state Disconnected and only sets the error
        // description, many of them to Unknown.
        switch (monitoringStatus.ConnectionStatus)
        {
          case "902": // being not connected
            break;

          case "8":
            myErrorDescription = JalnetiaErrorDescription.Unknown;
            break;
          case "26":
            myErrorDescription = JalnetiaErrorDescription.Unknown;
            break;
          case "27":
            myErrorDescription = JalnetiaErrorDescription.Unknown;
            break;
          case "28":
            myErrorDescription = JalnetiaErrorDescription.UserAuthenticationFailed;
            break;
          case "29":
            myErrorDescription = JalnetiaErrorDescription.UserAuthenticationFailed;
            break;
          case "31":
            myErrorDescription = JalnetiaErrorDescription.NetworkFailure;
            break;
          case "32":
            myErrorDescription = JalnetiaErrorDescription.NetworkFailure;
            break;
          case "33":
            myErrorDescription = JalnetiaErrorDescription.NoSim;
            break;
          case "34":
            myErrorDescription = JalnetiaErrorDescription.Unknown;
            break;
          case "35":
            myErrorDescription = JalnetiaErrorDescription.Unknown;
            break;
          case "36":
            myErrorDescription = JalnetiaErrorDescription.Unknown;
            break;
          case "37":
            myErrorDescription = JalnetiaErrorDescription.Unknown;
            break;
          case "38":
            myErrorDescription = JalnetiaErrorDescription.RejectedByNetworkUnknownCause;
            break;
          case "41":
            myErrorDescription = JalnetiaErrorDescription.DeviceCommunicationGone;
            break;
          case "42":
            myErrorDescription = JalnetiaErrorDescription.ServiceOptionNotSubscribed;
            break;
          case "43":
            myErrorDescription = JalnetiaErrorDescription.ServiceOptionNotSubscribed;
            break;
          case "44":
            myErrorDescription = JalnetiaErrorDescription.Unknown;
            break;
          case "45":
            myErrorDescription = JalnetiaErrorDescription.ApnInvalid;
            break;
          case "47":
            myErrorDescription = JalnetiaErrorDescription.ServiceOptionNotSubscribed;
            break;
          case "49":
            myErrorDescription = JalnetiaErrorDescription.Unknown;
            break;
          case "50":
            myErrorDescription = JalnetiaErrorDescription.Unknown;
            break;
          case "51":
            myErrorDescription = JalnetiaErrorDescription.OperatorDeterminedBarring;
            break;
          case "52":
            myErrorDescription = JalnetiaErrorDescription.PdpTypeUnknown;
            break;
          case "53":
            myErrorDescription = JalnetiaErrorDescription.Unknown;
            break;
          case "54":
            myErrorDescription = JalnetiaErrorDescription.MaxNumberEpsBearersReached;
            break;
          case "55":
            myErrorDescription = JalnetiaErrorDescription.ApnInvalid;
            break;
          case "56":
            myErrorDescription = JalnetiaErrorDescription.Unknown;
            break;
          case "59":
            myErrorDescription = JalnetiaErrorDescription.NoSim;
            break;
          case "60":
            myErrorDescription = JalnetiaErrorDescription.Unknown;
            break;
          case "65":
            myErrorDescription = JalnetiaErrorDescription.Unknown;
            break;
          case "66":
            myErrorDescription = JalnetiaErrorDescription.Unknown;
            break;
          case "81":
            myErrorDescription = JalnetiaErrorDescription.Unknown;
            break;
          case "95":
            myErrorDescription = JalnetiaErrorDescription.Unknown;
            break;
          case "96":
            myErrorDescription = JalnetiaErrorDescription.Unknown;
            break;
          case "97":
            myErrorDescription = JalnetiaErrorDescription.Unknown;
            break;
          case "98":
            myErrorDescription = JalnetiaErrorDescription.Unknown;
            break;
          case "99":
            myErrorDescription = JalnetiaErrorDescription.Unknown;
            break;
          case "100":
            myErrorDescription = JalnetiaErrorDescription.Unknown;
            break;
          case "101":
            myErrorDescription = JalnetiaErrorDescription.Unknown;
            break;
          case "111":
            myErrorDescription = JalnetiaErrorDescription.Unknown;
            break;
          case "112":
            myErrorDescription = JalnetiaErrorDescription.UserAuthenticationFailed;
            break;

          case "900":
            connectionState = JalnetiaConnectionState.Connecting;
            break;
          case "901":
            connectionState = JalnetiaConnectionState.Connected;
            break;
          case "903":
            connectionState = JalnetiaConnectionState.Disconnecting;
            break;

          default:
            myErrorDescription = JalnetiaErrorDescription.Unknown;
            break;
        }
      }

      // -------------- Network.Name + Network.CarrierId + Connection.State work only at connection case --------------

      var readNetCurrentPlmn = false;
      var networkName = string.Empty;
      var networkCarrierId = string.Empty;
      // Network name and numeric carrier id are read only when registered, and both must be
      // non-empty before a Network is created.
      if (registrationStatus == JalnetiaNetworkRegistrationStatus.Registered)
      {
        GetNetCurrentPlmnResponse netCurrentPlmnResponse;
        gatewayCallResult = this.mainHandler.GetNetCurrentPlmn(out netCurrentPlmnResponse);
        if (gatewayCallResult == false)
        {
          return false;
        }
        if (netCurrentPlmnResponse != null)
        {
          networkName = netCurrentPlmnResponse.FullName;
          networkCarrierId = netCurrentPlmnResponse.Numeric;
          if ((string.IsNullOrEmpty(networkName) == false) && (string.IsNullOrEmpty(networkCarrierId) == false))
          {
            readNetCurrentPlmn = true;
          }
        }
      }
      // Without a network, only Connected yields a Connection and every other state leaves it
      // null; with a network, the Connection takes whatever state was parsed, including
      // Disconnected.
      if (readNetCurrentPlmn == false)
      {
        if (connectionState == JalnetiaConnectionState.Connected)
        {
          myConnection = new Connection { State = JalnetiaConnectionState.Connected }; // (Network.Name + Network.CarrierId) and Connection.State interpreted as contradiction case
        }
      }
      else
      {
        myNetwork = new Network
        {
          CarrierId = networkCarrierId,
          Name = networkName,
        };
        myConnection = new Connection { State = connectionState }; // (Network.Name + Network.CarrierId) and Connection.State interpreted as correct case
      }

      // Roaming, signal, radio technology and location are filled only when a Network exists, that
      // is, when registered with a readable PLMN.
      if (myNetwork != null)
      {
        // -------------- Network.Roaming --------------
        if (string.IsNullOrEmpty(monitoringStatus.RoamingStatus))
        {
          Logger.LogWarning(string.Format("{0}: no MonitoringStatus.RoamingStatus", functionName));
        }
        else
        {
          // Only "0" and "1" set Roaming; any other value is logged and leaves the property at its
          // default.
          switch (monitoringStatus.RoamingStatus)
          {
            case "0":
              myNetwork.Roaming = false;
              break;
            case "1":
              myNetwork.Roaming = true;
              break;
            default:
              Logger.LogError(string.Format("{0}: wrong MonitoringStatus.RoamingStatus ({1})", functionName, monitoringStatus.RoamingStatus));
              break;
          }
        }

        // -------------- Network.SignalStrength --------------
        if (string.IsNullOrEmpty(monitoringStatus.SignalStrength))
        {
          Logger.LogWarning(string.Format("{0}: no MonitoringStatus.SignalStrength", functionName));
        }
        else
        {
          int signalStrengthPercent;
          var convertedSignalStrength = int.TryParse(monitoringStatus.SignalStrength, out signalStrengthPercent);
          if (convertedSignalStrength)
          {
            // Scales a 0 to 100 percentage to a 0 to 31 range with rounding: 100 gives
            // (3100+50)/100 = 31, 50 gives 1600/100 = 16, and 0 gives 0; unparseable text leaves
            // the value unset without a log entry.
            myNetwork.SignalStrength = (signalStrengthPercent * 31 + 50) / 100;
          }
        }

        // -------------- Network.RadioAccessTechnology (at registered case) --------------
        if (string.IsNullOrEmpty(monitoringStatus.CurrentNetworkType))
        {
          Logger.LogWarning(string.Format("{0}: no MonitoringStatus.CurrentNetworkType", functionName));
        }
        else
        {
          // Codes in the second group set None; unknown codes are logged and leave the property
          // unchanged.
          switch (monitoringStatus.CurrentNetworkType)
          {
            case "2":
              myNetwork.RadioAccessTechnology = JalnetiaRadioAccessTechnology.Gprs;
              break;
            case "3":
              myNetwork.RadioAccessTechnology = JalnetiaRadioAccessTechnology.Edge;
              break;
            case "4":
              myNetwork.RadioAccessTechnology = JalnetiaRadioAccessTechnology.G3;
              break;
            case "5":
              myNetwork.RadioAccessTechnology = JalnetiaRadioAccessTechnology.Hsdpa;
              break;
            case "6":
              myNetwork.RadioAccessTechnology = JalnetiaRadioAccessTechnology.Hsupa;
              break;
            case "7":
              myNetwork.RadioAccessTechnology = JalnetiaRadioAccessTechnology.Hspa;
              break;
            case "9":
              myNetwork.RadioAccessTechnology = JalnetiaRadioAccessTechnology.HspaPlus;
              break;
            case "19":
              myNetwork.RadioAccessTechnology = JalnetiaRadioAccessTechnology.LteCat1;
              break;

            // -------------- Network.RadioAccessTechnology (no registered case) --------------
            case "0":
            case "1":
            case "8":
            case "10":
            case "11":
            case "12":
            case "13":
            case "14":
            case "15":
            case "16":
            case "17":
            case "18":
              myNetwork.RadioAccessTechnology = JalnetiaRadioAccessTechnology.None;
              break;

            default:
              Logger.LogError(string.Format("{0}: wrong MonitoringStatus.CurrentNetworkType ({1})", functionName, monitoringStatus.CurrentNetworkType));
              break;
          }
        }

        // -------------- Network.UtranId + Network.CellId + Network.Lac --------------
        var serviceDomain = monitoringStatus.CurrentServiceDomain;

        // While roaming, a string value named SOR under a registry key of the current user
        // replaces the service domain, but only when it is "0" to "3"; any other value is ignored
        // and the gateway's domain stays.
        if (myNetwork.Roaming)
        {
          var value = Registry.GetValue("HKEY_CURRENT_USER\\Software\\Galrotro\\MISALIA", "SOR", null) as string;
          if (string.IsNullOrEmpty(value) == false)
          {
            switch (value)
            {
              case "0": case "1": case "2": case "3":
                serviceDomain = value;
                var traceLogRegistry = string.Format("{0}: registry ({1}) -> MonitoringStatus.CurrentServiceDomain", functionName, serviceDomain);
                Logger.LogVerbose(traceLogRegistry);
                break;
            }
          }
        }

        // After this step the domain is "0" to "3" or an empty string; invalid values are logged
        // and blanked, so the suffix added to UtranId stays within that set.
        if (string.IsNullOrEmpty(serviceDomain))
        {
          Logger.LogWarning(string.Format("{0}: no MonitoringStatus.CurrentServiceDomain", functionName));
          serviceDomain = string.Empty;
        }
        else
        {
          switch (serviceDomain)
          {
            case "0":
            case "1":
            case "2":
            case "3":
              break;
            default:
              Logger.LogError(string.Format("{0}: wrong MonitoringStatus.CurrentServiceDomain ({1})", functionName, serviceDomain));
              serviceDomain = string.Empty;
              break;
          }
        }

        GetNetLocationResponse netLocation;
        gatewayCallResult = this.mainHandler.GetNetLocation(out netLocation);
        if (gatewayCallResult == false)
        {
          return false;
        }
        if (netLocation == null)
        {
          Logger.LogWarning(string.Format("{0}: no NetLocation", functionName));
        }
        else
        {
          uint cellId = 0;
          var convertedCellId = false;
          uint rncId = 0;
          var convertedRncId = false;

          if (string.IsNullOrEmpty(netLocation.CellId))
          {
            Logger.LogWarning(string.Format("{0}: no NetLocation.CellId", functionName));
          }
          else
          {
            // Cell id, LAC and RNC id arrive as hexadecimal text and are stored as decimal
            // strings, e.g. "1A2B" becomes "6699"; a field that fails to parse is left unset.
            convertedCellId = uint.TryParse(netLocation.CellId, System.Globalization.NumberStyles.HexNumber, null, out cellId);
            if (convertedCellId)
            {
              myNetwork.CellId = cellId.ToString();
            }
          }
          if (string.IsNullOrEmpty(netLocation.Lac))
          {
            Logger.LogWarning(string.Format("{0}: no NetLocation.Lac", functionName));
          }
          else
          {
            uint lac;
            var convertedLac = uint.TryParse(netLocation.Lac, System.Globalization.NumberStyles.HexNumber, null, out lac);
            if (convertedLac)
            {
              myNetwork.Lac = lac.ToString();
            }
          }
          if (string.IsNullOrEmpty(netLocation.RncId))
          {
            Logger.LogWarning(string.Format("{0}: no NetLocation.RncId", functionName));
          }
          else
          {
            convertedRncId = uint.TryParse(netLocation.RncId, System.Globalization.NumberStyles.HexNumber, null, out rncId);
            if (convertedRncId)
            {
              myNetwork.RncId = rncId.ToString();
            }
          }
          // The UTRAN id combines both values as rncId * 65536 + cellId in uint arithmetic, e.g.
          // RNC 0x12 (18) and cell 0x3456 (13398) give 1179648 + 13398 = 1193046; it is set only
          // when both parsed.
          if (convertedCellId)
          {
            if (convertedRncId)
            {
              var utranId = rncId * 65536 + cellId;
              myNetwork.UtranId = utranId.ToString();
            }
          }
        }
        // The domain is appended to whatever UtranId holds, e.g. "1193046/2"; when no UTRAN id was
        // computed, the text before the slash is the Network default, with null rendered as empty
        // by string.Format.
        myNetwork.UtranId = string.Format("{0}/{1}", myNetwork.UtranId, serviceDomain);
      }

      // Traffic totals are read only for a Connected connection; each is parsed as ulong and
      // skipped when absent or unparseable.
      if ((myConnection != null) && (myConnection.State == JalnetiaConnectionState.Connected))
      {
        // -------------- Connection.DataDownload + Connection.DataUpload --------------
        GetMonitoringTrafficStatisticsResponse monitoringTrafficStatistics;
        gatewayCallResult = this.mainHandler.GetMonitoringTrafficStatistics(out monitoringTrafficStatistics);
        if (gatewayCallResult == false)
        {
          return false;
        }
        if (monitoringTrafficStatistics == null)
        {
          Logger.LogWarning(string.Format("{0}: no MonitoringTrafficStatistics", functionName));
        }
        else
        {
          if (string.IsNullOrEmpty(monitoringTrafficStatistics.TotalDownload))
          {
            Logger.LogWarning(string.Format("{0}: no MonitoringTrafficStatistics.TotalDownload", functionName));
          }
          else
          {
            ulong dataDownload;
            var convertedDataDownload = ulong.TryParse(monitoringTrafficStatistics.TotalDownload, out dataDownload);
            if (convertedDataDownload)
            {
              myConnection.DataDownload = dataDownload;
            }
          }
          if (string.IsNullOrEmpty(monitoringTrafficStatistics.TotalUpload))
          {
            Logger.LogWarning(string.Format("{0}: no MonitoringTrafficStatistics.TotalUpload", functionName));
          }
          else
          {
            ulong dataUpload;
            var convertedDataUpload = ulong.TryParse(monitoringTrafficStatistics.TotalUpload, out dataUpload);
            if (convertedDataUpload)
            {
              myConnection.DataUpload = dataUpload;
            }
          }
        }
      }

      return true;
    }

    /// <summary>
    /// Builds the SMS handler (capacity, unread count, new-message status) and reconciles the
    /// caller's known unread list with the inbox. The force flag becomes true when an unknown
    /// unread message appears or a known one is no longer unread. Returns false only on
    /// communication failure.
    /// </summary>
    private bool GetSmsHandler(string functionName, bool simAccessible, List<IncomingSmsWithFakePdu> knownUnreadShortMessages, out SmsHandler mySmsHandler, out bool forceSmsHandlerStatusChanged)
    {
      mySmsHandler = new SmsHandler
      {
        Status = JalnetiaSmsStatus.NoMessage,
      };
      forceSmsHandlerStatusChanged = false;

      // An inaccessible SIM empties the known list without logging removals and reports NoMessage
      // with no change flag.
      if (simAccessible == false)
      {
        knownUnreadShortMessages.Clear();
        return true;
      }

      GetSmsSmsCountResponse smsCountResponse;
      var gatewayCallResult = this.mainHandler.GetSmsSmsCount(out smsCountResponse);
      if (gatewayCallResult == false)
      {
        return false;
      }

      // ------------- SmsHandler.MaxMessageNumber + SmsHandler.MessageCount -------------
      if (smsCountResponse == null)
      {
        Logger.LogWarning(string.Format("{0}: no SmsSmsCount", functionName));
      }
      else
      {
        // LocalMax and LocalUnread supply capacity and count; missing values are logged, while
        // unparseable ones are skipped silently.
        int maxMessageNumber;

        if (string.IsNullOrEmpty(smsCountResponse.LocalMax))
        {
          Logger.LogWarning(string.Format("{0}: no SmsSmsCount.LocalMax", functionName));
        }
        else if (int.TryParse(smsCountResponse.LocalMax, out maxMessageNumber))
        {
          mySmsHandler.MaxMessageNumber = maxMessageNumber;
        }

        int messageCount;
        if (string.IsNullOrEmpty(smsCountResponse.LocalUnread))
        {
          Logger.LogWarning(string.Format("{0}: no SmsSmsCount.LocalUnread", functionName));
        }
        else if (int.TryParse(smsCountResponse.LocalUnread, out messageCount))
        {
          mySmsHandler.MessageCount = messageCount;
        }
      }

      // ------------- SmsHandler.Status -------------
      var incomingSmsList = new List<IncomingSmsWithFakePdu>();
      gatewayCallResult = UpdateIncomingShortMessages(incomingSmsList);
      if (gatewayCallResult == false)
      {
        return false;
      }
      var newKnownUnreadShortMessages = new List<IncomingSmsWithFakePdu>(); // actual only
      foreach (var newIncomingSms in incomingSmsList)
      {
        // Only New messages take part, so a message that becomes read drops out of the known list
        // on this poll and is logged as removed.
        if (newIncomingSms.Attribute == JalnetiaSmsAttribute.New)
        {
          mySmsHandler.Status = JalnetiaSmsStatus.NewMessageAvailable;

          var newIncomingSmsContent = newIncomingSms.FakePdu.Content;
          var newIncomingSmsDate = newIncomingSms.FakePdu.Date;
          var newIncomingSmsPhone = newIncomingSms.FakePdu.Phone;

          // Identity is content, date and phone together; the gateway index is not compared. A
          // matched entry moves out of the known list, so two identical unread messages each need
          // their own known entry.
          bool found = false;
          for (int itemCount = knownUnreadShortMessages.Count, itemIndex = 0; itemIndex < itemCount; itemIndex++)
          {
            var knownPreviousMessage = knownUnreadShortMessages[itemIndex];
            if ((newIncomingSmsContent == knownPreviousMessage.FakePdu.Content) && (newIncomingSmsDate == knownPreviousMessage.FakePdu.Date) && (newIncomingSmsPhone == knownPreviousMessage.FakePdu.Phone))
            {
              newKnownUnreadShortMessages.Add(knownPreviousMessage);
              // The loop stops right after RemoveAt, so the cached count is not used again;
              // whatever stays in the list afterwards has no current unread match.
              knownUnreadShortMessages.RemoveAt(itemIndex);
              found = true;
              break;
            }
          }

          if (found == false)
          {
            newKnownUnreadShortMessages.Add(newIncomingSms);
            var addedLogMsg = string.Format("{0}: AddedMessage=[Content={1};Date={2};Phone={3}]", functionName, newIncomingSms.FakePdu.Content, newIncomingSms.FakePdu.Date, newIncomingSms.FakePdu.Phone);
            Logger.LogInfo(addedLogMsg);
            forceSmsHandlerStatusChanged = true;
          }
        }
      }
      // Leftovers are known messages no longer unread, e.g. known {A,B} and unread {B,C}: B is
      // kept, C is added and logged, A is logged as removed, the flag is true and the list becomes
      // {B,C}.
      foreach (var disappearedMessage in knownUnreadShortMessages)
      {
        var removedLogMsg = string.Format("{0}: RemovedMessage=[Content={1};Date={2};Phone={3}]", functionName, disappearedMessage.FakePdu.Content, disappearedMessage.FakePdu.Date, disappearedMessage.FakePdu.Phone);
        Logger.LogInfo(removedLogMsg);
        forceSmsHandlerStatusChanged = true;
      }
      // Rewritten in place so the field that Update passed in now holds exactly the currently
      // unread known messages.
      knownUnreadShortMessages.Clear();
      knownUnreadShortMessages.AddRange(newKnownUnreadShortMessages);

      return true;
    }

    /// <summary>
    /// ussdCommandsExist is set to true here and never changed. The reply is fetched only when the
    /// SIM is accessible and the caller asked for it; otherwise the response stays null.
    /// </summary>
    private bool GetUssdCommands(string functionName, bool simAccessible, bool ussdResponseNeeded, out bool ussdCommandsExist, out string ussdResponse)
    {
      ussdCommandsExist = true;
      ussdResponse = null;

      if ((simAccessible == false) || (ussdResponseNeeded == false))
      {
        return true;
      }

      GetUssdGetResponse ussdGetResponse;
      var gatewayCallResult = this.mainHandler.GetUssdGet(out ussdGetResponse);
      if (gatewayCallResult == false)
      {
        return false;
      }
      // A missing response or empty content leaves ussdResponse null rather than formatting an
      // empty string.
      if (ussdGetResponse == null)
      {
        Logger.LogWarning(string.Format("{0}: no UssdGet", functionName));
      }
      else if (string.IsNullOrEmpty(ussdGetResponse.Content))
      {
        Logger.LogWarning(string.Format("{0}: no UssdGet.Content", functionName));
      }
      else
      {
        ussdResponse = string.Format(CorrectUssdFormat, ussdGetResponse.Content);
      }

      return true;
    }

    /// <summary>
    /// Ensures that a profile equal to the requested one exists and is current, creating or
    /// selecting it when needed, then dials. Any communication failure returns false; a gateway
    /// refusal at any step sets operationSuccess to false, returns true and skips the later steps.
    /// </summary>
    public bool Connect(IJalnetiaProfile profile, out bool operationSuccess)
    {
      bool neededProfileExists, neededProfileIsCurrent;
      string neededProfileIndex, neededProfileName;
      var examined = ExamineExistingProfiles("Connect", profile, out operationSuccess, out neededProfileExists, out neededProfileIndex, out neededProfileIsCurrent, out neededProfileName);
      // ExamineExistingProfiles returns true with operationSuccess false when the profile list is
      // unreadable, and both that case and a communication failure end here.
      if ((examined == false) || (operationSuccess == false))
      {
        return examined;
      }
      var neededProfileApn = profile.Apn;

      if (neededProfileExists == false)
      {
        Logger.LogInfo(string.Format("{0}: profile {1} (APN={2}) must be created", "Connect", neededProfileName, neededProfileApn));

        // The new profile is created under the name chosen by ExamineExistingProfiles, possibly
        // suffixed, with SetDefault "0" and Modify "1"; a missing user or password is sent as an
        // empty string.
        var postDialupProfilesRequest = new PostDialupProfilesRequest
          {
            SetDefault = "0",
            Modify = "1",
            Name = neededProfileName,
            ApnName = neededProfileApn,

            Username = profile.User ?? string.Empty,
            Password = profile.Password ?? string.Empty,
          };

        // These codes are the inverse of the ConvertProfile mapping, so a created profile reads
        // back with the same Security and can match later in AreEqual.
        switch (profile.Security)
        {
          case JalnetiaSecurity.Chap:
            postDialupProfilesRequest.AuthMode = "1";
            break;
          case JalnetiaSecurity.Pap:
            postDialupProfilesRequest.AuthMode = "2";
            break;
          default: // None and the others
            postDialupProfilesRequest.AuthMode = "0";
            break;
        }

        var ipAddressProvided = false;
        if (profile.IpAddress != null)
        {
          postDialupProfilesRequest.IpAddress = profile.IpAddress.ToString();
          ipAddressProvided = true;
        }
        else
        {
          postDialupProfilesRequest.IpAddress = string.Empty;
        }
        // IpIsStatic is "1" only when an address is given; DnsIsStatic is "1" when either DNS
        // server is given, and the missing one is sent as empty.
        postDialupProfilesRequest.IpIsStatic = ipAddressProvided ? "1" : "0";

        var dnsProvided = false;
        if (profile.Dns1 != null)
        {
          postDialupProfilesRequest.PrimaryDns = profile.Dns1.ToString();
          dnsProvided = true;
        }
        else
        {
          postDialupProfilesRequest.PrimaryDns = string.Empty;
        }
        if (profile.Dns2 != null)
        {
          postDialupProfilesRequest.SecondaryDns = profile.Dns2.ToString();
          dnsProvided = true;
        }
        else
        {
          postDialupProfilesRequest.SecondaryDns = string.Empty;
        }
        postDialupProfilesRequest.DnsIsStatic = dnsProvided ? "1" : "0";

        postDialupProfilesRequest.DecryptedToken = this.decryptedToken;

        string profilesGatewayResult;
        var profilesGatewayCallResult = this.mainHandler.PostDialupProfiles(postDialupProfilesRequest, out profilesGatewayResult);
        if (profilesGatewayCallResult == false)
        {
          operationSuccess = false;
          return false;
        }
        operationSuccess = ((profilesGatewayResult != null) && (profilesGatewayResult == OK));
        if (operationSuccess == false)
        {
          Logger.LogWarning(string.Format("{0}: profile {1} (APN={2}) cannot be created", "Connect", neededProfileName, neededProfileApn));
          return true;
        }
      }
      else if (neededProfileIsCurrent == false)
      {
        // An existing profile without an index cannot be selected, so this is reported as a
        // refusal rather than as a communication failure.
        if (string.IsNullOrEmpty(neededProfileIndex))
        {
          Logger.LogWarning(string.Format("{0}: APN {1} cannot be set to current", "Connect", neededProfileApn));
          operationSuccess = false;
          return true;
        }

        Logger.LogInfo(string.Format("{0}: APN {1} exists but is not current - setting current to index {2}", "Connect", neededProfileApn, neededProfileIndex));

        // Selection reuses the profile request with SetDefault carrying the index, Modify "0" and
        // all other fields blank.
        var postDialupProfilesRequest = new PostDialupProfilesRequest
          {
            SetDefault = neededProfileIndex,
            Modify = "0",
            Name = string.Empty,
            ApnName = string.Empty,

            Username = string.Empty,
            Password = string.Empty,

            AuthMode = string.Empty,

            IpAddress = string.Empty,
            IpIsStatic = "0",

            PrimaryDns = string.Empty,
            SecondaryDns = string.Empty,
            DnsIsStatic = "0",

            DecryptedToken = this.decryptedToken,
          };
        string profilesGatewayResult;
        var profilesGatewayCallResult = this.mainHandler.PostDialupProfiles(postDialupProfilesRequest, out profilesGatewayResult);
        if (profilesGatewayCallResult == false)
        {
          operationSuccess = false;
          return false;
        }
        operationSuccess = ((profilesGatewayResult != null) && (profilesGatewayResult == OK));
        if (operationSuccess == false)
        {
          Logger.LogWarning(string.Format("{0}: APN {1} cannot be set to current", "Connect", neededProfileApn));
          return true;
        }
      }

      // Reached when the profile already exists and is current, or after its creation or selection
      // was accepted; Connect sends Action "1" and Disconnect sends "0".
      var postDialupDialRequest = new PostDialupDialRequest
      {
        Action = "1",
        DecryptedToken = this.decryptedToken,
      };

      string dialGatewayResult;
      var dialGatewayCallResult = this.mainHandler.PostDialupDial(postDialupDialRequest, out dialGatewayResult);
      if (dialGatewayCallResult == false)
      {
        operationSuccess = false;
        return false;
      }
      operationSuccess = ((dialGatewayResult != null) && (dialGatewayResult == OK));
      if (operationSuccess)
      {
        Logger.LogInfo(string.Format("{0}: call is success", "Connect"));
      }
      else
      {
        Logger.LogWarning(string.Format("{0}: call is failure", "Connect"));
      }
      return true;
    }

    /// <summary>
    /// Finds the first gateway profile that AreEqual matches, and reports its index and whether it
    /// is current. If none matches, it picks a free name, starting with the APN. operationSuccess
    /// is false only when the profile list is missing, and false is returned only on communication
    /// failure.
    /// </summary>
    private bool ExamineExistingProfiles(string functionName, IJalnetiaProfile neededProfile, out bool operationSuccess, out bool neededProfileExists, out string neededProfileIndex, out bool neededProfileIsCurrent, out string neededProfileName)
    {
      operationSuccess = false;
      neededProfileExists = false;
      neededProfileIndex = string.Empty;
      neededProfileIsCurrent = false;
      neededProfileName = neededProfile.Apn;

      GetDialupProfilesResponse dialupProfilesResponse;
      var gatewayCallResult = this.mainHandler.GetDialupProfiles(out dialupProfilesResponse);
      if (gatewayCallResult == false)
      {
        return false;
      }
      operationSuccess = ((dialupProfilesResponse != null) && (dialupProfilesResponse.Profiles != null) && (dialupProfilesResponse.Profiles.Profiles != null));
      if (operationSuccess == false)
      {
        Logger.LogWarning(string.Format("{0}: we cannot check whether requested profile exists", functionName));
        return true;
      }

      foreach (var item in dialupProfilesResponse.Profiles.Profiles)
      {
        if ((item != null) && (string.IsNullOrEmpty(item.ApnName) == false))
        {
          var profile = ConvertProfile(functionName, item);
          var equal = AreEqual(neededProfile, profile);
          if (equal)
          {
            neededProfileExists = true;
            neededProfileIndex = item.Index;
            var currentProfileIndex = dialupProfilesResponse.CurrentProfile;
            string logNote;
            // The profile counts as current only when both indexes are known and equal as strings;
            // the log note records which case applied.
            if (string.IsNullOrEmpty(currentProfileIndex))
            {
              logNote = "index of current profile is unknown";
            }
            else if (string.IsNullOrEmpty(neededProfileIndex))
            {
              logNote = "index of this profile is unknown";
            }
            else if (currentProfileIndex != neededProfileIndex)
            {
              logNote = string.Format("index {0} of this profile does not match current index {1}", neededProfileIndex, currentProfileIndex);
            }
            else
            {
              neededProfileIsCurrent = true;
              logNote = string.Format("index {0} of this profile is current index", neededProfileIndex);
            }
            Logger.LogInfo(string.Format("{0}: APN {1} already exists ({2})", functionName, item.ApnName, logNote));
            break;
          }
        }
      }
      if (neededProfileExists)
      {
        return true;
      }

      // Names are compared case-sensitively by List.Contains, while APNs in AreEqual are compared
      // ignoring case.
      var existingProfileNameList = new List<string>();
      foreach (var item in dialupProfilesResponse.Profiles.Profiles)
      {
        if ((item != null) && (string.IsNullOrEmpty(item.Name) == false))
        {
          existingProfileNameList.Add(item.Name);
        }
      }
      var exists = existingProfileNameList.Contains(neededProfileName);
      if (exists == false)
      {
        return true; // we want create brand-new profile with target name 
      }

      // we want create new profile, but target name is used; so we want search free name
      var previousName = neededProfileName;
      // Suffixes count up from 1 until a name is unused, e.g. APN "internet" with existing names
      // "internet" and "internet_1" gives "internet_2"; the loop ends because the name list is
      // finite.
      var modifier = 1;
      while (true)
      {
        neededProfileName = string.Format("{0}_{1}", previousName, modifier.ToString());
        exists = existingProfileNameList.Contains(neededProfileName);
        if (exists == false)
        {
          break;
        }
        modifier++;
      }
      return true;
    }

    /// <summary>
    /// Addresses that fail to parse, including missing ones, stay unset and so compare as null in
    /// AreEqual; a missing or unknown AuthMode leaves Security at the Profile default.
    /// </summary>
    private Profile ConvertProfile(string functionName, GetDialupProfilesProfile dialupProfile)
    {
      var profile = new Profile
      {
        Apn = dialupProfile.ApnName,

        User = dialupProfile.Username ?? string.Empty,
        Password = dialupProfile.Password ?? string.Empty,
      };

      IPAddress convertedAddress;
      var converted = IPAddress.TryParse(dialupProfile.IpAddress, out convertedAddress);
      if (converted)
      {
        profile.IpAddress = convertedAddress;
      }
      converted = IPAddress.TryParse(dialupProfile.PrimaryDns, out convertedAddress);
      if (converted)
      {
        profile.Dns1 = convertedAddress;
      }
      converted = IPAddress.TryParse(dialupProfile.SecondaryDns, out convertedAddress);
      if (converted)
      {
        profile.Dns2 = convertedAddress;
      }

      if (string.IsNullOrEmpty(dialupProfile.AuthMode))
      {
        Logger.LogWarning(string.Format("{0}: no DialupProfiles.Profiles[{1}].AuthMode", functionName, dialupProfile.ApnName));
      }
      else
      {
        switch (dialupProfile.AuthMode)
        {
          case "1":
            profile.Security = JalnetiaSecurity.Chap;
            break;
          case "2":
            profile.Security = JalnetiaSecurity.Pap;
            break;
          case "0":
            profile.Security = JalnetiaSecurity.None;
            break;
          default:
            Logger.LogError(string.Format("{0}: wrong DialupProfiles.Profiles[{1}].AuthMode ({2})", functionName, dialupProfile.ApnName, dialupProfile.AuthMode));
            break;
        }
      }

      return profile;
    }

    private bool AreEqual(IJalnetiaProfile left, Profile right)
    {
      // Profiles match when the APN is equal ignoring case, user and password are equal exactly
      // with null and empty treated alike, security is equal, and each address is equal or absent
      // on both sides; the profile name plays no part.
      var areEqual = left.Apn.Equals(right.Apn, StringComparison.OrdinalIgnoreCase) &&
                      AreEqualOrNullOrEmpty(left.User, right.User) && AreEqualOrNullOrEmpty(left.Password, right.Password) &&
                      (left.Security == right.Security) &&
                      AreEqual(left.Dns1, right.Dns1) && AreEqual(left.Dns2, right.Dns2) && AreEqual(left.IpAddress, right.IpAddress);
      return areEqual;
    }

    /// <summary>
    /// Null and empty count as the same, so (null, "") gives true, ("", "x") false and ("User",
    /// "user") false.
    /// </summary>
    private bool AreEqualOrNullOrEmpty(string left, string right)
    {
      var leftNullOrEmpty = string.IsNullOrEmpty(left);
      var rightNullOrEmpty = string.IsNullOrEmpty(right);

      if (leftNullOrEmpty != rightNullOrEmpty)
      {
        return false;
      }
      if (leftNullOrEmpty)
      {
        return true;
      }
      return left.Equals(right, StringComparison.Ordinal);
    }

    /// <summary>
    /// A null on only one side is unequal and two nulls are equal; otherwise IPAddress.Equals
    /// compares the two addresses.
    /// </summary>
    private bool AreEqual(IPAddress left, IPAddress right)
    {
      var leftNull = left == null;
      var rightNull = right == null;

      if (leftNull != rightNull)
      {
        return false;
      }
      if (leftNull)
      {
        return true;
      }
      return left.Equals(right);
    }

    /// <summary>
    /// Hangs up with Action "0", using the same two-level result as the other commands.
    /// </summary>
    public bool Disconnect(out bool operationSuccess)
    {
      var postDialupDialRequest = new PostDialupDialRequest
      {
        Action = "0",
        DecryptedToken = this.decryptedToken,
      };

      string dialGatewayResult;
      var dialGatewayCallResult = this.mainHandler.PostDialupDial(postDialupDialRequest, out dialGatewayResult);
      if (dialGatewayCallResult == false)
      {
        operationSuccess = false;
        return false;
      }
      operationSuccess = ((dialGatewayResult != null) && (dialGatewayResult == OK));
      if (operationSuccess)
      {
        Logger.LogInfo(string.Format("{0}: success", "Disconnect"));
      }
      else
      {
        Logger.LogWarning(string.Format("{0}: failure", "Disconnect"));
      }
      return true;
    }

    /// <summary>
    /// Replaces the caller's list with one page of inbox messages; returns false only on
    /// communication failure, and a response without messages leaves the list empty and returns
    /// true.
    /// </summary>
    public bool UpdateIncomingShortMessages(IList<IncomingSmsWithFakePdu> messages)
    {
      // Cleared first, so a failed or empty read leaves no stale entries for the caller.
      messages.Clear();
      var myRequest = new PostSmsSmsListRequest
      {
        PageIndex = "1", // number of the page starting with 1 for the first page
        ReadCount = "10", // we currently accept max 10 messages; it is number of messages on the page
        // we can compare it to IncomingSmsWithFakePdu.Index: it is jalnetiaInformation.SmsHandler.MaxMessageNumber
        // at this moment; the actual number 10 is minimal value, since on real gateway we see this for
        // jalnetiaInformation.SmsHandler.MaxMessageNumber; actually we don't know interdependence between
        // jalnetiaInformation.SmsHandler.MaxMessageNumber and our counter (at Wi-Fi mode it is 10; at USB mode it is 20, at JetFlash internal - 500; depends on type)
        BoxType = "1", // at gateway: LIST_INBOX = 1
        SortType = "0", // means that the messages will be sorted by date
        Ascending = "1", // an order of messages (until now 1: newer messages - at the end of list)
        UnreadPreferred = "0", // a priority to messages with corresponding status (until now is ignored)
        DecryptedToken = this.decryptedToken,
      };

      PostSmsSmsListResponse postResult;
      var gatewayCallResult = this.mainHandler.PostSmsSmsList(myRequest, out postResult);
      if (gatewayCallResult == false)
      {
        return false;
      }
      if ((postResult == null) || (postResult.Messages == null) || (postResult.Messages.Messages == null))
      {
        return true;
      }

      foreach (var sms in postResult.Messages.Messages)
      {
        if (sms != null)
        {
          // Null entries and entries of type "9" are skipped and never reach the caller.
          if ((string.IsNullOrEmpty(sms.Type) == false) && (sms.Type == "9")) // something Ascii - no idea
          {
            continue;
          }

          var incomingSms = new IncomingSmsWithFakePdu();

          int index;
          // An unparseable index leaves Index at its default, which DeleteSms then sends as it is.
          var converted = int.TryParse(sms.Index, out index);
          if (converted)
          {
            incomingSms.Index = index;
          }
          // Missing text fields become empty strings, so the content, date and phone comparison in
          // GetSmsHandler never meets null.
          incomingSms.FakePdu.Content = sms.Content ?? string.Empty;
          incomingSms.FakePdu.Date = sms.Date ?? string.Empty;
          incomingSms.FakePdu.Phone = sms.Phone ?? string.Empty;
          incomingSms.FakePdu.Smsc = sms.Sca ?? string.Empty;

          if (string.IsNullOrEmpty(sms.Status))
          {
            Logger.LogWarning(string.Format("{0}: ListMessage.Status is null or empty", "UpdateIncomingShortMessages"));
          }
          else
          {
            // Any status other than "0" to "4", or a missing one, is logged and leaves the default
            // attribute, and the message is still added to the list.
            switch (sms.Status)
            {
              // 0 - Not read, 1 - Read, 2 - Is replied, 3 - Is forwarded
              case "0":
                incomingSms.Attribute = JalnetiaSmsAttribute.New;
                break;
              case "1":
                incomingSms.Attribute = JalnetiaSmsAttribute.Old;
                break;
              case "2":
                incomingSms.Attribute = JalnetiaSmsAttribute.Old;
                break;
              case "3":
                incomingSms.Attribute = JalnetiaSmsAttribute.Old;
                break;
              case "4":
                incomingSms.Attribute = JalnetiaSmsAttribute.None;
                break;
              default:
                Logger.LogError(string.Format("{0}: ListMessage.Status is wrong ({1})", "UpdateIncomingShortMessages", sms.Status));
                break;
            }
          }

          messages.Add(incomingSms);
        }
      }
      return true;
    }

    /// <summary>
    /// The command text is sent unchanged; its reply is read separately by Update when
    /// ussdResponseNeeded is set.
    /// </summary>
    public bool SendUssd(string command, out bool operationSuccess)
    {
      var postUssdSendRequest = new PostUssdSendRequest
      {
        Content = command,
        DecryptedToken = this.decryptedToken,
      };

      string ussdGatewayResult;
      var ussdGatewayCallResult = this.mainHandler.PostUssdSend(postUssdSendRequest, out ussdGatewayResult);
      if (ussdGatewayCallResult == false)
      {
        operationSuccess = false;
        return false;
      }
      operationSuccess = ((ussdGatewayResult != null) && (ussdGatewayResult == OK));
      if (operationSuccess)
      {
        Logger.LogInfo(string.Format("{0}: success", "SendUssd"));
      }
      else
      {
        Logger.LogWarning(string.Format("{0}: failure", "SendUssd"));
      }
      return true;
    }

    /// <summary>
    /// Every cached identity and token field starts null, so the first Update fetches the token and
    /// device information and then decrypts; the gateway handler is built from the given address
    /// and kept for the object's lifetime.
    /// </summary>
    internal GalvorioApiHandler(string gatewayIpAddress)
    {
      this.encryptedToken = null;
      this.imei = null;
      this.model = null;
      this.firmwareVersion = null;
      this.iccId = null;
      this.decryptedToken = null;

      this.knownUnreadShortMessages = new List<IncomingSmsWithFakePdu>();
      this.oldKnownUnreadShortMessages = new List<IncomingSmsWithFakePdu>();
      this.mainHandler = new MainGalvorioApiHandler(gatewayIpAddress);
      this.informationLock = new object();
    }
  }
}
