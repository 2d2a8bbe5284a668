/*
 * Names every callback that can be sent to an SDK object, one value for each trigger method of
 * ISdkHandling. Each name joins the area to the callback. UssdCommandsParent passes a value into
 * its shared trigger helper, which switches on it to choose the child's callback and logs any
 * value it does not handle.
 */
namespace CommonObjects.Level1
{
  /// <summary>
  /// The 50 values match the 50 trigger methods of ISdkHandling one to one.
  /// </summary>
  internal enum CallbackType
  {
    AtCommandsOnAtMonitor,
    AtCommandsOnStartAtMonitoring,
    AtCommandsOnStopAtMonitoring,
    ConnectionOnDataTransferred,
    ConnectionOnStateChange,
    DeviceOnConnect,
    DeviceOnDisconnect,
    DeviceOnNetwork,
    DeviceOnNetworkRegistrationStatus,
    DeviceOnPhonebook,
    DeviceOnQueryAvailableNetworks,
    DeviceOnSelectedRadioAccessPreference,
    DeviceOnSelectOperator,
    DeviceOnSetSoftwareEnabled,
    DeviceOnSim,
    DeviceOnStatusChange,
    LocationOnPositionChange,
    LocationOnSetUpdateDifference,
    LocationOnStart,
    LocationOnStop,
    LocationOnStateChange,
    ManagerOnDeviceSelected,
    ManagerOnGetDeviceDescriptions,
    ManagerOnPause,
    ManagerOnResume,
    ManagerOnStart,
    ManagerOnStop,
    NetworkOnNetRegistrationDataChanged,
    NetworkOnRadioAccessTechnologyChanged,
    NetworkOnRoamingChanged,
    NetworkOnSignalStrength,
    PhonebookOnDeleteEntries,
    PhonebookOnReadEntries,
    PhonebookOnWriteEntries,
    ProfilesOnAvailable,
    ProfilesOnCurrent,
    SimOnChangePin,
    SimOnEnterPin,
    SimOnEnterPuk,
    SimOnIsPinRequestedChange,
    SimOnPinAttemptsRemaining,
    SimOnPukAttemptsRemaining,
    SimOnStatus,
    SmsHandlerOnDeleteSms,
    SmsHandlerOnGetSmsList,
    SmsHandlerOnSendSms,
    SmsHandlerOnServiceCenterAddress,
    SmsHandlerOnStatus,
    SmsHandlerOnStorage,
    UssdCommandsOnSendUssdCommand
  }
}
