/*
 * Names every request an SDK object can start, one value for each "Called" event of ISdkHandling.
 * The value is passed with that event to ParentFunctions.PerformThreadOperation.
 */
namespace CommonObjects.Level1
{
  /// <summary>
  /// Deleting SMS by attribute and deleting by index get separate values, although they share one
  /// callback type.
  /// </summary>
  internal enum FunctionType
  {
    AtCommandsSendAtCommand,
    AtCommandsStartAtMonitoring,
    AtCommandsStopAtMonitoring,
    DeviceConnect,
    DeviceConnectWithApn,
    DeviceConnectWithProfile,
    DeviceDisconnect,
    DeviceQueryAvailableNetworks,
    DeviceSelectOperator,
    DeviceSetSelectedRadioAccessPreference,
    DeviceSetSoftwareEnabled,
    LocationSetUpdateDifference,
    LocationStart,
    LocationStop,
    ManagerGetDeviceDescriptions,
    ManagerPause,
    ManagerResume,
    ManagerSelectDevice,
    ManagerStart,
    ManagerStartWithId,
    ManagerStop,
    PhonebookDeleteEntries,
    PhonebookReadEntries,
    PhonebookWriteEntries,
    SimChangePin,
    SimEnterPin,
    SimEnterPuk,
    SimSetIsPinRequested,
    SmsHandlerDeleteSmsWithAttribute,
    SmsHandlerDeleteSmsWithIndex,
    SmsHandlerGetSmsList,
    SmsHandlerSendSms,
    SmsHandlerSetServiceCenterAddress,
    SmsHandlerSetSmsStorage,
    UssdCommandsSendUssdCommand
  }
}
