/*
 * Translates a modem gateway's API, reached through MainGalrotroApiHandler's Post calls, into the
 * SDK's device, SIM, network, connection, SMS and USSD objects, and carries out SMS, USSD,
 * profile, connect and disconnect commands. Those commands return true when the gateway was
 * reached and set operationSuccess from its answer, where an empty-string result field means
 * success. Update queries device, SIM, network, SMS and USSD in that order under informationLock,
 * skips network, SMS and USSD queries when the SIM isn't accessible, and hands results out only
 * when every step reached the gateway. Between Update calls the unread messages seen so far are
 * kept in two lists, so new and vanished unread messages can be detected. Connect first lists the
 * gateway's profiles, then creates a matching profile or makes an existing one current, and then
 * asks the device to connect.
 */
using System;
using System.Collections.Generic;
using System.Net;

using Microsoft.Win32;

using CommonObjects.Level0;
using Galrotro.Jalnetia.Contracts;

using Quickstartsdk.Level0;

namespace Quickstartsdk.Level1.Galrotro
{
  // not thread safe class
  internal class GalrotroApiHandler : IApiHandler
  {
// ----------------------------------------------------------------------------- Fields

    private const string CorrectUssdFormat= "0,\"{0}\",15";

    /// <summary>
    /// Set on the first DeviceSelect answer that carries device data; apiVersion then keeps that
    /// answer's Version, or empty when it had none, and is only logged, never refreshed by later
    /// answers.
    /// </summary>
    private bool           apiVersionFound;
    private string         apiVersion;

    // accessed under the lock only
    private readonly List<IncomingSmsWithFakePdu>  knownUnreadShortMessages;
    /// <summary>
    /// Holds the unread messages remembered after the last successful SMS step of Update; each
    /// Update moves them into knownUnreadShortMessages, lets GetSmsHandler rework that list, then
    /// copies it back here.
    /// </summary>
    private readonly List<IncomingSmsWithFakePdu>  oldKnownUnreadShortMessages;

    /// <summary>
    /// Sends every gateway request; callers treat its boolean result as whether the gateway was
    /// reached, and the answers it hands back are walked level by level with null checks before
    /// use.
    /// </summary>
    private readonly MainGalrotroApiHandler  mainHandler;

    /// <summary>
    /// Guards the two message lists during Update; no other method here takes it.
    /// </summary>
    private readonly object informationLock;

// ----------------------------------------------------------------------------- IApiHandler, SMS

    public bool DeleteSms(JalnetiaSmsAttribute attribute, out bool operationSuccess)
    {
      // Deletion by attribute first polls the current message list so it can pick indexes; a
      // failed poll ends the call as gateway not reached, with nothing deleted.
      List<IncomingSmsWithFakePdu>  messages= new List<IncomingSmsWithFakePdu>();
      bool                  res;

      res= UpdateIncomingShortMessages(messages);
      if (!res)
      {
        operationSuccess= false;
        return false;
      }

      PostSmsDeleteRequest  request= new PostSmsDeleteRequest();
      // All selects every listed message; any other attribute collects only exact matches.
      // Example: with messages at indexes 3 (New) and 7 (Old) and attribute Old, the request lists
      // only 7.
      foreach (IncomingSmsWithFakePdu message in messages)
      {
        if (attribute == JalnetiaSmsAttribute.All || attribute == message.Attribute)
        {
          request.IndexList.Add(message.Index);
        }
      }
      // When nothing matches, no delete request is sent and the call counts as a success.
      if (request.IndexList.Count < 1)
      {
        operationSuccess= true;
        return true;
      }

      PostSmsDeleteAnswer  answer;

      res= mainHandler.PostSmsDelete(request, out answer);
      if (!res)
      {
        operationSuccess= false;
        return false;
      }

      // The gateway signals success with an empty Delete field; a missing answer at any level or
      // any text in that field counts as failure, while the return value still reports that the
      // gateway was reached.
      operationSuccess= (answer != null) && (answer.Sms != null) && (answer.Sms.Response != null) &&
                        (answer.Sms.Response.Delete != null) && (answer.Sms.Response.Delete == string.Empty);
      return true;
    }

    public bool DeleteSms(int index, out bool operationSuccess)
    {
      // Deletes a single message by the caller's index without first checking that it exists.
      PostSmsDeleteRequest  request= new PostSmsDeleteRequest {IndexList= {index}};

      PostSmsDeleteAnswer  answer;

      bool res= mainHandler.PostSmsDelete(request, out answer);
      if (!res)
      {
        operationSuccess= false;
        return false;
      }

      operationSuccess= (answer != null) && (answer.Sms != null) && (answer.Sms.Response != null) &&
                        (answer.Sms.Response.Delete != null) && (answer.Sms.Response.Delete == string.Empty);
      return true;
    }

    public bool SendSms(FakePdu fakePdu, out bool operationSuccess)
    {
      // Only the phone and content of the fake PDU are sent; its other fields are not used.
      PostSmsSendRequest  request= new PostSmsSendRequest {Phone= fakePdu.Phone, Content= fakePdu.Content};

      PostSmsSendAnswer  answer;

      bool res= mainHandler.PostSmsSend(request, out answer);
      if (!res)
      {
        operationSuccess= false;
        return false;
      }

      // Same rule as deletion: success only when the Send field is present and empty.
      operationSuccess= (answer != null) && (answer.Sms != null) && (answer.Sms.Response != null) &&
                        (answer.Sms.Response.Send != null) && (answer.Sms.Response.Send == string.Empty);
      return true;
    }

// ----------------------------------------------------------------------------- IApiHandler, /SMS

// ----------------------------------------------------------------------------- IApiHandler, Update

