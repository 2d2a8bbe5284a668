/*
 * Defines the contract between the SDK-facing objects and the layer that drives them. Each area
 * (AT commands, connection, device, location, manager, network, phonebook, profiles, SIM, SMS,
 * USSD) follows one pattern. "Called" events carry the arguments of a request that the caller
 * started. "Trigger" methods send a result or a change back to that area's object. "Set" methods
 * install the current object or its data. The final object argument of the events and the state
 * argument of the triggers carry the caller's state, so a result can be matched to its request.
 */
using System;
using System.Collections.Generic;
using Galrotro.Jalnetia.Contracts;

namespace CommonObjects.Level0
{
  /// <summary>
  /// Void delegates for events whose handlers take two to four arguments; the last type argument is
  /// usually the caller's state object.
  /// </summary>
  internal delegate void SdkAction<T1,T2>(T1 arg1, T2 arg2);
  internal delegate void SdkAction<T1, T2, T3>(T1 arg1, T2 arg2, T3 arg3);
  internal delegate void SdkAction<T1, T2, T3, T4>(T1 arg1, T2 arg2, T3 arg3, T4 arg4);

  /// <summary>
  /// Factory exposes this contract through IndependentInterfaces.SdkHandling, backed by a
  /// Level1.SdkHandling instance.
  /// </summary>
  internal interface ISdkHandling
  {
    /// <summary>
    /// Events in this section receive the request's state object; the AT command event receives
    /// only the command text.
    /// </summary>
    event Action<object> AtCommandsStartAtMonitoringCalled;
    event Action<object> AtCommandsStopAtMonitoringCalled;
    event Action<string> AtCommandsSendAtCommandCalled;
    /// <summary>
    /// State and error together complete a pending request; they are passed back in the same shape
    /// for most request-style callbacks below.
    /// </summary>
    void AtCommandsTriggerOnStartAtMonitoring(object state, JalnetiaError error);
    void AtCommandsTriggerOnStopAtMonitoring(object state, JalnetiaError error);
    /// <summary>
    /// Takes only the response text, with no state or error, so it reports monitored output rather
    /// than answering a single request.
    /// </summary>
    void AtCommandsTriggerOnAtMonitor(string atResponse);
    void AtCommandsSetObject(bool atCommandsExist);
    
    /// <summary>
    /// Connection triggers take no arguments and report changes only; this area has no request
    /// events.
    /// </summary>
    void ConnectionTriggerOnDataTransferred();
    void ConnectionTriggerOnStateChange();
    void ConnectionSetObject(Connection connection);

    event Action<object> DeviceConnectCalled;
    event SdkAction<string,object> DeviceConnectWithApnCalled;
    event SdkAction<IJalnetiaProfile, object> DeviceConnectWithProfileCalled;
    event Action<object> DeviceDisconnectCalled;
    event Action<object> DeviceQueryAvailableNetworksCalled;
    event SdkAction<JalnetiaOperatorSelectionMode, string, object> DeviceSelectOperatorCalled;
    event SdkAction<JalnetiaRadioAccessPreference, object> DeviceSetSelectedRadioAccessPreferenceCalled;
    event SdkAction<bool, object> DeviceSetSoftwareEnabledCalled;
    /// <summary>
    /// The only trigger that adds an error description beside state and error.
    /// </summary>
    void DeviceTriggerOnConnect(object state, JalnetiaError error, JalnetiaErrorDescription errorDescription);
    void DeviceTriggerOnDisconnect(object state, JalnetiaError error);
    void DeviceTriggerOnNetwork();
    void DeviceTriggerOnNetworkRegistrationStatus();
    void DeviceTriggerOnPhonebook();
    void DeviceTriggerOnQueryAvailableNetworks(object state, JalnetiaError error);
    void DeviceTriggerOnSelectedRadioAccessPreference(object state, JalnetiaError error);
    void DeviceTriggerOnSelectOperator(object state, JalnetiaError error);
    void DeviceTriggerOnSetSoftwareEnabled(object state, JalnetiaError error);
    void DeviceTriggerOnSim();
    void DeviceTriggerOnStatusChange();
    /// <summary>
    /// Supplies the device list that ManagerGetDeviceDescriptions requests.
    /// </summary>
    void DeviceSetDescriptions(IEnumerable<DeviceDescription> deviceDescriptions);
    void DeviceSetObject(GsmDevice selectedDevice);

    event SdkAction<double, object> LocationSetUpdateDifferenceCalled;
    event Action<object> LocationStartCalled;
    event Action<object> LocationStopCalled;
    void LocationTriggerOnPositionChange();
    void LocationTriggerOnSetUpdateDifference(object state, JalnetiaError error);
    void LocationTriggerOnStart(object state, JalnetiaError error);
    void LocationTriggerOnStop(object state, JalnetiaError error);
    void LocationTriggerOnStateChange();
    void LocationSetObject(Location location);

