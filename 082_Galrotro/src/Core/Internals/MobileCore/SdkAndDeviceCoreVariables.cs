/*
 * Holds the shared state of the SDK and device core in internal static fields, with one setter per
 * field that logs each real change. Every setter compares the new value with the stored one and
 * returns early when they are equal. Otherwise it writes an Info line "name is changed: old ->
 * new" through LogChange and then stores the value. The bool-returning setters report whether
 * anything changed, so callers can act only on transitions. UpdateDeviceIsActive and
 * UpdateEnablingOrDisablingDeviceIsAllowed take no value; they derive their flags from
 * deviceStatus and must run after SetDeviceStatus, in that order.
 */
using System;
using System.Diagnostics;
using Galrotro.Core.Contracts;
using Galrotro.DeviceAccess.Contracts;
using Galrotro.LogEngine;

namespace Galrotro.Core.Internals.MobileCore
{
  internal static class SdkAndDeviceCoreVariables
  {
    /// <summary>
    /// Placeholders are field name, old value and new value, for example
    /// "SdkAndDeviceCoreVariables.deviceExists is changed: False -&gt; True".
    /// </summary>
    private const string SomethingIsChanged = "SdkAndDeviceCoreVariables.{0} is changed: {1} -> {2}";
    /// <summary>
    /// Obtained with the same arguments as the logger in BaseSimHandling, so both classes log under
    /// the "MOBILE" core category.
    /// </summary>
    private static readonly Logger logger = LoggerProvider.GetKnownLogger(KnownLoggerType.Core, "MOBILE");

    /// <summary>
    /// Every setter funnels through here, always at Info level, so the change log holds exactly one
    /// line per real change made through a setter.
    /// </summary>
    private static void LogChange(TraceLevel logLevel, string changeName, string oldValue, string newValue)
    {
      logger.Log(logLevel, SdkAndDeviceCoreVariables.SomethingIsChanged, new object[3]
            {
                changeName,
                oldValue,
                newValue
            });
    }

    /// <summary>
    /// The fields are internal and can be assigned directly, which skips the change log. These
    /// initial values are the baseline the first setter call compares against:
    /// SetSdkAndDeviceCoreIsRunning(false) at startup returns false and logs nothing.
    /// </summary>
    internal static bool sdkAndDeviceCoreIsRunning = false;
    internal static bool sdkAndDeviceCoreIsStopping = false;
    internal static bool deviceAccessInfoIsReceived = false;
    internal static int numberOfPresentCoreDevices = 0;
    /// <summary>
    /// Object-typed fields start null; their setters print "null" for a missing value.
    /// </summary>
    internal static CoreDevice bestDevice = null;
    internal static JalnetiaLibraryInfo bestLibraryInfo = null;
    internal static JalnetiaLibraryInfo libraryInfoForGettingJalnetiaManager = null;
    internal static JalnetiaLibraryInfo selectedLibraryInfo = null;
    /// <summary>
    /// String fields start empty, not null, so setting null on one counts as a change from "".
    /// </summary>
    internal static string selectedLibraryName = string.Empty;
    internal static string selectedLibraryVersion = string.Empty;
    internal static bool selectedLibraryIsQuickstart = false;
    internal static bool libraryIsBeingStarted = false;
    internal static bool libraryIsStarted = false;
    internal static bool libraryIsBeingStopped = false;
    internal static bool deviceIsBeingSelected = false;
    internal static bool deviceExists = false;
    internal static CoreDevice selectedDevice = null;
    /// <summary>
    /// Guid.Empty is the baseline meaning no device id has been set.
    /// </summary>
    internal static Guid selectedDeviceId = Guid.Empty;
    internal static string deviceModel = string.Empty;
    internal static bool elevatedRightsForConnecting = false;
    internal static bool elevatedRightsForEnteringPuk = false;
    internal static string deviceInstanceId = string.Empty;
    internal static string deviceImei = string.Empty;
    internal static string deviceManufacturer = string.Empty;
    internal static string deviceFirmwareVersion = string.Empty;
    internal static string deviceDriverVersion = string.Empty;
    /// <summary>
    /// Unknown is the baseline status; at that status both derived flags below evaluate to false.
    /// </summary>
    internal static L1DeviceStatus deviceStatus = L1DeviceStatus.Unknown;
    internal static bool deviceIsActive = false;
    internal static bool enablingOrDisablingDeviceIsAllowed = false;
    internal static bool deviceIsBeingEnabled = false;
    internal static bool deviceIsBeingDisabled = false;
    internal static bool enablingOrDisablingDeviceIsInternal = false;
    internal static bool notifyAboutEnablingOrDisablingFinished = false;