    public void Update(bool   ussdResponseNeeded,
                       out GsmDevice  device,
                       out Sim  sim,
                       out Network  network,
                       out Connection  connection,
                       out JalnetiaErrorDescription  errorDescription,
                       out SmsHandler  smsHandler,
                       out bool  forceSmsHandlerStatusChanged,
                       out bool  ussdCommandsExist,
                       out string  ussdResponse)
    {
      // All outputs start as empty defaults and are overwritten only at the end, so a failure in
      // any step leaves the caller with nulls, Unknown and false even if earlier steps produced
      // data.
      device= null;
      sim= null;
      network= null;
      connection= null;
      errorDescription= JalnetiaErrorDescription.Unknown;
      smsHandler= null;
      forceSmsHandlerStatusChanged= false;
      ussdCommandsExist= false;
      ussdResponse= null;

      // Results are built in locals while the lock is held and copied to the out parameters only
      // after every step has reached the gateway.
      GsmDevice  myDevice= null;
      Sim  mySim= null;
      Network  myNetwork= null;
      Connection  myConnection= null;
      JalnetiaErrorDescription  myErrorDescription= JalnetiaErrorDescription.Unknown;
      SmsHandler  mySmsHandler= null;
      bool  myForceSmsHandlerStatusChanged= false;
      bool  myUssdCommandsExist= false;
      string  myUssdResponse= null;

      lock (informationLock)
      {
        // Restores the remembered unread messages into the working list and empties the saved
        // copy; the copy is refilled only once the SMS step succeeds, so a failure before that
        // leaves it empty and the next Update reports every unread message as newly added.
        knownUnreadShortMessages.Clear();
        knownUnreadShortMessages.AddRange(oldKnownUnreadShortMessages);
        oldKnownUnreadShortMessages.Clear();

        // A missing or incomplete DeviceSelect answer still counts as success here, with myDevice
        // left null; only an unreachable gateway aborts.
        bool  res= GetGsmDevice("Update", out myDevice);
        if (!res)
        {
          Logger.LogWarning(string.Format("{0}: no communication exists", "Update"));
          return;
        }

        res= GetSim("Update", out mySim);
        if (!res)
        {
          Logger.LogWarning(string.Format("{0}: no communication exists", "Update"));
          return;
        }

        // A SIM counts as accessible only when its state mapped to Accessible; a null Sim, which
        // GetSim returns for NoSim, unrecognised states or missing data, counts as not accessible.
        bool  simAccessible= (mySim != null) && (mySim.Status == JalnetiaSimStatus.Accessible);

        // Network and connection are queried only with an accessible SIM; otherwise both stay null
        // and the error description stays Unknown.
        if (simAccessible)
        {
          res= GetNetworkAndConnection("Update", myDevice, out myNetwork, out myConnection, out myErrorDescription);
          if (!res)
          {
            Logger.LogWarning(string.Format("{0}: no communication exists", "Update"));
            return;
          }
        }

        // Passes the working list, whose contents GetSmsHandler replaces with the unread messages
        // matched or found in this poll.
        res= GetSmsHandler("Update", simAccessible, knownUnreadShortMessages, out mySmsHandler, out myForceSmsHandlerStatusChanged);
        if (!res)
        {
          Logger.LogWarning(string.Format("{0}: no communication exists", "Update"));
          return;
        }
        // Saves the reworked list for the next Update; a later USSD failure does not undo this.
        oldKnownUnreadShortMessages.AddRange(knownUnreadShortMessages);

        // The USSD message is fetched only when the caller asked for it and the SIM is accessible.
        res= GetUssdCommands("Update", simAccessible, ussdResponseNeeded, out myUssdCommandsExist, out myUssdResponse);
        if (!res)
        {
          Logger.LogWarning(string.Format("{0}: no communication exists", "Update"));
          return;
        }
      }

      device= myDevice;
      sim= mySim;
      network= myNetwork;
      connection= myConnection;
      errorDescription= myErrorDescription;
      smsHandler= mySmsHandler;
      forceSmsHandlerStatusChanged= myForceSmsHandlerStatusChanged;
      ussdCommandsExist= myUssdCommandsExist;
      ussdResponse= myUssdResponse;
    }

    private bool GetGsmDevice(string   functionName,
                              out GsmDevice  myDevice)
    {
      // Returns false only when a gateway request fails; missing data gives true with myDevice
      // null, or a device without profiles when only the profile list is missing.
      myDevice= null;

      PostDeviceSelectAnswer  dialupDevice;

      bool  res= mainHandler.PostDeviceSelect(out dialupDevice);
      if (!res)
      {
        return false;
      }

      if ((dialupDevice == null) || (dialupDevice.Device == null) || (dialupDevice.Device.Response == null) ||
         (dialupDevice.Device.Response.Select == null))
      {
        Logger.LogWarning(string.Format("{0}: no DeviceSelect", functionName));
        return true;
      }

      if (!apiVersionFound)
      {
        apiVersion= dialupDevice.Version ?? string.Empty;
        apiVersionFound= true;
        Logger.LogInfo(string.Format("{0}: API version is <{1}>", functionName, apiVersion));
      }

      PostDeviceSelectSelect  dialupDeviceSelect= dialupDevice.Device.Response.Select;

      // Missing firmware, IMEI or model strings become empty strings rather than null.
      myDevice= new GsmDevice
      {
        FirmwareVersion = (dialupDeviceSelect.FwVersion ?? string.Empty),
        Imei = (dialupDeviceSelect.Imei ?? string.Empty),
        Model = (dialupDeviceSelect.Model ?? string.Empty)
      };

      PostProfilesSelectAnswer  dialupProfile;

      // A second request fetches the stored connection profiles; if it fails, false is returned
      // and Update discards the device already read.
      res= mainHandler.PostProfilesSelect(out dialupProfile);
      if (!res)
      {
        return false;
      }

      if ((dialupProfile == null) || (dialupProfile.Profiles == null) || (dialupProfile.Profiles.Response == null) ||
         (dialupProfile.Profiles.Response.Select == null))
      {
        Logger.LogWarning(string.Format("{0}: no ProfilesSelect", functionName));
        return true;
      }

      if (dialupProfile.Profiles.Response.Select.Profiles == null)
      {
        return true;
      }

      // Only profiles with an APN are converted; null entries and APN-less ones are skipped.
      // CurrentProfile is set for each profile whose IsCurrent is exactly True, so if several are
      // marked the last one in the list wins, and with none marked it is not set here.
      foreach (PostProfilesSelectProfile dialupParticularProfile in dialupProfile.Profiles.Response.Select.Profiles)
      {
        if ((dialupParticularProfile != null) && (!string.IsNullOrEmpty(dialupParticularProfile.Apn)))
        {
          Profile  profile= ConvertProfile(functionName, dialupParticularProfile);
          myDevice.AvailableProfiles.Add(profile);
          
          if (!string.IsNullOrEmpty(dialupParticularProfile.IsCurrent) && (dialupParticularProfile.IsCurrent == "True"))
          {
            myDevice.CurrentProfile= profile;
          }
        }
      }
      return true;
    }

