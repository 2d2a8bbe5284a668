/*
 * Keeps one process-wide snapshot of the attached mobile device and reports how it differs from
 * the device's current state. The public UpdateDeviceInfo reads
 * JalnetiaGsmDeviceWrapper.AttachedGsmDevice once, turns null strings into empty ones and SDK
 * values into L1 enums, and passes everything to the private overload. That overload compares the
 * values with the stored MobileDeviceInfo under informationLock and returns change flags.
 * Information hands out the stored snapshot under the same lock, GetObject supplies the single
 * instance, and the caller's ticks value is stamped onto each field group that changed.
 */
using System;
using System.Diagnostics;
using Galrotro.Data;
using Galrotro.DeviceAccess.Contracts;
using Galrotro.LogEngine;
using IJalnetiaDevice = Galrotro.Jalnetia.Contracts.IJalnetiaDevice;
using IJalnetiaGsmDevice = Galrotro.Jalnetia.Contracts.IJalnetiaGsmDevice;
using IJalnetiaDriverInfo = Galrotro.Jalnetia.Contracts.IJalnetiaDriverInfo;
using IJalnetiaFunctionDescription = Galrotro.Jalnetia.Contracts.IJalnetiaFunctionDescription;
using IJalnetiaAtCommands = Galrotro.Jalnetia.Contracts.IJalnetiaAtCommands;
using IJalnetiaNetwork = Galrotro.Jalnetia.Contracts.IJalnetiaNetwork;
using IJalnetiaPhonebook = Galrotro.Jalnetia.Contracts.IJalnetiaPhonebook;
using IJalnetiaProfiles = Galrotro.Jalnetia.Contracts.IJalnetiaProfiles;
using IJalnetiaSim = Galrotro.Jalnetia.Contracts.IJalnetiaSim;
using IJalnetiaSmsHandler = Galrotro.Jalnetia.Contracts.IJalnetiaSmsHandler;
using IJalnetiaUssdCommands = Galrotro.Jalnetia.Contracts.IJalnetiaUssdCommands;

namespace Galrotro.DeviceAccess.Jalnetia
{
    /// <summary>
    /// Singleton whose only mutable state is the information field; every read and write of it goes
    /// through informationLock.
    /// </summary>
    internal class DeviceHandler
    {
        /// <summary>
        /// Creates the single instance on first use; the lock on singletonLock keeps two first
        /// callers from each constructing one, and every later call returns the same object.
        /// </summary>
        internal static DeviceHandler GetObject()
        {
            lock (singletonLock)
            {
                if (DeviceHandler.singleton == null)
                {
                    DeviceHandler.singleton = new DeviceHandler();
                }
                return DeviceHandler.singleton;
            }
        }

        /// <summary>
        /// Returns the stored snapshot reference, or null when no device has been seen or the last
        /// update found none. The existing-device branch of UpdateDeviceInfo assigns fields on this
        /// same object, so a reference obtained here shows later updates.
        /// </summary>
        internal MobileDeviceInfo Information
        {
            get
            {
                lock (this.informationLock)
                {
                    return this.information;
                }
            }
        }

