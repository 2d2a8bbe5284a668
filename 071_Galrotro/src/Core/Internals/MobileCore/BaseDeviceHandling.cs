/*
 * Static helpers over the mobile device list held in the settings profile: reading the current
 * device and the device list, deriving the stored encrypted PIN from the plaintext one, persisting
 * the keep-disabled flag, and an initial pass that decrypts stored PINs. The properties that touch
 * the profile's device collection dereference the profile directly, so callers check ProfileExists
 * first. UpdateEncryptedPinCode only changes the device object and reports whether it did.
 * SetKeepDisabledInCurrentDevice and InitialPinCodeImport call MisaliaSettings.Save themselves,
 * and only when something changed.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

using Galrotro.Common;
using Galrotro.Data;
using Galrotro.DataAccessor;
using Galrotro.LogEngine;

namespace Galrotro.Core.Internals.MobileCore
{
    // --------------------------------------------------------
    internal static class BaseDeviceHandling
    {
        private static readonly Logger logger = LoggerProvider.GetKnownLogger(KnownLoggerType.MISALIA, "MOBILE");

        #region [Mobile-Devices]
        // ---------------------------------------------------
        internal static bool ProfileExists
        {
            get
            {
                return (MisaliaSettings.Profile != null);
            }
        }

        // ---------------------------------------------------
        internal static bool MobileDevicesExist
        {
            get
            {
                // Assumes the profile is non-null; check ProfileExists first.
                return (MisaliaSettings.Profile.Wans != null);
            }
        }

        // ---------------------------------------------------
        internal static int NumberOfMobileDevices
        {
            get
            {
                // Requires both the profile and its device collection to be non-null.
                return MisaliaSettings.Profile.Wans.Count;
            }
        }

        // ---------------------------------------------------
        internal static WanDevice CurrentalvoZoDevice
        {
            get
            {
                return MisaliaSettings.Profile.Wans.Current;
            }
        }

        // ---------------------------------------------------
        internal static void GetalvoZoDevices(bool cloned, IList<WanDevice> devices)
        {
            // The target list is cleared first, so when the profile has no device collection, or
            // the clone comes back null, the caller gets an empty list rather than stale entries.
            // With cloned true the devices come from ReadCloned instead of the live collection.
            if (devices == null)
            {
                throw new ArgumentNullException("devices");
            }
            devices.Clear();

            WanDevices profileDevices = MisaliaSettings.Profile.Wans;
            if (profileDevices == null)
            {
                return;
            }
            if (cloned)
            {
                profileDevices = profileDevices.ReadCloned();
                if (profileDevices == null)
                {
                    return;
                }
            }

            profileDevices.GetDevices(devices);
        }
        #endregion [Mobile-Devices]

        #region [PIN]
        // -------------------------------------------------------
        internal static bool UpdateEncryptedPinCode(WanDevice mobileDevice, bool savingPinIsAllowed)
        {
            // Derives the stored PinCode from the plaintext InternalPinCode and returns true only
            // when the stored value changed; it does not save settings itself. The stored value
            // becomes empty if saving is not allowed, the device's SavePin is off, the plaintext
            // is empty, or encryption throws. Example: SavePin false and a stored PinCode that is
            // not empty gives an empty PinCode and a return of true.
            string encryptedPin = mobileDevice.InternalPinCode;
            if (!savingPinIsAllowed || !mobileDevice.SavePin || String.IsNullOrEmpty(encryptedPin))
            {
                encryptedPin = String.Empty;
            }
            else
            {
                try
                {
                    encryptedPin = ProtectionHandler.TryEncrypt(encryptedPin);
                }
                catch (Exception exp)
                {
                    logger.Log(TraceLevel.Error, exp);
                    encryptedPin = String.Empty;
                }
            }
            bool settingsChanged = false;
            // Comparing against the existing value means an unchanged PIN reports false, so
            // callers skip a needless save.
            if (mobileDevice.PinCode != encryptedPin)
            {
                logger.Log(TraceLevel.Info, "BaseDeviceHandling.mobileDevice.PinCode is changed");

                mobileDevice.PinCode = encryptedPin;
                settingsChanged = true;
            }
            return settingsChanged;
        }
        #endregion [PIN]

        #region [KeepDisabled]
        // ------------------------------------------------------
        internal static void SetKeepDisabledInCurrentDevice(String functionName, bool setKeepDisabledOption, bool deviceShouldBeEnabled)
        {
            // Does nothing unless setKeepDisabledOption is set. KeepDisabled is stored as the
            // inverse of deviceShouldBeEnabled: passing true with KeepDisabled currently true sets
            // it to false and saves; passing a value that already matches causes no save.
            if (!setKeepDisabledOption)
            {
                return;
            }

            WanDevice currentalvoZoDevice = CurrentalvoZoDevice;
            if (currentalvoZoDevice == null)
            {
                logger.Log(TraceLevel.Warning, "{0}: There is no current device.", functionName);

                return;
            }

            bool settingsChanged = false;
            bool keepDeviceDisabled = !deviceShouldBeEnabled;
            if (currentalvoZoDevice.KeepDisabled != keepDeviceDisabled)
            {
                const TraceLevel traceLevel = TraceLevel.Info;
                logger.Log(traceLevel, "BaseDeviceHandling.currentalvoZoDevice.KeepDisabled is changed: {0} -> {1}", currentalvoZoDevice.KeepDisabled.ToString(), keepDeviceDisabled.ToString());

                currentalvoZoDevice.KeepDisabled = keepDeviceDisabled;
                settingsChanged = true;
            }

            if (!settingsChanged)
            {
                return;
            }

            MisaliaSettings.Save();
        }
        #endregion

        // ------------------------------------------------------
        internal static void InitialPinCodeImport(bool savingPinIsAllowed)
        {
            // Reads the live collection, not a clone, so the decrypted PIN is written back to the
            // actual profile devices.
            List<WanDevice> allDevices = new List<WanDevice>();
            GetalvoZoDevices(false, allDevices);

            foreach (WanDevice mobileDevice in allDevices)
            {
                try
                {
                    // Null entries are skipped; an exception for one device is logged and the loop
                    // moves on to the next.
                    if (mobileDevice == null)
                    {
                        continue;
                    }

                    string encryptedPin = mobileDevice.PinCode;
                    string passwordValue = String.Empty;
                    if (!String.IsNullOrEmpty(encryptedPin))
                    {
                        try
                        {
                            // A failed decryption leaves the plaintext empty;
                            // UpdateEncryptedPinCode then clears a stored PinCode that was not
                            // empty, which counts as a change and triggers a save.
                            passwordValue = ProtectionHandler.TryDecrypt(encryptedPin);
                        }
                        catch (Exception exp)
                        {
                            logger.Log(TraceLevel.Error, exp);
                            passwordValue = String.Empty;
                        }
                    }
                    mobileDevice.InternalPinCode = passwordValue;
                    bool savePinValuesDecrypted = UpdateEncryptedPinCode(mobileDevice, savingPinIsAllowed);
                    // Settings are saved once per device whose stored PIN changed, not once at the
                    // end.
                    if (savePinValuesDecrypted)
                    {
                        MisaliaSettings.Save();
                    }
                }
                catch (Exception exp)
                {
                    logger.Log(TraceLevel.Error, exp);
                }
            }
        }
    }
}