    private bool GetSim(string   functionName,
                        out Sim  mySim)
    {
      // Returns false only when the gateway is unreachable; a missing answer, missing state, NoSim
      // or an unrecognised state all give true with mySim null.
      mySim= null;

      PostSimSelectAnswer  dialupSim;

      bool  res= mainHandler.PostSimSelect(out dialupSim);
      if (!res)
      {
        return false;
      }

      if ((dialupSim == null) || (dialupSim.Sim == null) || (dialupSim.Sim.Response == null) ||
         (dialupSim.Sim.Response.Select == null))
      {
        Logger.LogWarning(string.Format("{0}: no SimSelect", functionName));
        return true;
      }

      PostSimSelectSelect  dialupSimSelect= dialupSim.Sim.Response.Select;

      if (string.IsNullOrEmpty(dialupSimSelect.SimState))
      {
        Logger.LogWarning(string.Format("{0}: no SimSelect.SimState", functionName));
        return true;
      }

      JalnetiaSimStatus  status= JalnetiaSimStatus.Unknown;

      // Gateway states map to SIM statuses by exact, case-sensitive text; NetworkLocked is
      // reported as DeviceLocked.
      switch (dialupSimSelect.SimState)
      {
        case "PinRequired":
          status= JalnetiaSimStatus.PinRequired;
          break;

        case "PukRequired":
          status= JalnetiaSimStatus.PukRequired;
          break;

        case "Accessible":
          status= JalnetiaSimStatus.Accessible;
          break;

        case "NetworkLocked":
          status= JalnetiaSimStatus.DeviceLocked;
          break;

        case "SimBlocked":
          status= JalnetiaSimStatus.SimBlocked;
          break;

        case "NoSim":
          break;

        default:
          Logger.LogError(string.Format("{0}: wrong SimSelect.SimState ({1})", functionName, dialupSimSelect.SimState));
          break;
      }

      // NoSim and any unrecognised state leave the status Unknown, so no Sim is returned.
      // Update then treats the SIM as not accessible.
      if (status == JalnetiaSimStatus.Unknown)
      {
        return true;
      }

      mySim= new Sim {Status = status};

      // Attempt counts are set only when the text parses as an integer; empty text leaves them at
      // the Sim default silently, unparsable text is logged. Example: 3 gives 3, while three is
      // logged and skipped.
      if (!string.IsNullOrEmpty(dialupSimSelect.PinRemainingTimes))
      {
        int  pinRemainingTimesInt;
        bool  parseSuccess= Int32.TryParse(dialupSimSelect.PinRemainingTimes, out pinRemainingTimesInt);
        if (parseSuccess)
        {
          mySim.PinAttemptsRemaining= pinRemainingTimesInt;
        }
        else
        {
          Logger.LogError(string.Format("{0}: wrong SimSelect.PinRemainingTimes ({1})", functionName, dialupSimSelect.PinRemainingTimes));
        }
      }

      if (!string.IsNullOrEmpty(dialupSimSelect.PukRemainingTimes))
      {
        int  pukRemainingTimesInt;
        bool  parseSuccess= Int32.TryParse(dialupSimSelect.PukRemainingTimes, out pukRemainingTimesInt);
        if (parseSuccess)
        {
          mySim.PukAttemptsRemaining= pukRemainingTimesInt;
        }
        else
        {
          Logger.LogError(string.Format("{0}: wrong SimSelect.PukRemainingTimes ({1})", functionName, dialupSimSelect.PukRemainingTimes));
        }
      }

      // RequiresPin is set only for PinEnabled or PinDisabled; a missing or other value leaves it
      // at its default.
      if (string.IsNullOrEmpty(dialupSimSelect.PinOperationalState))
      {
        Logger.LogWarning(string.Format("{0}: no SimSelect.PinOperationalState", functionName));
      }
      else
      {
        switch (dialupSimSelect.PinOperationalState)
        {
          case "PinEnabled":
            mySim.RequiresPin= true;
            break;

          case "PinDisabled":
            mySim.RequiresPin= false;
            break;

          default:
            Logger.LogError(string.Format("{0}: wrong SimSelect.PinOperationalState ({1})", functionName, dialupSimSelect.PinOperationalState));
            break;
        }
      }

      // Identity strings default to empty so callers get no null here.
      mySim.HomeOpId= (dialupSimSelect.HomeOperatorId ?? string.Empty);
      mySim.IccId= (dialupSimSelect.IccId ?? string.Empty);
      mySim.Imsi= (dialupSimSelect.Imsi ?? string.Empty);
      mySim.Msisdn= (dialupSimSelect.Msisdn ?? string.Empty);

      return true;
    }