        /// <summary>
        /// Gathers the current device state and returns the flags from the private overload.
        /// mustExist only controls whether an absent device is logged as an SDK error, and ticks
        /// becomes the change time of each group that differs. With no device attached every local
        /// keeps its default below, and the overload ignores them because exists is false.
        /// </summary>
        internal L1MobileDeviceAccessChange UpdateDeviceInfo(bool mustExist, long ticks)
        {
            // Defaults that stand when the device or one of its parts is missing; strings are
            // empty rather than null, so the later != comparisons treat a missing value and an
            // empty one as equal.
            string deviceInstanceId = string.Empty;
            string driverVersion = string.Empty;
            bool elevatedRightsForConnecting = false;
            bool elevatedRightsForEnteringPuk = false;
            string firmwareVersion = string.Empty;
            string friendlyName = string.Empty;
            string imei = string.Empty;
            string manufacturer = string.Empty;
            string model = string.Empty;
            PreferredWanConnection supportedRadioAccessPreferences = PreferredWanConnection.NotSupported;
            L1OperatorSelectionMode operatorSelectionMode = L1OperatorSelectionMode.Automatic;
            PreferredWanConnection selectedRadioAccessPreference = PreferredWanConnection.NotSupported;
            L1DeviceStatus status = L1DeviceStatus.Unknown;
            IJalnetiaAtCommands atPassThrough = null;
            IJalnetiaNetwork network = null;
            IJalnetiaPhonebook phonebook = null;
            IJalnetiaProfiles profiles = null;
            IJalnetiaSim sim = null;
            IJalnetiaSmsHandler smsHandler = null;
            IJalnetiaUssdCommands ussdPassThrough = null;

            // Read once into a local so every property below comes from the same device object.
            IJalnetiaGsmDevice jalnetiaDevice = JalnetiaGsmDeviceWrapper.AttachedGsmDevice;
            if (jalnetiaDevice != null)
            {
                if (jalnetiaDevice.Description != null)
                {
                    deviceInstanceId = jalnetiaDevice.Description.DeviceInstanceId ?? string.Empty;
                    friendlyName = jalnetiaDevice.Description.FriendlyName ?? string.Empty;
                    imei = jalnetiaDevice.Description.Imei ?? string.Empty;
                    manufacturer = jalnetiaDevice.Description.Manufacturer ?? string.Empty;
                    model = jalnetiaDevice.Description.Model ?? string.Empty;

                    // remove trailing white space from the model
                    model = model.TrimEnd(null);
                }

                // A driver of class "modem" wins and ends the search, while "net" drivers only
                // fill in until then, the last one seen counting. For example net 1.0, net 2.0
                // gives 2.0, and net 1.0, modem 3.0, net 4.0 gives 3.0. Class matching ignores
                // case, and entries with a null or empty Class are skipped.
                if (jalnetiaDevice.DriverInfoList != null)
                {
                    foreach (IJalnetiaDriverInfo jalnetiaDriverInfo in jalnetiaDevice.DriverInfoList)
                    {
                        if ((jalnetiaDriverInfo != null) && !string.IsNullOrEmpty(jalnetiaDriverInfo.Class))
                        {
                            if (jalnetiaDriverInfo.Class.Equals("modem", StringComparison.OrdinalIgnoreCase))
                            {
                                driverVersion = jalnetiaDriverInfo.Version ?? string.Empty;
                                break;
                            }

                            if (jalnetiaDriverInfo.Class.Equals("net", StringComparison.OrdinalIgnoreCase))
                            {
                                driverVersion = jalnetiaDriverInfo.Version ?? string.Empty;
                            }
                        }
                    }
                }

                // Each entry names an interface type and a method that need elevated rights. Only
                // IJalnetiaDevice.Connect and IJalnetiaSim.EnterPuk are looked for, the method
                // name is matched case-sensitively, and any other entry is ignored.
                if (jalnetiaDevice.ElevatedRightsRequired != null)
                {
                    foreach (IJalnetiaFunctionDescription jalnetiaFunctionDescription in jalnetiaDevice.ElevatedRightsRequired)
                    {
                        if ((jalnetiaFunctionDescription != null) && (jalnetiaFunctionDescription.InterfaceType != null)
                            && !string.IsNullOrEmpty(jalnetiaFunctionDescription.MethodName))
                        {
                            if ((jalnetiaFunctionDescription.InterfaceType == typeof(IJalnetiaDevice))
                                && (jalnetiaFunctionDescription.MethodName == "Connect"))
                            {
                                elevatedRightsForConnecting = true;
                            }
                            else if ((jalnetiaFunctionDescription.InterfaceType == typeof(IJalnetiaSim))
                                && (jalnetiaFunctionDescription.MethodName == "EnterPuk"))
                            {
                                elevatedRightsForEnteringPuk = true;
                            }
                        }
                    }
                }

                firmwareVersion = jalnetiaDevice.FirmwareVersion ?? string.Empty;

                // Converted to the L1 enums here so the private overload compares L1 values only.
                supportedRadioAccessPreferences = SdkConvert.ToConnection(jalnetiaDevice.SupportedRadioAccessPreferences);
                operatorSelectionMode = SdkConvert.ToMode(jalnetiaDevice.OperatorSelectionMode);
                selectedRadioAccessPreference = SdkConvert.ToConnection(jalnetiaDevice.SelectedRadioAccessPreference);

                status = SdkConvert.ToStatus(jalnetiaDevice.Status);

                // These interface references are passed on as they are; the private overload
                // stores them without comparing them.
                atPassThrough = jalnetiaDevice.AtPassThrough;
                network = jalnetiaDevice.Network;
                phonebook = jalnetiaDevice.Phonebook;
                profiles = jalnetiaDevice.ConnectionProfiles;
                sim = jalnetiaDevice.Sim;
                smsHandler = jalnetiaDevice.SmsHandler;
                ussdPassThrough = jalnetiaDevice.UssdPassThrough;
            }

            // exists is true exactly when a device reference was read above.
            return this.UpdateDeviceInfo(mustExist, jalnetiaDevice != null, deviceInstanceId, driverVersion,
                elevatedRightsForConnecting, elevatedRightsForEnteringPuk, firmwareVersion, friendlyName, imei,
                manufacturer, model, supportedRadioAccessPreferences, operatorSelectionMode,
                selectedRadioAccessPreference, status, atPassThrough, network, phonebook, profiles, sim,
                smsHandler, ussdPassThrough, ticks);
        }

