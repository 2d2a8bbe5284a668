using System;
using System.Collections.Generic;
using System.Diagnostics;
using Galrotro.Common;
using Galrotro.Data;
using Galrotro.DeviceAccess.Contracts;
using Galrotro.LogEngine;

namespace Galrotro.Core.Internals.MobileCore
{
    /// <summary>
    /// Changes the stored options of one core device and converts the core devices into the
    /// profile's WanDevice entries. The setters return true only when a value really changed, so
    /// the caller writes the profile list only then.
    /// </summary>
    internal static class CoreDeviceHandling
    {
        private static readonly Logger logger = LoggerProvider.GetKnownLogger(KnownLoggerType.Core, "MOBILE");

        internal static bool SetSelectedRatPreference(CoreDevice device, PreferredWanConnection ratPreference)
        {
            if (device == null || device.SelectedRatPreference == ratPreference)
            {
                return false;
            }

            logger.Log(TraceLevel.Info, "CoreDeviceHandling: SelectedRatPreference {0} -> {1}", device.SelectedRatPreference, ratPreference);
            device.SelectedRatPreference = ratPreference;
            return true;
        }

        internal static bool SetLastUserActionWasDisabling(CoreDevice device, bool lastUserActionWasDisabling)
        {
            if (device == null || device.LastUserActionWasDisabling == lastUserActionWasDisabling)
            {
                return false;
            }

            logger.Log(TraceLevel.Info, "CoreDeviceHandling: LastUserActionWasDisabling {0} -> {1}", device.LastUserActionWasDisabling, lastUserActionWasDisabling);
            device.LastUserActionWasDisabling = lastUserActionWasDisabling;
            return true;
        }

        internal static bool SetShouldBeEnabledAfterStartOption(CoreDevice device, bool shouldBeEnabledAfterStart)
        {
            if (device == null || device.ShouldBeEnabledAfterStart == shouldBeEnabledAfterStart)
            {
                return false;
            }

            logger.Log(TraceLevel.Info, "CoreDeviceHandling: ShouldBeEnabledAfterStart {0} -> {1}", device.ShouldBeEnabledAfterStart, shouldBeEnabledAfterStart);
            device.ShouldBeEnabledAfterStart = shouldBeEnabledAfterStart;
            return true;
        }

        internal static bool SetShouldBeDisabledBeforeExitOption(CoreDevice device, bool shouldBeDisabledBeforeExit)
        {
            if (device == null || device.ShouldBeDisabledBeforeExit == shouldBeDisabledBeforeExit)
            {
                return false;
            }

            logger.Log(TraceLevel.Info, "CoreDeviceHandling: ShouldBeDisabledBeforeExit {0} -> {1}", device.ShouldBeDisabledBeforeExit, shouldBeDisabledBeforeExit);
            device.ShouldBeDisabledBeforeExit = shouldBeDisabledBeforeExit;
            return true;
        }

        internal static bool SetPinShouldBeSavedOption(CoreDevice device, bool pinShouldBeSaved)
        {
            if (device == null || device.PinShouldBeSaved == pinShouldBeSaved)
            {
                return false;
            }

            logger.Log(TraceLevel.Info, "CoreDeviceHandling: PinShouldBeSaved {0} -> {1}", device.PinShouldBeSaved, pinShouldBeSaved);
            device.PinShouldBeSaved = pinShouldBeSaved;
            return true;
        }

        /// <summary>
        /// Keeps the PIN the user entered (in plain text, for the session only) and, when asked,
        /// the option whether it is saved.
        /// </summary>
        internal static bool SetDecryptedPinCode(CoreDevice device, string pin, bool setPinShouldBeSavedOption, bool pinShouldBeSaved)
        {
            if (device == null)
            {
                return false;
            }

            if (pin == null)
            {
                pin = string.Empty;
            }

            bool changed = false;
            if (device.DecryptedPinCode != pin)
            {
                logger.Log(TraceLevel.Info, "CoreDeviceHandling: DecryptedPinCode is changed");
                device.DecryptedPinCode = pin;
                changed = true;
            }

            if (setPinShouldBeSavedOption && SetPinShouldBeSavedOption(device, pinShouldBeSaved))
            {
                changed = true;
            }

            return changed;
        }