    private bool GetNetworkAndConnection(string                        functionName,
                                         GsmDevice                     myDevice,
                                         out Network                   myNetwork,
                                         out Connection                myConnection,
                                         out JalnetiaErrorDescription      myErrorDescription)
    {
      // Returns false only when the gateway is unreachable; when the answer lacks network data it
      // returns true with network and connection null.
      myNetwork= null;
      myConnection= null;
      myErrorDescription= JalnetiaErrorDescription.Unknown;

      PostCurrentNetworkSelectAnswer  dialupCurrentNetwork;

      bool  res= mainHandler.PostCurrentNetworkSelect(out dialupCurrentNetwork);
      if (!res)
      {
        return false;
      }

      if ((dialupCurrentNetwork == null) || (dialupCurrentNetwork.CurrentNetwork == null) ||
          (dialupCurrentNetwork.CurrentNetwork.Response == null) || (dialupCurrentNetwork.CurrentNetwork.Response.Select == null) ||
          (dialupCurrentNetwork.CurrentNetwork.Response.Select.Network == null))
      {
        Logger.LogWarning(string.Format("{0}: no CurrentNetworkSelect", functionName));
        return true;
      }

      PostCurrentNetworkSelectNetwork  dialupNetwork= dialupCurrentNetwork.CurrentNetwork.Response.Select.Network;

      // Registration text maps exactly; LimitedService and missing or unknown text all stay
      // Unknown, which later keeps the network from being reported.
      JalnetiaNetworkRegistrationStatus  registrationStatus= JalnetiaNetworkRegistrationStatus.Unknown;

      if (string.IsNullOrEmpty(dialupNetwork.NetworkRegistrationState))
      {
        Logger.LogError(string.Format("{0}: no CurrentNetworkSelect.NetworkRegistrationState", functionName));
      }
      else
      {
        switch (dialupNetwork.NetworkRegistrationState)
        {
          case "Searching":
            registrationStatus= JalnetiaNetworkRegistrationStatus.Searching;
            break;

          case "Rejected":
            registrationStatus= JalnetiaNetworkRegistrationStatus.Denied;
            break;

          case "Registered":
            registrationStatus= JalnetiaNetworkRegistrationStatus.Registered;
            break;

          case "LimitedService":
            registrationStatus= JalnetiaNetworkRegistrationStatus.Unknown;
            break;

          default:
            Logger.LogError(string.Format("{0}: wrong CurrentNetworkSelect.NetworkRegistrationState ({1})", functionName, dialupNetwork.NetworkRegistrationState));
            break;
        }
      }
      // The registration status is written onto the device read earlier in Update; with a null
      // device, as when DeviceSelect lacked data, it is dropped.
      if (myDevice != null)
      {
        myDevice.NetworkRegistrationStatus= registrationStatus;
      }

      // Connection state defaults to Disconnected, so missing, Disconnected and unrecognised
      // values give the same result.
      JalnetiaConnectionState  state= JalnetiaConnectionState.Disconnected;

      if (!string.IsNullOrEmpty(dialupNetwork.ConnectionState))
      {
        switch (dialupNetwork.ConnectionState)
        {
          case "Disconnected":
            break;

          case "Connected":
            state= JalnetiaConnectionState.Connected;
            break;

          case "Connecting":
            state= JalnetiaConnectionState.Connecting;
            break;

          case "Disconnecting":
            state= JalnetiaConnectionState.Disconnecting;
            break;

          default:
            Logger.LogError(string.Format("{0}: wrong CurrentNetworkSelect.ConnectionState ({1})", functionName, dialupNetwork.ConnectionState));
            break;
        }
      }

      // Failure reason names map one to one onto error descriptions of the same name.
      if (!string.IsNullOrEmpty(dialupNetwork.ConnectFailureReason))
      {
        switch (dialupNetwork.ConnectFailureReason)
        {
          case "OperatorDeterminedBarring":
            myErrorDescription= JalnetiaErrorDescription.OperatorDeterminedBarring;
            break;

          case "MbmsBearerCapsInsufficient":
            myErrorDescription= JalnetiaErrorDescription.MbmsBearerCapsInsufficient;
            break;

          case "LlcOrSndcpFailure":
            myErrorDescription= JalnetiaErrorDescription.LlcOrSndcpFailure;
            break;

          case "NetworkResourcesInsufficient":
            myErrorDescription= JalnetiaErrorDescription.NetworkResourcesInsufficient;
            break;

          case "ApnInvalid":
            myErrorDescription= JalnetiaErrorDescription.ApnInvalid;
            break;

          case "PdpTypeUnknown":
            myErrorDescription= JalnetiaErrorDescription.PdpTypeUnknown;
            break;

          case "UserAuthenticationFailed":
            myErrorDescription= JalnetiaErrorDescription.UserAuthenticationFailed;
            break;

          case "RejectedByNetworkUnknownCause":
            myErrorDescription= JalnetiaErrorDescription.RejectedByNetworkUnknownCause;
            break;

          case "ServiceOptionNotSupported":
            myErrorDescription= JalnetiaErrorDescription.ServiceOptionNotSupported;
            break;

          case "ServiceOptionNotSubscribed":
            myErrorDescription= JalnetiaErrorDescription.ServiceOptionNotSubscribed;
            break;

          case "ServiceOptionTempOutOfOrder":
            myErrorDescription= JalnetiaErrorDescription.ServiceOptionTempOutOfOrder;
            break;

          case "PtiAlreadyInUse":
            myErrorDescription= JalnetiaErrorDescription.PtiAlreadyInUse;
            break;

          case "RegularDeactivation":
            myErrorDescription= JalnetiaErrorDescription.RegularDeactivation;
            break;

          case "EpsQosNotAccepted":
            myErrorDescription= JalnetiaErrorDescription.EpsQosNotAccepted;
            break;

          case "NetworkFailure":
            myErrorDescription= JalnetiaErrorDescription.NetworkFailure;
            break;

          case "TftSemanticError":
            myErrorDescription= JalnetiaErrorDescription.TftSemanticError;
            break;

          case "TftSyntacticalError":
            myErrorDescription= JalnetiaErrorDescription.TftSyntacticalError;
            break;

          case "PdpContextUnknown":
            myErrorDescription= JalnetiaErrorDescription.PdpContextUnknown;
            break;

          case "PacketFiltersSemanticError":
            myErrorDescription= JalnetiaErrorDescription.PacketFiltersSemanticError;
            break;

          case "PacketFiltersSyntacticalError":
            myErrorDescription= JalnetiaErrorDescription.PacketFiltersSyntacticalError;
            break;

          case "PdpContextWithoutTftAlreadyAct":
            myErrorDescription= JalnetiaErrorDescription.PdpContextWithoutTftAlreadyAct;
            break;

          case "MulticastGroupMembershipTimeout":
            myErrorDescription= JalnetiaErrorDescription.MulticastGroupMembershipTimeout;
            break;

          case "ActRejectedBcmViolation":
            myErrorDescription= JalnetiaErrorDescription.ActRejectedBcmViolation;
            break;

          case "PdnIpv4OnlyAllowed":
            myErrorDescription= JalnetiaErrorDescription.PdnIpv4OnlyAllowed;
            break;

          case "PdnIpv6OnlyAllowed":
            myErrorDescription= JalnetiaErrorDescription.PdnIpv6OnlyAllowed;
            break;

          case "SingleAddrBearersOnlyAllowed":
            myErrorDescription= JalnetiaErrorDescription.SingleAddrBearersOnlyAllowed;
            break;

          case "PtiValueInvalid":
            myErrorDescription= JalnetiaErrorDescription.PtiValueInvalid;
            break;

          case "DeviceOriginatedProtocolError":
            myErrorDescription= JalnetiaErrorDescription.DeviceOriginatedProtocolError;
            break;

          case "ApnIncompatibleActiveEpsContext":
            myErrorDescription= JalnetiaErrorDescription.ApnIncompatibleActiveEpsContext;
            break;

          // Any reason not listed here, like an empty one, leaves the error at Unknown.
          default:
            myErrorDescription= JalnetiaErrorDescription.Unknown;
            break;
        }
      }

      // The PLMN text is used as the carrier id.
      string  carrierName= dialupNetwork.OperatorFullName;
      string  cardId= dialupNetwork.Plmn;

      // Without a full operator name, a PLMN and Registered status no Network is built. Only a
      // Connected state still yields a Connection, carrying just that state; Connecting or
      // Disconnecting give no Connection in this case.
      if (string.IsNullOrEmpty(carrierName) || string.IsNullOrEmpty(cardId) ||
          (registrationStatus != JalnetiaNetworkRegistrationStatus.Registered))
      {
        if (state == JalnetiaConnectionState.Connected)
        {
          myConnection= new Connection {State= JalnetiaConnectionState.Connected};
        }
        return true;
      }

      myNetwork= new Network
      {
        CarrierId= cardId,
        Name= carrierName,
      };

      // Download and upload counts are passed through unchanged from the answer.
      myConnection= new Connection {State= state, DataDownload= dialupNetwork.DataTransfetBytesDownload, DataUpload= dialupNetwork.DataTransfetBytesUpload};

      if (string.IsNullOrEmpty(dialupNetwork.Roaming))
      {
        Logger.LogWarning(string.Format("{0}: no CurrentNetworkSelect.Roaming", functionName));
      }
      else
      {
        // Roaming is set only by exact True or False; anything else leaves the Network default,
        // which also decides whether the registry override below is consulted.
        switch (dialupNetwork.Roaming)
        {
          case "False":
            myNetwork.Roaming= false;
            break;

          case "True":
            myNetwork.Roaming= true;
            break;

          default:
            Logger.LogError(string.Format("{0}: wrong CurrentNetworkSelect.Roaming ({1})", functionName, dialupNetwork.Roaming));
            break;
        }
      }

      if (string.IsNullOrEmpty(dialupNetwork.SignalStrength))
      {
        Logger.LogWarning(string.Format("{0}: no CurrentNetworkSelect.SignalStrength", functionName));
      }
      else
      {
        // Signal strength is set only when it parses as an integer; unparsable text is dropped
        // without a log.
        int  signalStrength;
        bool parseSuccess= Int32.TryParse(dialupNetwork.SignalStrength, out signalStrength);
        if (parseSuccess)
        {
          myNetwork.SignalStrength= signalStrength;
        }
      }
      
      if (string.IsNullOrEmpty(dialupNetwork.Bearer))
      {
        Logger.LogWarning(string.Format("{0}: no CurrentNetworkSelect.Bearer", functionName));
      }
      else
      {
        // Bearer names map exactly and case-sensitively; WCDMA is reported as G3 and GSM as None,
        // and unknown names leave the Network default.
        switch (dialupNetwork.Bearer)
        {
          case "GPRS":
            myNetwork.RadioAccessTechnology = JalnetiaRadioAccessTechnology.Gprs;
            break;
          case "EDGE":
            myNetwork.RadioAccessTechnology = JalnetiaRadioAccessTechnology.Edge;
            break;
          case "WCDMA":
            myNetwork.RadioAccessTechnology = JalnetiaRadioAccessTechnology.G3;
            break;
          case "HSDPA":
            myNetwork.RadioAccessTechnology = JalnetiaRadioAccessTechnology.Hsdpa;
            break;
          case "HSUPA":
            myNetwork.RadioAccessTechnology = JalnetiaRadioAccessTechnology.Hsupa;
            break;
          case "HSPA":
            myNetwork.RadioAccessTechnology = JalnetiaRadioAccessTechnology.Hspa;
            break;
          case "HSPA+":
            myNetwork.RadioAccessTechnology = JalnetiaRadioAccessTechnology.HspaPlus;
            break;
          case "HSPAPLUSDC":
            myNetwork.RadioAccessTechnology = JalnetiaRadioAccessTechnology.HspaPlusDc;
            break;
          case "Ltecat1":
            myNetwork.RadioAccessTechnology = JalnetiaRadioAccessTechnology.LteCat1;
            break;
          case "Ltecat2":
            myNetwork.RadioAccessTechnology = JalnetiaRadioAccessTechnology.LteCat2;
            break;
          case "Ltecat3":
            myNetwork.RadioAccessTechnology = JalnetiaRadioAccessTechnology.LteCat3;
            break;
          case "Ltecat4":
            myNetwork.RadioAccessTechnology = JalnetiaRadioAccessTechnology.LteCat4;
            break;
          case "Ltecat5":
            myNetwork.RadioAccessTechnology = JalnetiaRadioAccessTechnology.LteCat5;
            break;
          case "GSM":
            myNetwork.RadioAccessTechnology = JalnetiaRadioAccessTechnology.None;
            break;

          default:
            Logger.LogError(string.Format("{0}: wrong CurrentNetworkSelect.Bearer ({1})", functionName, dialupNetwork.Bearer));
            break;
        }
      }

      // The SOR scenario is only validated and appended to UtranId; it is not stored in a field of
      // its own.
      string  sorScenario= dialupNetwork.SorScenario;

      // While roaming, a SOR value of 0 to 3 in the current user's registry replaces the gateway's
      // scenario; a missing value, a non-string value or any other text leaves it alone.
      if (myNetwork.Roaming)
      {
        var  registryValue= Registry.GetValue(@"HKEY_CURRENT_USER\Software\Galrotro\MISALIA", "SOR", null) as string;
        if (!string.IsNullOrEmpty(registryValue))
        {
          switch (registryValue)
          {
            case "0":
            case "1":
            case "2":
            case "3":
              sorScenario= registryValue;
              var  informationMessage= string.Format("{0}: registry ({1}) -> CurrentNetworkSelect.SorScenario", functionName, sorScenario);
              Logger.LogVerbose(informationMessage);
              break;
          }
        }
      }
      
      // After this step sorScenario is one of 0 to 3 or empty; anything else is logged and
      // blanked.
      if (string.IsNullOrEmpty(sorScenario))
      {
        Logger.LogWarning(string.Format("{0}: no CurrentNetworkSelect.SorScenario", functionName));
        sorScenario= string.Empty;
      }
      else
      {
        switch (sorScenario)
        {
          case "0":
          case "1":
          case "2":
          case "3":
            break;

          default:
            Logger.LogError(string.Format("{0}: wrong CurrentNetworkSelect.SorScenario ({1})", functionName, sorScenario));
            sorScenario= string.Empty;
            break;
        }
      }

      // The parsed ids are kept as numbers because UtranId is computed from both the cell id and
      // the RNC id.
      UInt32  cellIdUint= 0;
      bool  cellIdOk= false;
      UInt32  rncIdUint= 0;
      bool  rncIdOk= false;

      if (string.IsNullOrEmpty(dialupNetwork.CellId))
      {
        Logger.LogWarning(string.Format("{0}: no CurrentNetworkSelect.CellId", functionName));
      }
      else
      {
        // Cell id, LAC and RNC id are stored as the decimal text of the parsed unsigned value, so
        // leading zeros are dropped, e.g. 00123 becomes 123; values that don't parse, such as
        // negatives, are left unset.
        cellIdOk= UInt32.TryParse(dialupNetwork.CellId, out cellIdUint);
        if (cellIdOk)
        {
          myNetwork.CellId= cellIdUint.ToString();
        }
      }

      if (string.IsNullOrEmpty(dialupNetwork.Lac))
      {
        Logger.LogWarning(string.Format("{0}: no CurrentNetworkSelect.Lac", functionName));
      }
      else
      {
        UInt32  lacUint;
        bool  lacOk= UInt32.TryParse(dialupNetwork.Lac, out lacUint);
        if (lacOk)
        {
          myNetwork.Lac= lacUint.ToString();
        }
      }

      if (string.IsNullOrEmpty(dialupNetwork.RncId))
      {
        Logger.LogWarning(string.Format("{0}: no CurrentNetworkSelect.RncId", functionName));
      }
      else
      {
        rncIdOk= UInt32.TryParse(dialupNetwork.RncId, out rncIdUint);
        if (rncIdOk)
        {
          myNetwork.RncId= rncIdUint.ToString();
        }
      }

      // UtranId is computed only when both ids parsed. Example: RNC id 5 and cell id 100 give 5 *
      // 65536 + 100 = 327780.
      if (cellIdOk && rncIdOk)
      {
        UInt32  utranIdUint= rncIdUint * 65536 + cellIdUint;
        myNetwork.UtranId= utranIdUint.ToString();
      }

      // The SOR scenario is appended after a slash in every case, so with the ids above and
      // scenario 2 UtranId becomes 327780/2, and with an empty scenario 327780/; when either id is
      // missing, the text before the slash is whatever UtranId held before.
      myNetwork.UtranId= string.Format("{0}/{1}", myNetwork.UtranId, sorScenario);

      return ((myConnection.State == JalnetiaConnectionState.Connected) || true);
    }