    /// <summary>
    /// Returns true only when the flag actually flips; a repeated call with the same value returns
    /// false and writes no log line.
    /// </summary>
    internal static bool SetSdkAndDeviceCoreIsRunning(bool newValue)
    {
      // This early exit both keeps no-op calls out of the log and produces the false result.
      if (SdkAndDeviceCoreVariables.sdkAndDeviceCoreIsRunning == newValue)
        return false;
      TraceLevel logLevel = TraceLevel.Info;
      string changeName = "sdkAndDeviceCoreIsRunning";
      // The old value is captured before the assignment at 353; reversing the order would log "new
      // -> new".
      string oldValue = SdkAndDeviceCoreVariables.sdkAndDeviceCoreIsRunning.ToString();
      string newValueText = newValue.ToString();
      SdkAndDeviceCoreVariables.LogChange(logLevel, changeName, oldValue, newValueText);
      SdkAndDeviceCoreVariables.sdkAndDeviceCoreIsRunning = newValue;
      return true;
    }

    /// <summary>
    /// Separate from the running flag; nothing here keeps the two consistent, so callers set each
    /// one themselves.
    /// </summary>
    internal static bool SetSdkAndDeviceCoreIsStopping(bool newValue)
    {
      if (SdkAndDeviceCoreVariables.sdkAndDeviceCoreIsStopping == newValue)
        return false;
      TraceLevel logLevel = TraceLevel.Info;
      string changeName = "sdkAndDeviceCoreIsStopping";
      string oldValue = SdkAndDeviceCoreVariables.sdkAndDeviceCoreIsStopping.ToString();
      string newValueText = newValue.ToString();
      SdkAndDeviceCoreVariables.LogChange(logLevel, changeName, oldValue, newValueText);
      SdkAndDeviceCoreVariables.sdkAndDeviceCoreIsStopping = newValue;
      return true;
    }

    /// <summary>
    /// Same pattern for the flag that device access information has arrived; true is returned only
    /// on a flip.
    /// </summary>
    internal static bool SetDeviceAccessInfoIsReceived(bool newValue)
    {
      if (SdkAndDeviceCoreVariables.deviceAccessInfoIsReceived == newValue)
        return false;
      TraceLevel logLevel = TraceLevel.Info;
      string changeName = "deviceAccessInfoIsReceived";
      string oldValue = SdkAndDeviceCoreVariables.deviceAccessInfoIsReceived.ToString();
      string newValueText = newValue.ToString();
      SdkAndDeviceCoreVariables.LogChange(logLevel, changeName, oldValue, newValueText);
      SdkAndDeviceCoreVariables.deviceAccessInfoIsReceived = newValue;
      return true;
    }

    /// <summary>
    /// Accepts any int with no range check. Going from 0 to 2 logs "0 -&gt; 2" and returns true.
    /// </summary>
    internal static bool SetNumberOfPresentCoreDevices(int newValue)
    {
      if (SdkAndDeviceCoreVariables.numberOfPresentCoreDevices == newValue)
        return false;
      TraceLevel logLevel = TraceLevel.Info;
      string changeName = "numberOfPresentCoreDevices";
      string oldValue = SdkAndDeviceCoreVariables.numberOfPresentCoreDevices.ToString();
      string newValueText = newValue.ToString();
      SdkAndDeviceCoreVariables.LogChange(logLevel, changeName, oldValue, newValueText);
      SdkAndDeviceCoreVariables.numberOfPresentCoreDevices = newValue;
      return true;
    }