        /// <summary>
        /// Compares the new values with the snapshot and updates it field group by field group.
        /// There are three cases: device gone (DeviceRemoved), first sighting (DeviceAdded only, with no
        /// per-group flags), or an existing device (any mix of identity, data-transfer and status
        /// flags).
        /// </summary>
        private L1MobileDeviceAccessChange UpdateDeviceInfo(bool mustExist, bool exists, string deviceInstanceId,
            string driverVersion, bool elevatedRightsForConnecting, bool elevatedRightsForEnteringPuk,
            string firmwareVersion, string friendlyName, string imei, string manufacturer, string model,
            PreferredWanConnection supportedRadioAccessPreferences, L1OperatorSelectionMode operatorSelectionMode,
            PreferredWanConnection selectedRadioAccessPreference, L1DeviceStatus status,
            IJalnetiaAtCommands atPassThrough, IJalnetiaNetwork network, IJalnetiaPhonebook phonebook, IJalnetiaProfiles profiles,
            IJalnetiaSim sim, IJalnetiaSmsHandler smsHandler, IJalnetiaUssdCommands ussdPassThrough, long ticks)
        {
            // The whole compare-and-update runs under informationLock, so two concurrent updates
            // cannot interleave their comparisons and assignments, and Information waits until an
            // update has finished.
            lock (this.informationLock)
            {
                // Starts with no flags; each branch below ORs in what it found.
                L1MobileDeviceAccessChange changes = 0;

                if (!exists)
                {
                    // Only logs; the removal handling below runs whether or not mustExist is set.
                    if (mustExist)
                    {
                        CallbackParameterChecker.LogJalnetiaSdkError(DeviceHandler.NoCurrentDevice);
                    }

                    // DeviceRemoved is reported only on the transition from present to absent, so
                    // repeated updates with no device return None and log nothing.
                    if (this.information != null)
                    {
                        // Taken before the field is cleared so the log line can show the old
                        // state.
                        string before = this.information.ToString();
                        this.information = null;
                        changes |= L1MobileDeviceAccessChange.DeviceRemoved;

                        this.logger.Log(TraceLevel.Info, DeviceHandler.DeviceIsChanged, before, "null");
                    }

                    return changes;
                }

                if (this.information == null)
                {
                    // First sighting: every group gets the same ticks value, and the interface
                    // references are stored as well.
                    this.information = new MobileDeviceInfo();

                    this.information.DeviceInstanceId = deviceInstanceId;
                    this.information.DriverVersion = driverVersion;
                    this.information.ElevatedRightsForConnecting = elevatedRightsForConnecting;
                    this.information.ElevatedRightsForEnteringPuk = elevatedRightsForEnteringPuk;
                    this.information.FirmwareVersion = firmwareVersion;
                    this.information.FriendlyName = friendlyName;
                    this.information.Imei = imei;
                    this.information.Manufacturer = manufacturer;
                    this.information.Model = model;
                    this.information.SupportedRadioAccessPreferences = supportedRadioAccessPreferences;
                    this.information.IdentityChangeTicks = ticks;

                    this.information.OperatorSelectionMode = operatorSelectionMode;
                    this.information.SelectedRadioAccessPreference = selectedRadioAccessPreference;
                    this.information.OperatorChangeTicks = ticks;

                    this.information.Status = status;
                    this.information.StatusChangeTicks = ticks;

                    this.information.AtPassThrough = atPassThrough;
                    this.information.Network = network;
                    this.information.Phonebook = phonebook;
                    this.information.Profiles = profiles;
                    this.information.Sim = sim;
                    this.information.SmsHandler = smsHandler;
                    this.information.UssdPassThrough = ussdPassThrough;

                    string after = this.information.ToString();
                    changes |= L1MobileDeviceAccessChange.DeviceAdded;

                    this.logger.Log(TraceLevel.Info, DeviceHandler.DeviceIsChanged, "null", after);

                    return changes;
                }

                {
                    // Captured before any assignment so the log line pairs the old text with the
                    // new.
                    string before = this.information.ToString();

                    // Identity group: any one of these ten fields differing rewrites all ten and
                    // stamps IdentityChangeTicks. For example a new firmware version with
                    // everything else equal still raises DeviceIdentityChanged.
                    if ((this.information.DeviceInstanceId != deviceInstanceId)
                        || (this.information.DriverVersion != driverVersion)
                        || (this.information.ElevatedRightsForConnecting != elevatedRightsForConnecting)
                        || (this.information.ElevatedRightsForEnteringPuk != elevatedRightsForEnteringPuk)
                        || (this.information.FirmwareVersion != firmwareVersion)
                        || (this.information.FriendlyName != friendlyName) || (this.information.Imei != imei)
                        || (this.information.Manufacturer != manufacturer) || (this.information.Model != model)
                        || (this.information.SupportedRadioAccessPreferences != supportedRadioAccessPreferences))
                    {
                        this.information.DeviceInstanceId = deviceInstanceId;
                        this.information.DriverVersion = driverVersion;
                        this.information.ElevatedRightsForConnecting = elevatedRightsForConnecting;
                        this.information.ElevatedRightsForEnteringPuk = elevatedRightsForEnteringPuk;
                        this.information.FirmwareVersion = firmwareVersion;
                        this.information.FriendlyName = friendlyName;
                        this.information.Imei = imei;
                        this.information.Manufacturer = manufacturer;
                        this.information.Model = model;
                        this.information.SupportedRadioAccessPreferences = supportedRadioAccessPreferences;
                        this.information.IdentityChangeTicks = ticks;

                        changes |= L1MobileDeviceAccessChange.DeviceIdentityChanged;
                    }

                    // Operator selection mode and radio preference form the operator group.
                    if ((this.information.OperatorSelectionMode != operatorSelectionMode)
                        || (this.information.SelectedRadioAccessPreference != selectedRadioAccessPreference))
                    {
                        this.information.OperatorSelectionMode = operatorSelectionMode;
                        this.information.SelectedRadioAccessPreference = selectedRadioAccessPreference;
                        this.information.OperatorChangeTicks = ticks;

                        changes |= L1MobileDeviceAccessChange.DeviceOperatorChanged;
                    }

                    // Status has a group of its own, so a status change alone yields just
                    // DeviceStatusChanged and moves only StatusChangeTicks.
                    if (this.information.Status != status)
                    {
                        this.information.Status = status;
                        this.information.StatusChangeTicks = ticks;

                        changes |= L1MobileDeviceAccessChange.DeviceStatusChanged;
                    }

                    // Refreshed on every call but left out of the comparison, so a change in these
                    // references alone leaves changes at zero and writes no log line.
                    this.information.AtPassThrough = atPassThrough;
                    this.information.Network = network;
                    this.information.Phonebook = phonebook;
                    this.information.Profiles = profiles;
                    this.information.Sim = sim;
                    this.information.SmsHandler = smsHandler;
                    this.information.UssdPassThrough = ussdPassThrough;

                    // Logs only when at least one flag was raised; a call that finds everything
                    // equal returns zero silently.
                    if (changes != 0)
                    {
                        string after = this.information.ToString();
                        this.logger.Log(TraceLevel.Info, DeviceHandler.DeviceIsChanged, before, after);
                    }

                    return changes;
                }
            }
        }

        /// <summary>
        /// Format taking the before and after snapshot text; the text "null" is passed for the side
        /// that has no snapshot.
        /// </summary>
        private const string DeviceIsChanged = "SdkHandler.DeviceInfo is changed: {0} -> {1}";
        private const string NoCurrentDevice = "There is no current device, but event has arrived!";

        /// <summary>
        /// Created by the first GetObject call and never reset by this class.
        /// </summary>
        private static DeviceHandler singleton = null;
        private static readonly object singletonLock = new object();

        private readonly Logger logger;
        /// <summary>
        /// Null until a device is first seen, and set back to null when an update finds none.
        /// </summary>
        private MobileDeviceInfo information;
        private readonly object informationLock;


        /// <summary>
        /// Private so the instance comes only from GetObject; it starts with no snapshot, so the
        /// first update that finds a device reports DeviceAdded.
        /// </summary>
        private DeviceHandler()
        {
            this.logger = LoggerProvider.GetKnownLogger(KnownLoggerType.Operational, "JalnetiaClient");

            this.information = null;
            this.informationLock = new object();
        }
    }
}