    private bool GetSmsHandler(string   functionName,
                               bool     simAccessible,
                               List<IncomingSmsWithFakePdu> knownUnreadShortMessages,
                               out SmsHandler  mySmsHandler,
                               out bool  forceSmsHandlerStatusChanged)
    {
      // Status starts as NoMessage and the change flag as false, which is what a caller gets when
      // the SIM isn't accessible.
      mySmsHandler= new SmsHandler {Status = JalnetiaSmsStatus.NoMessage};
      forceSmsHandlerStatusChanged= false;

      // Without an accessible SIM the remembered unread list is emptied without logging removals
      // or raising the change flag, so messages seen again later count as new.
      if (!simAccessible)
      {
        knownUnreadShortMessages.Clear();
        return true;
      }

      // examine SMS

      List<IncomingSmsWithFakePdu>  polledShortMessages= new List<IncomingSmsWithFakePdu>();
      // A failed poll returns false with the remembered list untouched.
      bool  res= UpdateIncomingShortMessages(polledShortMessages);
      if (!res)
      {
        return false;
      }

      // Builds the next remembered list from this poll: matches keep the earlier entry object, and
      // unmatched unread messages are added as new.
      List<IncomingSmsWithFakePdu>  newKnownUnreadShortMessages= new List<IncomingSmsWithFakePdu>();
      foreach (IncomingSmsWithFakePdu  polled in polledShortMessages)
      {
        if (polled.Attribute == JalnetiaSmsAttribute.New)
        {
          // The status becomes NewMessageAvailable as soon as any unread message exists. It stays NoMessage only
          // when there are none.
          mySmsHandler.Status= JalnetiaSmsStatus.NewMessageAvailable;

          string  polledContent= polled.FakePdu.Content;
          string  polledDate= polled.FakePdu.Date;
          string  polledPhone= polled.FakePdu.Phone;
          bool  alreadyKnown= false;
          // An unread message matches a remembered one when content, date and phone are all equal.
          // Each remembered entry can match only once because it is removed on matching, and the
          // loop stops right after the removal. Example: two identical unread messages against one
          // remembered entry: the first takes the entry, the second is reported as added.
          for (int i= knownUnreadShortMessages.Count, index= 0; index < i; index++)
          {
            IncomingSmsWithFakePdu  known= knownUnreadShortMessages[index];
            if ((polledContent == known.FakePdu.Content) && (polledDate == known.FakePdu.Date) && (polledPhone == known.FakePdu.Phone))
            {
              newKnownUnreadShortMessages.Add(known);
              knownUnreadShortMessages.RemoveAt(index);
              alreadyKnown= true;
              break;
            }
          }

          if (!alreadyKnown)
          {
            newKnownUnreadShortMessages.Add(polled);
            Logger.LogInfo(string.Format("{0}: AddedMessage=[Content={1};Date={2};Phone={3}]", functionName, polled.FakePdu.Content, polled.FakePdu.Date, polled.FakePdu.Phone));
            forceSmsHandlerStatusChanged= true;
          }
        }
      }

      // Whatever is still remembered no longer appears as an unread message in this poll, so each
      // one is logged as removed and raises the change flag.
      foreach (IncomingSmsWithFakePdu  knownUnreadShortMessage in knownUnreadShortMessages)
      {
        Logger.LogInfo(string.Format("{0}: RemovedMessage=[Content={1};Date={2};Phone={3}]", functionName, knownUnreadShortMessage.FakePdu.Content, knownUnreadShortMessage.FakePdu.Date, knownUnreadShortMessage.FakePdu.Phone));
        forceSmsHandlerStatusChanged= true;
      }
      // The passed list is the field itself, so replacing its contents here is how Update carries
      // the result forward.
      knownUnreadShortMessages.Clear();
      knownUnreadShortMessages.AddRange(newKnownUnreadShortMessages);

      return true;
    }