    /// <summary>
    /// Null is accepted. Passing null while the field is already null returns false without
    /// logging.
    /// </summary>
    internal static bool SetBestDevice(CoreDevice newValue)
    {
      if (SdkAndDeviceCoreVariables.bestDevice == newValue)
        return false;
      TraceLevel logLevel = TraceLevel.Info;
      string changeName = "bestDevice";
      // Placeholder text used because calling ToString on a null reference would throw
      // NullReferenceException.
      string oldValue = "null";
      if (SdkAndDeviceCoreVariables.bestDevice != null)
        oldValue = SdkAndDeviceCoreVariables.bestDevice.ToString();
      string newValueText = "null";
      if (newValue != null)
        newValueText = newValue.ToString();
      SdkAndDeviceCoreVariables.LogChange(logLevel, changeName, oldValue, newValueText);
      SdkAndDeviceCoreVariables.bestDevice = newValue;
      return true;
    }

    /// <summary>
    /// Same null-tolerant pattern as SetBestDevice, for the library info.
    /// </summary>
    internal static bool SetBestLibraryInfo(JalnetiaLibraryInfo newValue)
    {
      if (SdkAndDeviceCoreVariables.bestLibraryInfo == newValue)
        return false;
      TraceLevel logLevel = TraceLevel.Info;
      string changeName = "bestLibraryInfo";
      string oldValue = "null";
      if (SdkAndDeviceCoreVariables.bestLibraryInfo != null)
        oldValue = SdkAndDeviceCoreVariables.bestLibraryInfo.ToString();
      string newValueText = "null";
      if (newValue != null)
        newValueText = newValue.ToString();
      SdkAndDeviceCoreVariables.LogChange(logLevel, changeName, oldValue, newValueText);
      SdkAndDeviceCoreVariables.bestLibraryInfo = newValue;
      return true;
    }

    /// <summary>
    /// Returns void, so the caller cannot tell whether the value changed; the log line is the only
    /// trace.
    /// </summary>
    internal static void SetLibraryInfoForGettingJalnetiaManager(JalnetiaLibraryInfo newValue)
    {
      if (SdkAndDeviceCoreVariables.libraryInfoForGettingJalnetiaManager == newValue)
        return;
      TraceLevel logLevel = TraceLevel.Info;
      string changeName = "libraryInfoForGettingJalnetiaManager";
      string oldValue = "null";
      if (SdkAndDeviceCoreVariables.libraryInfoForGettingJalnetiaManager != null)
        oldValue = SdkAndDeviceCoreVariables.libraryInfoForGettingJalnetiaManager.ToString();
      string newValueText = "null";
      if (newValue != null)
        newValueText = newValue.ToString();
      SdkAndDeviceCoreVariables.LogChange(logLevel, changeName, oldValue, newValueText);
      SdkAndDeviceCoreVariables.libraryInfoForGettingJalnetiaManager = newValue;
    }

    /// <summary>
    /// Does not touch selectedLibraryName, selectedLibraryVersion or selectedLibraryIsQuickstart;
    /// each has its own setter and must be set separately.
    /// </summary>
    internal static void SetSelectedLibraryInfo(JalnetiaLibraryInfo newValue)
    {
      if (SdkAndDeviceCoreVariables.selectedLibraryInfo == newValue)
        return;
      TraceLevel logLevel = TraceLevel.Info;
      string changeName = "selectedLibraryInfo";
      string oldValue = "null";
      if (SdkAndDeviceCoreVariables.selectedLibraryInfo != null)
        oldValue = SdkAndDeviceCoreVariables.selectedLibraryInfo.ToString();
      string newValueText = "null";
      if (newValue != null)
        newValueText = newValue.ToString();
      SdkAndDeviceCoreVariables.LogChange(logLevel, changeName, oldValue, newValueText);
      SdkAndDeviceCoreVariables.selectedLibraryInfo = newValue;
    }