    event Action<object> ManagerGetDeviceDescriptionsCalled;
    event Action<object> ManagerPauseCalled;
    event Action<object> ManagerResumeCalled;
    event SdkAction<string,object> ManagerSelectDeviceCalled;
    event Action<object> ManagerStartCalled;
    event SdkAction<string,object> ManagerStartWithIdCalled;
    event Action<object> ManagerStopCalled;
    void ManagerTriggerOnDeviceSelected(object state, JalnetiaError error);
    void ManagerTriggerOnGetDeviceDescriptions(object state, JalnetiaError error);
    void ManagerTriggerOnPause(object state, JalnetiaError error);
    void ManagerTriggerOnResume(object state, JalnetiaError error);
    void ManagerTriggerOnStart(object state, JalnetiaError error);
    void ManagerTriggerOnStop(object state, JalnetiaError error);

    void NetworkTriggerOnNetRegistrationDataChanged();
    void NetworkTriggerOnRadioAccessTechnologyChanged();
    void NetworkTriggerOnRoamingChanged();
    void NetworkTriggerOnSignalStrength();
    void NetworkSetDescriptions(IEnumerable<NetworkDescription> networkDescriptions);
    void NetworkSetObject(Network network);

    /// <summary>
    /// Delete and write take a list of entries, while read takes a string; all three are scoped to
    /// a phonebook storage.
    /// </summary>
    event SdkAction<JalnetiaPhonebookStorage, IList<IJalnetiaPhonebookEntry>, object> PhonebookDeleteEntriesCalled;
    event SdkAction<JalnetiaPhonebookStorage, string, object> PhonebookReadEntriesCalled;
    event SdkAction<JalnetiaPhonebookStorage, IList<IJalnetiaPhonebookEntry>, object> PhonebookWriteEntriesCalled;
    void PhonebookTriggerOnDeleteEntries(object state, JalnetiaError error);
    void PhonebookTriggerOnReadEntries(object state, JalnetiaError error);
    void PhonebookTriggerOnWriteEntries(object state, JalnetiaError error);
    void PhonebookSetPhonebookEntries(IEnumerable<PhonebookEntry> phonebookEntries);
    void PhonebookSetObject(Phonebook selectedPhonebook);

    /// <summary>
    /// Profiles expose only change triggers, with no request events and no set method.
    /// </summary>
    void ProfilesTriggerOnAvailable();
    void ProfilesTriggerOnCurrent();
    event SdkAction<string, string, object> SimChangePinCalled;
    event SdkAction<string, object> SimEnterPinCalled;
    event SdkAction<string,string,object> SimEnterPukCalled;
    /// <summary>
    /// Takes a string and the requested on/off flag before the state object.
    /// </summary>
    event SdkAction<string,bool,object> SimSetIsPinRequestedCalled;
    void SimTriggerOnChangePin(object state, JalnetiaError error);
    void SimTriggerOnEnterPin(object state, JalnetiaError error);
    void SimTriggerOnEnterPuk(object state, JalnetiaError error);
    void SimTriggerOnIsPinRequestedChange(object state, JalnetiaError error);
    void SimTriggerOnPinAttemptsRemaining();
    void SimTriggerOnPukAttemptsRemaining();
    void SimTriggerOnStatus();
    void SimSetObject(Sim sim);

    /// <summary>
    /// Deleting by attribute and deleting by index raise separate events but share the single
    /// OnDeleteSms trigger.
    /// </summary>
    event SdkAction<JalnetiaSmsAttribute, object> SmsHandlerDeleteSmsWithAttributeCalled;
    event SdkAction<int,object> SmsHandlerDeleteSmsWithIndexCalled;
    event SdkAction<JalnetiaSmsAttribute,object> SmsHandlerGetSmsListCalled;
    event SdkAction<IJalnetiaOutgoingSms,object> SmsHandlerSendSmsCalled;
    event SdkAction<string,object> SmsHandlerSetServiceCenterAddressCalled;
    event SdkAction<JalnetiaSmsStorage,object> SmsHandlerSetSmsStorageCalled;
    void SmsHandlerTriggerOnDeleteSms(object state, JalnetiaError error);
    void SmsHandlerTriggerOnGetSmsList(object state, JalnetiaError error);
    void SmsHandlerTriggerOnSendSms(object state, JalnetiaError error);
    void SmsHandlerTriggerOnServiceCenterAddress(object state, JalnetiaError error);
    void SmsHandlerTriggerOnStatus();
    void SmsHandlerTriggerOnStorage(object state, JalnetiaError error);
    void SmsHandlerSetIncomingSmses(IEnumerable<IncomingSms> incomingSmses);
    void SmsHandlerSetObject(SmsHandler selectedSmsHandler);

    event SdkAction<string, object> UssdCommandsSendUssdCommandCalled;
    /// <summary>
    /// Handled by UssdCommandsParent.TriggerOnSendUssdCommand, which checks the response and the
    /// result before forwarding them.
    /// </summary>
    void UssdCommandsTriggerOnSendUssdCommand(string ussdResponse, object state, JalnetiaError error);
    /// <summary>
    /// The USSD object is kept or dropped by this flag, as UssdCommandsParent.SetObject shows.
    /// </summary>
    void UssdCommandsSetObject(bool ussdCommandsExist);
  }
}