    private bool GetUssdCommands(string   functionName,
                                 bool     simAccessible,
                                 bool     ussdResponseNeeded,
                                 out bool  ussdCommandsExist,
                                 out string  ussdResponse)
    {
      // ussdCommandsExist is true on every path of this method.
      ussdCommandsExist= true;
      ussdResponse= null;

      // determine response to the USSD command (Update method receives a request for it)

      if (!simAccessible || !ussdResponseNeeded)
      {
        return true;
      }

      PostUssdSelectAnswer  dialupUssdSelect;

      bool  res= mainHandler.PostUssdSelect(out dialupUssdSelect);
      if (!res)
      {
        return false;
      }

      if ((dialupUssdSelect == null) || (dialupUssdSelect.Ussd == null) || (dialupUssdSelect.Ussd.Response == null) ||
         (dialupUssdSelect.Ussd.Response.Select == null))
      {
        Logger.LogWarning(string.Format("{0}: no UssdSelect", functionName));
        return true;
      }

      PostUssdSelectSelect  dialupUssd= dialupUssdSelect.Ussd.Response.Select;

      if (string.IsNullOrEmpty(dialupUssd.Message))
      {
        Logger.LogWarning(string.Format("{0}: no UssdSelect.Message", functionName));
      }
      else
      {
        // The message is wrapped through CorrectUssdFormat; for example, Message Balance 5 becomes
        // 0,"Balance 5",15.
        ussdResponse= String.Format(CorrectUssdFormat, dialupUssd.Message);
      }

      return true;
    }