    /// <summary>
    /// The string == operator compares contents, so the same text in a new string instance is not a
    /// change.
    /// </summary>
    internal static void SetSelectedLibraryName(string newValue)
    {
      if (SdkAndDeviceCoreVariables.selectedLibraryName == newValue)
        return;
      TraceLevel logLevel = TraceLevel.Info;
      string changeName = "selectedLibraryName";
      // This local shadows the field name and holds the old value, read before the assignment at
      // 470.
      string selectedLibraryName = SdkAndDeviceCoreVariables.selectedLibraryName;
      SdkAndDeviceCoreVariables.LogChange(logLevel, changeName, selectedLibraryName, newValue);
      SdkAndDeviceCoreVariables.selectedLibraryName = newValue;
    }

    /// <summary>
    /// Same string pattern as the library name; the old text is passed to the log unchanged.
    /// </summary>
    internal static void SetSelectedLibraryVersion(string newValue)
    {
      if (SdkAndDeviceCoreVariables.selectedLibraryVersion == newValue)
        return;
      TraceLevel logLevel = TraceLevel.Info;
      string changeName = "selectedLibraryVersion";
      string selectedLibraryVersion = SdkAndDeviceCoreVariables.selectedLibraryVersion;
      SdkAndDeviceCoreVariables.LogChange(logLevel, changeName, selectedLibraryVersion, newValue);
      SdkAndDeviceCoreVariables.selectedLibraryVersion = newValue;
    }

    /// <summary>
    /// Void setter for the quickstart flag; bool values log as "True" or "False".
    /// </summary>
    internal static void SetSelectedLibraryIsQuickstart(bool newValue)
    {
      if (SdkAndDeviceCoreVariables.selectedLibraryIsQuickstart == newValue)
        return;
      TraceLevel logLevel = TraceLevel.Info;
      string changeName = "selectedLibraryIsQuickstart";
      string oldValue = SdkAndDeviceCoreVariables.selectedLibraryIsQuickstart.ToString();
      string newValueText = newValue.ToString();
      SdkAndDeviceCoreVariables.LogChange(logLevel, changeName, oldValue, newValueText);
      SdkAndDeviceCoreVariables.selectedLibraryIsQuickstart = newValue;
    }

    /// <summary>
    /// Returns true only on a flip, which lets a caller detect whether a start was already marked
    /// in progress.
    /// </summary>
    internal static bool SetLibraryIsBeingStarted(bool newValue)
    {
      if (SdkAndDeviceCoreVariables.libraryIsBeingStarted == newValue)
        return false;
      TraceLevel logLevel = TraceLevel.Info;
      string changeName = "libraryIsBeingStarted";
      string oldValue = SdkAndDeviceCoreVariables.libraryIsBeingStarted.ToString();
      string newValueText = newValue.ToString();
      SdkAndDeviceCoreVariables.LogChange(logLevel, changeName, oldValue, newValueText);
      SdkAndDeviceCoreVariables.libraryIsBeingStarted = newValue;
      return true;
    }

    /// <summary>
    /// Does not clear libraryIsBeingStarted; the in-progress flag needs its own call.
    /// </summary>
    internal static void SetLibraryIsStarted(bool newValue)
    {
      if (SdkAndDeviceCoreVariables.libraryIsStarted == newValue)
        return;
      TraceLevel logLevel = TraceLevel.Info;
      string changeName = "libraryIsStarted";
      string oldValue = SdkAndDeviceCoreVariables.libraryIsStarted.ToString();
      string newValueText = newValue.ToString();
      SdkAndDeviceCoreVariables.LogChange(logLevel, changeName, oldValue, newValueText);
      SdkAndDeviceCoreVariables.libraryIsStarted = newValue;
    }