        /// <summary>
        /// The encrypted PIN is what the profile stores: empty when saving is not allowed, not
        /// wanted or there is no PIN, so an earlier saved PIN is wiped.
        /// </summary>
        internal static bool UpdateEncryptedPinCode(CoreDevice device, bool savingPinIsAllowed)
        {
            if (device == null)
            {
                return false;
            }

            string encryptedPin = device.DecryptedPinCode;
            if (!savingPinIsAllowed || !device.PinShouldBeSaved || string.IsNullOrEmpty(encryptedPin))
            {
                encryptedPin = string.Empty;
            }
            else
            {
                try
                {
                    encryptedPin = ProtectionHandler.TryEncrypt(encryptedPin);
                }
                catch (Exception ex)
                {
                    logger.Log(TraceLevel.Error, ex);
                    // no plain PIN is written in place of one that cannot be encrypted
                    encryptedPin = string.Empty;
                }
            }

            if (device.EncryptedPinCode == encryptedPin)
            {
                return false;
            }

            logger.Log(TraceLevel.Info, "CoreDeviceHandling: EncryptedPinCode is changed");
            device.EncryptedPinCode = encryptedPin;
            return true;
        }

        /// <summary>
        /// Fills each core device's own BaseDevice and returns them in the order of the core
        /// devices; the selected one is flagged current.
        /// </summary>
        internal static List<WanDevice> ConvertCoreDevicesIntoBaseDevices(IList<CoreDevice> coreDevices, bool deviceExists, CoreDevice selectedDevice)
        {
            var baseDevices = new List<WanDevice>();
            foreach (CoreDevice coreDevice in coreDevices)
            {
                WanDevice baseDevice = coreDevice.BaseDevice;
                CopyIntoBaseDevice(coreDevice, baseDevice);
                baseDevice.IsCurrent = deviceExists && ReferenceEquals(coreDevice, selectedDevice);
                baseDevices.Add(baseDevice);
            }

            return baseDevices;
        }

        /// <summary>
        /// Hands out new WanDevice objects (nothing the core keeps), with the activity of the
        /// selected device taken from the device status.
        /// </summary>
        internal static void ConvertCoreDevicesIntoRemotingDevices(IList<CoreDevice> coreDevices, bool deviceExists, CoreDevice selectedDevice, bool deviceIsActive, L1DeviceStatus deviceStatus, IList<WanDevice> remotingDevices)
        {
            remotingDevices.Clear();
            foreach (CoreDevice coreDevice in coreDevices)
            {
                var remotingDevice = new WanDevice();
                CopyIntoBaseDevice(coreDevice, remotingDevice);
                remotingDevice.IsCurrent = deviceExists && ReferenceEquals(coreDevice, selectedDevice);
                if (remotingDevice.IsCurrent)
                {
                    remotingDevice.ActivityStatus = deviceIsActive ? ActivityMode.Active : ToActivityMode(deviceStatus);
                }
                else
                {
                    remotingDevice.ActivityStatus = coreDevice.IsPresent ? ActivityMode.Unknown : ActivityMode.NoDevice;
                }

                remotingDevices.Add(remotingDevice);
            }
        }

        private static ActivityMode ToActivityMode(L1DeviceStatus deviceStatus)
        {
            switch (deviceStatus)
            {
                case L1DeviceStatus.Active:
                    return ActivityMode.Active;
                case L1DeviceStatus.HwDisabled:
                    return ActivityMode.HwDisabled;
                case L1DeviceStatus.SwDisabled:
                    return ActivityMode.SwDisabled;
                default:
                    return ActivityMode.Unknown;
            }
        }

        /// <summary>
        /// The reverse of SdkAndDeviceCore.InitialDeviceImport's reading of a profile entry.
        /// </summary>
        private static void CopyIntoBaseDevice(CoreDevice coreDevice, WanDevice baseDevice)
        {
            baseDevice.Id = coreDevice.UniqueId;
            baseDevice.HardwareID = coreDevice.ParentInstanceId ?? string.Empty;
            baseDevice.IMEI = coreDevice.Imei ?? string.Empty;
            baseDevice.Name = coreDevice.Name ?? string.Empty;
            baseDevice.Model = coreDevice.Model ?? string.Empty;
            baseDevice.Manufacturer = coreDevice.Manufacturer ?? string.Empty;
            baseDevice.DriverVersion = coreDevice.DriverVersion ?? string.Empty;
            baseDevice.FirmwareVersion = coreDevice.FirmwareVersion ?? string.Empty;
            baseDevice.Connectivity = coreDevice.Connectivity;
            baseDevice.Type = coreDevice.Type;
            baseDevice.PinCode = coreDevice.EncryptedPinCode ?? string.Empty;
            baseDevice.SavePin = coreDevice.PinShouldBeSaved;
            baseDevice.EnableOnStart = coreDevice.ShouldBeEnabledAfterStart;
            baseDevice.DisableOnExit = coreDevice.ShouldBeDisabledBeforeExit;
            baseDevice.KeepDisabled = coreDevice.LastUserActionWasDisabling;
            baseDevice.SuppConnPrefs = coreDevice.SupportedRatPreferences;
            baseDevice.PreferredConnection = coreDevice.SelectedRatPreference;
        }
    }
}