    public bool Connect(IJalnetiaProfile  profile,
                        out  bool  operationSuccess)
    {
      bool  neededProfileExists;
      string  neededProfileIndex;
      bool  neededProfileIsCurrent;
      string  neededProfileName;

      // A false return means the profile list couldn't be fetched from the gateway;
      // operationSuccess false means the answer lacked profile data. Both end the call before
      // anything is changed.
      bool  gatewayReached= ExamineExistingProfiles("Connect", profile, out operationSuccess, out neededProfileExists, out neededProfileIndex, out neededProfileIsCurrent, out neededProfileName);
      if (!gatewayReached || !operationSuccess)
      {
        return gatewayReached;
      }

      string  neededProfileApn= profile.Apn;

      // Three cases follow: with no match a profile is created under a free name, a matching but
      // non-current one is made current by its gateway id, and a matching current one goes
      // straight to connecting.
      if (!neededProfileExists)
      {
        Logger.LogInfo(string.Format("{0}: profile {1} (APN={2}) must be created", "Connect", neededProfileName, neededProfileApn));

        PostProfilesCreateRequest  request= new PostProfilesCreateRequest {Name= neededProfileName, Apn= neededProfileApn};
        // A null user name or password is sent as an empty string.
        request.Username= profile.User ?? string.Empty;
        request.Password= profile.Password ?? string.Empty;
        JalnetiaSecurity  profileSecurity= profile.Security;
        // Only PAP and CHAP are passed on; every other security value, including SPAP and the
        // MS-CHAP variants, is sent as NONE.
        switch (profileSecurity)
        {
          case JalnetiaSecurity.Pap:
            request.Authentication= "PAP";
            break;
          case JalnetiaSecurity.Chap:
            request.Authentication= "CHAP";
            break;
          default:
            request.Authentication= "NONE";
            break;
        }

        // IP addresses go out in their ToString form, with empty strings for unset ones.
        if (profile.Dns1 != null) { request.PrimaryDns= profile.Dns1.ToString();}
        else {request.PrimaryDns= string.Empty;}

        if (profile.Dns2 != null) { request.SecondaryDns= profile.Dns2.ToString();}
        else {request.SecondaryDns= string.Empty;}

        if (profile.Wins != null) { request.PrimaryWins= profile.Wins.ToString();}
        else {request.PrimaryWins= string.Empty;}

        PostProfilesCreateAnswer  answer;

        gatewayReached= mainHandler.PostProfilesCreate(request, out answer);
        if (!gatewayReached)
        {
          operationSuccess= false;
          return false;
        }

        // On a failed creation the connect step is skipped and operationSuccess stays false, while
        // the return value still reports the gateway reached.
        operationSuccess= (answer != null) && (answer.Profiles != null) && (answer.Profiles.Response != null) &&
                          (answer.Profiles.Response.Create != null) && (answer.Profiles.Response.Create == string.Empty);
        if (!operationSuccess)
        {
          Logger.LogWarning(string.Format("{0}: profile {1} (APN={2}) cannot be created", "Connect", neededProfileName, neededProfileApn));
          return true;
        }
      }
      else if (!neededProfileIsCurrent)
      {
        // Without the gateway's id for the matched profile it can't be selected, so the call fails
        // without sending a request.
        if (string.IsNullOrEmpty(neededProfileIndex))
        {
          Logger.LogWarning(string.Format("{0}: APN {1} cannot be set to current", "Connect", neededProfileApn));
          operationSuccess= false;
          return true;
        }

        Logger.LogInfo(string.Format("{0}: APN {1} exists but is not current - setting current to index {2}", "Connect", neededProfileApn, neededProfileIndex));

        PostProfilesUpdateRequest  request;
        PostProfilesUpdateAnswer  answer;

        // The update request carries only the profile id.
        request= new PostProfilesUpdateRequest {Id= neededProfileIndex};
        gatewayReached= mainHandler.PostProfilesUpdate(request, out answer);
        if (!gatewayReached)
        {
          operationSuccess= false;
          return false;
        }

        operationSuccess= (answer != null) && (answer.Profiles != null) && (answer.Profiles.Response != null) &&
                          (answer.Profiles.Response.Update != null) && (answer.Profiles.Response.Update == string.Empty);
        if (!operationSuccess)
        {
          Logger.LogWarning(string.Format("{0}: APN {1} cannot be set to current", "Connect", neededProfileApn));
          return true;
        }
      }

      // START CONNECTION

      PostDeviceConnectAnswer  connectAnswer;

      // The connect request carries no profile data.
      gatewayReached= mainHandler.PostDeviceConnect(out connectAnswer);
      if (!gatewayReached)
      {
        operationSuccess= false;
        return false;
      }

      operationSuccess= (connectAnswer != null) && (connectAnswer.Device != null) && (connectAnswer.Device.Response != null) &&
                        (connectAnswer.Device.Response.Connect != null) && (connectAnswer.Device.Response.Connect == string.Empty);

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

    private bool ExamineExistingProfiles(string   functionName,
                                         IJalnetiaProfile  neededProfile,
                                         out bool   operationSuccess,
                                         out bool   neededProfileExists,
                                         out string  neededProfileIndex,
                                         out bool   neededProfileIsCurrent,
                                         out string  neededProfileName)
    {
      // Defaults describe a profile that was not found and whose name is its APN; operationSuccess
      // stays false until the profile list is confirmed present.
      operationSuccess= false;
      neededProfileExists= false;
      neededProfileIndex= string.Empty;
      neededProfileIsCurrent= false;
      neededProfileName= neededProfile.Apn;

      PostProfilesSelectAnswer  dialupProfile;

      bool  res= mainHandler.PostProfilesSelect(out dialupProfile);
      if (!res)
      {
        return false;
      }

      operationSuccess= ((dialupProfile != null) && (dialupProfile.Profiles != null) &&
                         (dialupProfile.Profiles.Response != null) && (dialupProfile.Profiles.Response.Select != null));
      if (!operationSuccess)
      {
        Logger.LogWarning(string.Format("{0}: we cannot check whether requested profile exists", functionName));
        return true;
      }

      // An answer with no profile list is a valid empty result: the profile doesn't exist and its
      // APN is free as a name.
      if (dialupProfile.Profiles.Response.Select.Profiles == null)
      {
        return true;
      }

      // Each stored profile is converted and compared with the requested one; the first match
      // stops the search, and its Id, which may be empty, becomes the index Connect uses.
      foreach (PostProfilesSelectProfile dialupParticularProfile in dialupProfile.Profiles.Response.Select.Profiles)
      {
        if ((dialupParticularProfile != null) && (!string.IsNullOrEmpty(dialupParticularProfile.Apn)))
        {
          Profile  particularProfile= ConvertProfile(functionName, dialupParticularProfile);

          bool  areEqual= AreEqual(neededProfile, particularProfile);
          if (areEqual)
          {
            neededProfileExists= true;

            neededProfileIndex= dialupParticularProfile.Id;

            // Only the exact text True marks the match as current; missing or other text is
            // treated as not current and logged with the reason.
            string  isCurrent= dialupParticularProfile.IsCurrent;
            string  message;
            if (string.IsNullOrEmpty(isCurrent))
            {
              message= "current property of this profile is unknown";
            }
            else if (isCurrent != "True")
            {
              message= string.Format("current property ({0}) of this profile is not True", isCurrent);
            }
            else
            {
              neededProfileIsCurrent= true;
              message= "current property of this profile is True";
            }
            Logger.LogInfo(string.Format("{0}: APN {1} already exists ({2})", functionName, dialupParticularProfile.Apn, message));

            break;
          }
        }
      }

      if (neededProfileExists)
      {
        return true;
      }

      // make sure that name(neededProfileName) is new name

      List<string>  allNames= new List<string>();
      // Names are collected from all profiles, including those without an APN, so the new name
      // avoids every existing one.
      foreach (PostProfilesSelectProfile dialupParticularProfile in dialupProfile.Profiles.Response.Select.Profiles)
      {
        if ((dialupParticularProfile != null) && (!string.IsNullOrEmpty(dialupParticularProfile.Name)))
        {
          allNames.Add(dialupParticularProfile.Name);
        }
      }

      bool  contains= allNames.Contains(neededProfileName);
      if (!contains)
      {
        return true;
      }

      // Numbered suffixes are tried from 1 upwards until one is free. Example: APN internet with
      // names internet and internet_1 taken gives internet_2. The lookup is case-sensitive, so
      // Internet does not block internet.
      string  safeName= neededProfileName;
      for (int suffix= 1; true; suffix++)
      {
        neededProfileName= string.Format("{0}_{1}", safeName, suffix.ToString());
        contains= allNames.Contains(neededProfileName);
        if (!contains)
        {
          break;
        }
      }

      return true;
    }

    private Profile ConvertProfile(string functionName,
                                   PostProfilesSelectProfile  dialupProfile)
    {
      // Both callers pass only profiles with a non-empty APN, which is copied as is; a null user
      // or password becomes empty.
      Profile  profile= new Profile();
      profile.Apn= dialupProfile.Apn;
      profile.User= dialupProfile.UserName ?? string.Empty;
      profile.Password= dialupProfile.Password ?? string.Empty;

      IPAddress  ipAddress;
      // Each address field is set only when its text parses as an IP address; unparsed fields keep
      // the Profile default.
      bool  ok= IPAddress.TryParse(dialupProfile.IpAddress, out ipAddress);
      if (ok)
      {
        profile.IpAddress= ipAddress;
      }
      ok= IPAddress.TryParse(dialupProfile.PrimaryDns, out ipAddress);
      if (ok)
      {
        profile.Dns1= ipAddress;
      }
      ok= IPAddress.TryParse(dialupProfile.SecondaryDns, out ipAddress);
      if (ok)
      {
        profile.Dns2= ipAddress;
      }
      ok= IPAddress.TryParse(dialupProfile.PrimaryWins, out ipAddress);
      if (ok)
      {
        profile.Wins= ipAddress;
      }

      if (string.IsNullOrEmpty(dialupProfile.Authentication))
      {
        Logger.LogWarning(string.Format("{0}: no ProfilesSelect.Profiles[{1}].Authentication", functionName, dialupProfile.Apn));
      }
      else
      {
        // Authentication text maps exactly; missing or unknown text leaves Security at the Profile
        // default, which AreEqual then compares against the requested security.
        switch (dialupProfile.Authentication)
        {
          case "NONE":
            profile.Security= JalnetiaSecurity.None;
            break;

          case "PAP":
            profile.Security= JalnetiaSecurity.Pap;
            break;

          case "SPAP":
            profile.Security= JalnetiaSecurity.Spap;
            break;

          case "CHAP":
            profile.Security= JalnetiaSecurity.Chap;
            break;

          case "MSCHAP":
            profile.Security= JalnetiaSecurity.Mschap;
            break;

          case "MSCHAPv2":
            profile.Security= JalnetiaSecurity.Mschapv2;
            break;

          default:
            Logger.LogError(string.Format("{0}: wrong ProfilesSelect.Profiles[{1}].Authentication ({2})", functionName, dialupProfile.Apn, dialupProfile.Authentication));
            break;
        }
      }

      return profile;
    }

    private bool AreEqual(IJalnetiaProfile  left,
                          Profile  right)
    {
      // A stored profile matches only when all of these agree: APN ignoring case, user and
      // password exactly with null and empty counted as the same, security, both DNS servers, WINS
      // and IP address. Example: APN INTERNET matches internet, and a null requested user matches
      // an empty stored one.
      bool  result=
        (left.Apn.Equals(right.Apn, StringComparison.OrdinalIgnoreCase)) &&
        AreEqualOrNullOrEmpty(left.User, right.User) &&
        AreEqualOrNullOrEmpty(left.Password, right.Password) &&
        (left.Security == right.Security) &&
        AreEqual(left.Dns1, right.Dns1) &&
        AreEqual(left.Dns2, right.Dns2) &&
        AreEqual(left.Wins, right.Wins) &&
        AreEqual(left.IpAddress, right.IpAddress);
      return result;
    }

    private bool AreEqualOrNullOrEmpty(string  left,
                                       string  right)
    {
      // Returns true when both are null or empty, false when only one is, and otherwise compares
      // ordinally, so case differences count. Example: empty and null give true, a and A give
      // false.
      bool  leftEmpty= string.IsNullOrEmpty(left);
      bool  rightEmpty= string.IsNullOrEmpty(right);
      if (leftEmpty != rightEmpty)
      {
        return false;
      }
      if (leftEmpty)
      {
        return true;
      }
      return left.Equals(right, StringComparison.Ordinal);
    }

    private bool AreEqual(IPAddress  left,
                          IPAddress  right)
    {
      // Two nulls count as equal and a single null as different; otherwise IPAddress.Equals
      // compares the addresses.
      bool  leftNull= (left == null);
      bool  rightNull= (right == null);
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

    public bool Disconnect(out bool  operationSuccess)
    {
      PostDeviceDisconnectAnswer  answer;

      // As with the other commands, false means the gateway was not reached, and success needs an
      // empty Disconnect field.
      bool  res= mainHandler.PostDeviceDisconnect(out answer);
      if (!res)
      {
        operationSuccess= false;
        return false;
      }

      operationSuccess= ((answer != null) && (answer.Device != null) && (answer.Device.Response != null) && (answer.Device.Response.Disconnect != null) && (answer.Device.Response.Disconnect == string.Empty));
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

    public bool UpdateIncomingShortMessages(IList<IncomingSmsWithFakePdu>  messages)
    {
      // The caller's list is cleared first, so on failure or an empty answer it is left empty.
      messages.Clear();

      PostSmsPageAnswer  answer;

      bool  gatewayReached= mainHandler.PostSmsPage(out answer);
      if (!gatewayReached)
      {
        return false;
      }

      // A missing page or message list is not an error: the call returns true with no messages.
      if ((answer == null) || (answer.Sms == null) || (answer.Sms.Response == null) ||
         (answer.Sms.Response.Page == null) || (answer.Sms.Response.Page.SmsMessages == null))
      {
        return true;
      }

      foreach (PostSmsPageSmsMessage smsMessage in answer.Sms.Response.Page.SmsMessages)
      {
        if (smsMessage != null)
        {
          if (string.IsNullOrEmpty(smsMessage.Type))
          {
            Logger.LogError(string.Format("{0}: SmsMessage.Type is null or empty", "UpdateIncomingShortMessages"));
            continue;
          }

          // Only Ordinary and MultiPart messages are kept; incomplete multipart messages, unknown
          // types and entries with no type are skipped.
          switch (smsMessage.Type)
          {
            case "Ordinary":
            case "MultiPart":
              break;

            case "MultiPartIncomplete":
              Logger.LogWarning(string.Format("{0}: incomplete concatenated SMS", "UpdateIncomingShortMessages"));
              continue;

            default:
              Logger.LogError(string.Format("{0}: SmsMessage.Type is wrong ({1})", "UpdateIncomingShortMessages", smsMessage.Type));
              continue;
          }

          IncomingSmsWithFakePdu message= new IncomingSmsWithFakePdu();

          int  index;
          // Index is set only when the gateway Id parses as an integer; otherwise it keeps its
          // default.
          bool  parseSuccess= Int32.TryParse(smsMessage.Id, out index);
          if (parseSuccess)
          {
            message.Index= index;
          }

          message.FakePdu.Content= smsMessage.Content ?? string.Empty;
          message.FakePdu.Date= smsMessage.Date ?? string.Empty;
          message.FakePdu.Phone= smsMessage.Phone ?? string.Empty;
          // Smsc is set to empty for every message.
          message.FakePdu.Smsc= string.Empty;

          if (string.IsNullOrEmpty(smsMessage.Status))
          {
            Logger.LogWarning(string.Format("{0}: SmsMessage.Status is null or empty", "UpdateIncomingShortMessages"));
          }
          else
          {
            // Unread maps to New, the attribute GetSmsHandler tracks; a missing or unknown status
            // leaves the attribute at its default, yet the message is still added.
            switch (smsMessage.Status)
            {
              case "Unread":
                message.Attribute= JalnetiaSmsAttribute.New;
                break;

              case "AlreadyRead":
                message.Attribute= JalnetiaSmsAttribute.Old;
                break;

              case "Sent":
                message.Attribute= JalnetiaSmsAttribute.Sent;
                break;

              case "Draft":
                message.Attribute= JalnetiaSmsAttribute.Draft;
                break;

              default:
                Logger.LogError(string.Format("{0}: SmsMessage.Status is wrong ({1})", "UpdateIncomingShortMessages", smsMessage.Status));
                break;
            }
          }

          messages.Add(message);
        }
      }
      return true;
    }

    public bool SendUssd(string  command,
                         out bool operationSuccess)
    {
      // The command string is sent as given, without formatting.
      PostUssdSendRequest  request= new PostUssdSendRequest();
      request.Command= command;

      PostUssdSendAnswer  answer;

      bool  res= mainHandler.PostUssdSend(request, out answer);
      if (!res)
      {
        operationSuccess= false;
        return false;
      }

      operationSuccess= (answer != null) && (answer.Ussd != null) && (answer.Ussd.Response != null) &&
                        (answer.Ussd.Response.Send != null) && (answer.Ussd.Response.Send == string.Empty);
      return true;
    }
    // ----------------------------------------------------------------------------- IApiHandler, /Update

    internal GalrotroApiHandler(string gatewayIpAddress)
    {
      // Starts with no API version and empty message lists; the gateway address goes to the
      // request handler, and nothing is sent until a method is called.
      apiVersionFound= false;
      apiVersion= string.Empty;

      knownUnreadShortMessages= new List<IncomingSmsWithFakePdu>();
      oldKnownUnreadShortMessages= new List<IncomingSmsWithFakePdu>();

      mainHandler= new MainGalrotroApiHandler(gatewayIpAddress);

      informationLock= new object();
    }
  }
}