    /// <summary>
    /// Bool result mirrors SetLibraryIsBeingStarted, for the stopping phase.
    /// </summary>
    internal static bool SetLibraryIsBeingStopped(bool newValue)
    {
      if (SdkAndDeviceCoreVariables.libraryIsBeingStopped == newValue)
        return false;
      TraceLevel logLevel = TraceLevel.Info;
      string changeName = "libraryIsBeingStopped";
      string oldValue = SdkAndDeviceCoreVariables.libraryIsBeingStopped.ToString();
      string newValueText = newValue.ToString();
      SdkAndDeviceCoreVariables.LogChange(logLevel, changeName, oldValue, newValueText);
      SdkAndDeviceCoreVariables.libraryIsBeingStopped = newValue;
      return true;
    }

    /// <summary>
    /// Returns false when the selection flag already holds newValue.
    /// </summary>
    internal static bool SetDeviceIsBeingSelected(bool newValue)
    {
      if (SdkAndDeviceCoreVariables.deviceIsBeingSelected == newValue)
        return false;
      TraceLevel logLevel = TraceLevel.Info;
      string changeName = "deviceIsBeingSelected";
      string oldValue = SdkAndDeviceCoreVariables.deviceIsBeingSelected.ToString();
      string newValueText = newValue.ToString();
      SdkAndDeviceCoreVariables.LogChange(logLevel, changeName, oldValue, newValueText);
      SdkAndDeviceCoreVariables.deviceIsBeingSelected = newValue;
      return true;
    }

    /// <summary>
    /// Reports whether existence of a device flipped, not whether selectedDevice is set.
    /// </summary>
    internal static bool SetDeviceExists(bool newValue)
    {
      if (SdkAndDeviceCoreVariables.deviceExists == newValue)
        return false;
      TraceLevel logLevel = TraceLevel.Info;
      string changeName = "deviceExists";
      string oldValue = SdkAndDeviceCoreVariables.deviceExists.ToString();
      string newValueText = newValue.ToString();
      SdkAndDeviceCoreVariables.LogChange(logLevel, changeName, oldValue, newValueText);
      SdkAndDeviceCoreVariables.deviceExists = newValue;
      return true;
    }

    /// <summary>
    /// Does not update selectedDeviceId or the device string fields; those are set through their
    /// own setters.
    /// </summary>
    internal static bool SetSelectedDevice(CoreDevice newValue)
    {
      if (SdkAndDeviceCoreVariables.selectedDevice == newValue)
        return false;
      TraceLevel logLevel = TraceLevel.Info;
      string changeName = "selectedDevice";
      string oldValue = "null";
      if (SdkAndDeviceCoreVariables.selectedDevice != null)
        oldValue = SdkAndDeviceCoreVariables.selectedDevice.ToString();
      string newValueText = "null";
      if (newValue != null)
        newValueText = newValue.ToString();
      SdkAndDeviceCoreVariables.LogChange(logLevel, changeName, oldValue, newValueText);
      SdkAndDeviceCoreVariables.selectedDevice = newValue;
      return true;
    }

    /// <summary>
    /// Guid equality compares values; the log shows both ids in the standard hyphenated text form.
    /// </summary>
    internal static void SetSelectedDeviceId(Guid newValue)
    {
      if (SdkAndDeviceCoreVariables.selectedDeviceId == newValue)
        return;
      TraceLevel logLevel = TraceLevel.Info;
      string changeName = "selectedDeviceId";
      string oldValue = SdkAndDeviceCoreVariables.selectedDeviceId.ToString();
      string newValueText = newValue.ToString();
      SdkAndDeviceCoreVariables.LogChange(logLevel, changeName, oldValue, newValueText);
      SdkAndDeviceCoreVariables.selectedDeviceId = newValue;
    }

    /// <summary>
    /// String setter; a null newValue differs from the empty baseline and is logged and stored.
    /// </summary>
    internal static void SetDeviceModel(string newValue)
    {
      if (SdkAndDeviceCoreVariables.deviceModel == newValue)
        return;
      TraceLevel logLevel = TraceLevel.Info;
      string changeName = "deviceModel";
      string deviceModel = SdkAndDeviceCoreVariables.deviceModel;
      SdkAndDeviceCoreVariables.LogChange(logLevel, changeName, deviceModel, newValue);
      SdkAndDeviceCoreVariables.deviceModel = newValue;
    }

    /// <summary>
    /// Void setter for the connecting-rights flag; only a flip is logged.
    /// </summary>
    internal static void SetElevatedRightsForConnecting(bool newValue)
    {
      if (SdkAndDeviceCoreVariables.elevatedRightsForConnecting == newValue)
        return;
      TraceLevel logLevel = TraceLevel.Info;
      string changeName = "elevatedRightsForConnecting";
      string oldValue = SdkAndDeviceCoreVariables.elevatedRightsForConnecting.ToString();
      string newValueText = newValue.ToString();
      SdkAndDeviceCoreVariables.LogChange(logLevel, changeName, oldValue, newValueText);
      SdkAndDeviceCoreVariables.elevatedRightsForConnecting = newValue;
    }

    /// <summary>
    /// Void setter for the PUK-rights flag, independent of the connecting-rights flag.
    /// </summary>
    internal static void SetElevatedRightsForEnteringPuk(bool newValue)
    {
      if (SdkAndDeviceCoreVariables.elevatedRightsForEnteringPuk == newValue)
        return;
      TraceLevel logLevel = TraceLevel.Info;
      string changeName = "elevatedRightsForEnteringPuk";
      string oldValue = SdkAndDeviceCoreVariables.elevatedRightsForEnteringPuk.ToString();
      string newValueText = newValue.ToString();
      SdkAndDeviceCoreVariables.LogChange(logLevel, changeName, oldValue, newValueText);
      SdkAndDeviceCoreVariables.elevatedRightsForEnteringPuk = newValue;
    }

    /// <summary>
    /// Same string pattern; the local holds the old instance id for the log.
    /// </summary>
    internal static void SetDeviceInstanceId(string newValue)
    {
      if (SdkAndDeviceCoreVariables.deviceInstanceId == newValue)
        return;
      TraceLevel logLevel = TraceLevel.Info;
      string changeName = "deviceInstanceId";
      string deviceInstanceId = SdkAndDeviceCoreVariables.deviceInstanceId;
      SdkAndDeviceCoreVariables.LogChange(logLevel, changeName, deviceInstanceId, newValue);
      SdkAndDeviceCoreVariables.deviceInstanceId = newValue;
    }

    /// <summary>
    /// String setter for the IMEI; equal text is not a change.
    /// </summary>
    internal static void SetDeviceImei(string newValue)
    {
      if (SdkAndDeviceCoreVariables.deviceImei == newValue)
        return;
      TraceLevel logLevel = TraceLevel.Info;
      string changeName = "deviceImei";
      string deviceImei = SdkAndDeviceCoreVariables.deviceImei;
      SdkAndDeviceCoreVariables.LogChange(logLevel, changeName, deviceImei, newValue);
      SdkAndDeviceCoreVariables.deviceImei = newValue;
    }

    /// <summary>
    /// String setter for the manufacturer name.
    /// </summary>
    internal static void SetDeviceManufacturer(string newValue)
    {
      if (SdkAndDeviceCoreVariables.deviceManufacturer == newValue)
        return;
      TraceLevel logLevel = TraceLevel.Info;
      string changeName = "deviceManufacturer";
      string deviceManufacturer = SdkAndDeviceCoreVariables.deviceManufacturer;
      SdkAndDeviceCoreVariables.LogChange(logLevel, changeName, deviceManufacturer, newValue);
      SdkAndDeviceCoreVariables.deviceManufacturer = newValue;
    }

    /// <summary>
    /// String setter for the firmware version text.
    /// </summary>
    internal static void SetDeviceFirmwareVersion(string newValue)
    {
      if (SdkAndDeviceCoreVariables.deviceFirmwareVersion == newValue)
        return;
      TraceLevel logLevel = TraceLevel.Info;
      string changeName = "deviceFirmwareVersion";
      string deviceFirmwareVersion = SdkAndDeviceCoreVariables.deviceFirmwareVersion;
      SdkAndDeviceCoreVariables.LogChange(logLevel, changeName, deviceFirmwareVersion, newValue);
      SdkAndDeviceCoreVariables.deviceFirmwareVersion = newValue;
    }

    /// <summary>
    /// String setter for the driver version text.
    /// </summary>
    internal static void SetDeviceDriverVersion(string newValue)
    {
      if (SdkAndDeviceCoreVariables.deviceDriverVersion == newValue)
        return;
      TraceLevel logLevel = TraceLevel.Info;
      string changeName = "deviceDriverVersion";
      string deviceDriverVersion = SdkAndDeviceCoreVariables.deviceDriverVersion;
      SdkAndDeviceCoreVariables.LogChange(logLevel, changeName, deviceDriverVersion, newValue);
      SdkAndDeviceCoreVariables.deviceDriverVersion = newValue;
    }

    /// <summary>
    /// Does not recompute deviceIsActive or enablingOrDisablingDeviceIsAllowed; call
    /// UpdateDeviceIsActive and then UpdateEnablingOrDisablingDeviceIsAllowed afterward.
    /// </summary>
    internal static bool SetDeviceStatus(L1DeviceStatus newValue)
    {
      if (SdkAndDeviceCoreVariables.deviceStatus == newValue)
        return false;
      TraceLevel logLevel = TraceLevel.Info;
      string changeName = "deviceStatus";
      string oldValue = SdkAndDeviceCoreVariables.deviceStatus.ToString();
      string newValueText = newValue.ToString();
      SdkAndDeviceCoreVariables.LogChange(logLevel, changeName, oldValue, newValueText);
      SdkAndDeviceCoreVariables.deviceStatus = newValue;
      return true;
    }

    /// <summary>
    /// Recomputes deviceIsActive from deviceStatus. The flag is true only when the status is
    /// Active, so a SwDisabled or Unknown status gives false. It returns true when the flag
    /// flipped.
    /// </summary>
    internal static bool UpdateDeviceIsActive()
    {
      bool flag = SdkAndDeviceCoreVariables.deviceStatus == L1DeviceStatus.Active || SdkAndDeviceCoreVariables.deviceStatus == L1DeviceStatus.Active;
      if (SdkAndDeviceCoreVariables.deviceIsActive == flag)
        return false;
      TraceLevel logLevel = TraceLevel.Info;
      string changeName = "deviceIsActive";
      string oldValue = SdkAndDeviceCoreVariables.deviceIsActive.ToString();
      string newValue = flag.ToString();
      SdkAndDeviceCoreVariables.LogChange(logLevel, changeName, oldValue, newValue);
      SdkAndDeviceCoreVariables.deviceIsActive = flag;
      return true;
    }

    /// <summary>
    /// Allowed when the device is active or the status is SwDisabled. With status SwDisabled,
    /// deviceIsActive is false, yet the result is true. The method reads deviceIsActive, so if the
    /// status moves from Active to Unknown without UpdateDeviceIsActive running first, the stale
    /// true keeps this flag true.
    /// </summary>
    internal static void UpdateEnablingOrDisablingDeviceIsAllowed()
    {
      bool flag = SdkAndDeviceCoreVariables.deviceIsActive || SdkAndDeviceCoreVariables.deviceStatus == L1DeviceStatus.SwDisabled;
      if (SdkAndDeviceCoreVariables.enablingOrDisablingDeviceIsAllowed == flag)
        return;
      TraceLevel logLevel = TraceLevel.Info;
      string changeName = "enablingOrDisablingDeviceIsAllowed";
      string oldValue = SdkAndDeviceCoreVariables.enablingOrDisablingDeviceIsAllowed.ToString();
      string newValue = flag.ToString();
      SdkAndDeviceCoreVariables.LogChange(logLevel, changeName, oldValue, newValue);
      SdkAndDeviceCoreVariables.enablingOrDisablingDeviceIsAllowed = flag;
    }

    /// <summary>
    /// Independent of deviceIsBeingDisabled; nothing here stops both flags being true at once.
    /// </summary>
    internal static bool SetDeviceIsBeingEnabled(bool newValue)
    {
      if (SdkAndDeviceCoreVariables.deviceIsBeingEnabled == newValue)
        return false;
      TraceLevel logLevel = TraceLevel.Info;
      string changeName = "deviceIsBeingEnabled";
      string oldValue = SdkAndDeviceCoreVariables.deviceIsBeingEnabled.ToString();
      string newValueText = newValue.ToString();
      SdkAndDeviceCoreVariables.LogChange(logLevel, changeName, oldValue, newValueText);
      SdkAndDeviceCoreVariables.deviceIsBeingEnabled = newValue;
      return true;
    }

    /// <summary>
    /// Returns true only on a flip of the disabling-in-progress flag.
    /// </summary>
    internal static bool SetDeviceIsBeingDisabled(bool newValue)
    {
      if (SdkAndDeviceCoreVariables.deviceIsBeingDisabled == newValue)
        return false;
      TraceLevel logLevel = TraceLevel.Info;
      string changeName = "deviceIsBeingDisabled";
      string oldValue = SdkAndDeviceCoreVariables.deviceIsBeingDisabled.ToString();
      string newValueText = newValue.ToString();
      SdkAndDeviceCoreVariables.LogChange(logLevel, changeName, oldValue, newValueText);
      SdkAndDeviceCoreVariables.deviceIsBeingDisabled = newValue;
      return true;
    }

    /// <summary>
    /// Void setter for whether the current enable or disable was started from inside the core.
    /// </summary>
    internal static void SetEnablingOrDisablingDeviceIsInternal(bool newValue)
    {
      if (SdkAndDeviceCoreVariables.enablingOrDisablingDeviceIsInternal == newValue)
        return;
      TraceLevel logLevel = TraceLevel.Info;
      string changeName = "enablingOrDisablingDeviceIsInternal";
      string oldValue = SdkAndDeviceCoreVariables.enablingOrDisablingDeviceIsInternal.ToString();
      string newValueText = newValue.ToString();
      SdkAndDeviceCoreVariables.LogChange(logLevel, changeName, oldValue, newValueText);
      SdkAndDeviceCoreVariables.enablingOrDisablingDeviceIsInternal = newValue;
    }

    /// <summary>
    /// Void setter for whether completion of an enable or disable should be reported; only a flip
    /// is logged.
    /// </summary>
    internal static void SetNotifyAboutEnablingOrDisablingFinished(bool newValue)
    {
      if (SdkAndDeviceCoreVariables.notifyAboutEnablingOrDisablingFinished == newValue)
        return;
      TraceLevel logLevel = TraceLevel.Info;
      string changeName = "notifyAboutEnablingOrDisablingFinished";
      string oldValue = SdkAndDeviceCoreVariables.notifyAboutEnablingOrDisablingFinished.ToString();
      string newValueText = newValue.ToString();
      SdkAndDeviceCoreVariables.LogChange(logLevel, changeName, oldValue, newValueText);
      SdkAndDeviceCoreVariables.notifyAboutEnablingOrDisablingFinished = newValue;
    }
  }
}
