/*
 * Decides whether a USB device of one vendor ID is still in mass-storage mode and needs
 * converting, by listing device identifiers of a device class through SetupAPI and reading each
 * one's Service value from the registry. NeedsConversion drives the flow: it takes the subclass's
 * vendor ID and optional product ID, gets the present USBSTOR devices through LookupDevice and
 * FilterDevices, then asks GetMassStorConverted for the devices already converted. An override
 * returns that list, and conversion is needed when some mass-storage device has no match in it;
 * the base version returns null and sets a flag, so any present device requires conversion.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using Galrotro.LogEngine;
using Galrotro.Base.Win32;

namespace QUALALIA.ConnectionServices
{
    public abstract class MassStorConvCheck
    {
        /// <summary>
        /// One parsed device identifier. productId holds the "PID_" prefix plus its hex digits, and
        /// instanceId holds the text after the backslash that follows the product ID, cut at the
        /// last '&amp;'.
        /// </summary>
        protected struct MassStorageDeviceInfo
        {
            public string productId;
            public string instanceId;
        }

        protected const string ServiceModem = "Modem";
        protected const string UsbEnumerator = "USB";

        /// <summary>
        /// Service value that marks a device as still in mass-storage mode; FilterDevices compares
        /// it ignoring case.
        /// </summary>
        private const string ServiceUsbstor = "USBSTOR";
        private static Guid UsbstorGuid = new Guid(0x36FC9E60, 0xC465, 0x11CF, 0x80, 0x56, 0x44, 0x45, 0x53, 0x54, 0x00, 0x00);
        protected static Guid ModemGuid = new Guid(0x4D36E96D, 0xE325, 0x11CE, 0xBF, 0xC1, 0x08, 0x00, 0x2B, 0xE1, 0x03, 0x18);

        /// <summary>
        /// Only the base GetMassStorConverted sets this flag. Subclasses that override that method
        /// without calling the base leave it false, so their lists get compared instead.
        /// </summary>
        private bool convertWhenPresent;

        protected abstract string VendorId();

        protected static Logger LG { get { return ObraTo.logger; } }

        protected static void LogDevice(int printIndex, string productId, string instanceId)
        {
            LG.Log(TraceLevel.Info, printIndex + ".\t  "
                + productId + "\t "
                + instanceId);
        }

        /// <summary>
        /// Returns null when devices is null; otherwise it returns a list that may be empty. An
        /// identifier is kept only if it contains vendorId (case-insensitive substring), has an
        /// Enum registry key whose Service value equals serviceFilter ignoring case, contains
        /// "PID_", matches productId when one is given, and has a backslash after the product ID.
        /// Any failed test skips that identifier and does not fail the call.
        /// </summary>
        protected static List<MassStorageDeviceInfo> FilterDevices(List<string> devices,
            string serviceFilter, string vendorId, string productId)
        {
            if (devices == null)
            {
                return null;
            }

            List<MassStorageDeviceInfo> filteredDevices = new List<MassStorageDeviceInfo>();

            for (int i = 0; i < devices.Count; i++)
            {
                string deviceIdentifier = devices[i];
                if (-1 == deviceIdentifier.IndexOf(vendorId, StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }
                
                // The registry key under Enum is named by the identifier itself; if the key is
                // absent the open returns null and the device is skipped.
                Microsoft.Win32.RegistryKey keys = Microsoft.Win32.Registry.LocalMachine
                    .OpenSubKey(@"SYSTEM\CurrentControlSet\Enum\" + deviceIdentifier);
                if (keys == null)
                {
                    continue;
                }
                
                string serviceKeyValue = keys.GetValue("Service") as string;
                if (serviceKeyValue == null)
                {
                    continue;
                }

                if (String.Compare(serviceKeyValue, serviceFilter, true) != 0)
                {
                    continue;
                }

                // This search is case-sensitive, unlike the vendor match above, so a lower-case
                // "pid_" is not found.
                int productIdIndex = deviceIdentifier.IndexOf(@"PID_");
                if (productIdIndex < 0)
                {
                    continue;
                }
                
                // The counter starts at 3 and is incremented before each read, so the first
                // character examined is the one right after "PID_". For "PID_1001\..." the loop
                // accepts four hex digits and breaks on the backslash with the counter at 8, which
                // gives the substring "PID_1001".
                int actualProductIdLen = 3; // for the "PID_" prefix
                char nextChar;

                for (;; )
                {
                    actualProductIdLen++;

                    nextChar = deviceIdentifier[productIdIndex + actualProductIdLen];
                    if (Char.IsDigit(nextChar))
                    {
                        continue;
                    }

                    if ((nextChar >= 'A') && (nextChar <= 'F'))
                    {
                        continue;
                    }

                    if ((nextChar >= 'a') && (nextChar <= 'f'))
                    {
                        continue;
                    }
                    break;
                }
                
                string actualProductId = deviceIdentifier.Substring(productIdIndex, actualProductIdLen);

                if (productId != null)
                {
                    if (String.Compare(actualProductId, productId, true) != 0)
                    {
                        continue;
                    }
                }
                
                int instanceIdIndex = deviceIdentifier.IndexOf(@"\", productIdIndex);
                if (instanceIdIndex < 0)
                {
                    continue;
                }

                instanceIdIndex++;

                // The end is the last '&' in the whole identifier, or the string's end when no '&'
                // follows the instance start. Example: "USB\VID_1234&PID_1001\5&ab&0&1" yields the
                // instance ID "5&ab&0".
                int endIndex = deviceIdentifier.LastIndexOf(@"&");
                if ((endIndex < 0) || (endIndex < instanceIdIndex))
                {
                    endIndex = deviceIdentifier.Length;
                }

                int instanceIdLen = endIndex - instanceIdIndex;
                string instanceId = deviceIdentifier.Substring(instanceIdIndex, instanceIdLen);
                MassStorageDeviceInfo d;
                d.productId = actualProductId;
                d.instanceId = instanceId;
                filteredDevices.Add(d);
            }

            return filteredDevices;
        }

        /// <summary>
        /// Returns null when vendorId is null or the device query returns null. The PROFILE flag is
        /// always set and PRESENT is added only when presentOnly is true, so the subclass lookups
        /// that pass false are not limited to present devices. Every kept device is logged under
        /// logTitle.
        /// </summary>
        protected static List<MassStorageDeviceInfo> LookupDevice(Guid classGuid, bool presentOnly,
            string service, string vendorId, string productId, string logTitle)
        {
            if (vendorId == null)
                return null;

            SetupapiDll.Digcf flags = SetupapiDll.Digcf.PROFILE;

            if (presentOnly)
            {
                flags |= SetupapiDll.Digcf.PRESENT;
            }

            List<string> devices = SetupapiDll.CliSetupDiGetClassDevs(classGuid, UsbEnumerator, flags);
            int count = (devices != null) ? devices.Count : 0;

            List<MassStorageDeviceInfo> filteredDevices = FilterDevices(devices, service, vendorId, productId);
            count = (filteredDevices != null) ? filteredDevices.Count : 0;

            LG.Log(TraceLevel.Info, logTitle);

            for (int i = 0; i < count; i++)
            {
                LogDevice(i + 1, filteredDevices[i].productId, filteredDevices[i].instanceId);
            }

            return filteredDevices;
        }

        /// <summary>
        /// Null means no product filter; a subclass can return a "PID_" string to check just one
        /// product.
        /// </summary>
        protected virtual string ProductId()
        {
            return null;
        }

        private static List<MassStorageDeviceInfo> GetMassStorPresent(string vendorId, string productId)
        {
            return LookupDevice(UsbstorGuid, true, ServiceUsbstor, vendorId, productId, 
                "Present mass storage devices for " + vendorId + ":");
        }

        protected MassStorConvCheck()
        {
            convertWhenPresent = false;
        }

        /// <summary>
        /// Fallback for subclasses that have no list of converted devices. It records that any
        /// present device requires conversion and returns no list.
        /// </summary>
        protected virtual List<MassStorageDeviceInfo> GetMassStorConverted()
		{
			this.convertWhenPresent = true;
			return null;
		}

        /// <summary>
        /// Returns true as soon as one mass-storage device has no entry in convDevices with an
        /// equal product ID and instance ID (compared case-sensitively). For one vendor ID, two
        /// product IDs count as matched on the first inner pass, so they never force conversion
        /// while convDevices has any entry. An empty massStorDevices yields false.
        /// </summary>
        private static bool CompareDeviceLists(List<MassStorageDeviceInfo> massStorDevices, List<MassStorageDeviceInfo> convDevices, string vendorId)
        {
            bool isDifferent = false;

            for (int i = 0; i < massStorDevices.Count; i++)
            {
                bool found = false;

                string productId = massStorDevices[i].productId;
                string instanceId = massStorDevices[i].instanceId;

                for (int j = 0; j < convDevices.Count; j++)
                {
                    if ((String.Compare(productId, convDevices[j].productId) == 0) &&
                        (String.Compare(instanceId, convDevices[j].instanceId) == 0))
                    {
                        found = true;
                        break;
                    }
                    if (String.Compare(vendorId, @"VID_19D2") == 0)
                    {
                        //ZTE MF636 CDMA Special Case
                        if ((String.Compare(productId, @"PID_1001") == 0) || (String.Compare(productId, @"PID_1002") == 0))
                        {
                            found = true;
                            break;
                        }
                    }
                }

                if (!found)
                {
                    isDifferent = true;
                    break;
                }
            }

            return isDifferent;
        }

        /// <summary>
        /// Sets isPresent to whether any matching mass-storage device is present, and returns
        /// whether conversion is required; both are false when VendorId returns null.
        /// GetMassStorConverted runs only after the presence check, and it must run before the flag
        /// is read, because the base version sets the flag during that call.
        /// </summary>
        public bool NeedsConversion(out bool isPresent)
        {
            string vendorId = VendorId();

            if (vendorId == null)
            {
                isPresent = false;
                return false;
            }

            string productId = ProductId();
            List<MassStorageDeviceInfo> massStorDevices = GetMassStorPresent(vendorId, productId);

            isPresent = ((massStorDevices != null) && (massStorDevices.Count > 0)) ? true : false;
            if (!isPresent)
            {
                return false;
            }

            List<MassStorageDeviceInfo> convDevices = GetMassStorConverted();

            bool isRequired = (convertWhenPresent) ? isPresent : CompareDeviceLists(massStorDevices, convDevices, vendorId);

            if (isRequired)
            {
                LG.Log(TraceLevel.Info, "CONVERSION IS NECESSARY");
            }
            else
            {
                LG.Log(TraceLevel.Info, "CONVERSION IS NOT NEEDED");
            }

            return isRequired;
        }

    } // End of MassStorConvCheck class.

    public sealed class GalvorioConvCheck: MassStorConvCheck
    {
        protected sealed override string VendorId()
        {
            return VendorIdGalvorio;
        }

        protected sealed override List<MassStorageDeviceInfo> GetMassStorConverted()
        {
            return LookupDevice(HwdatacardGuid, false, ServiceHwdatacard, VendorIdGalvorio, 
                null, "All existing ports for " + VendorIdGalvorio + ":");
        }

        private static Guid HwdatacardGuid = new Guid(0x4D36E978, 0xE325, 0x11CE, 0xBF, 0xC1, 0x08, 0x00, 0x2B, 0xE1, 0x03, 0x18);
        private static string ServiceHwdatacard = @"HWDATACARD";
        private static string VendorIdGalvorio = @"VID_12D1";
    }

    /// <summary>
    /// Its converted devices are the modem-class devices with the Modem service. The product
    /// special case in CompareDeviceLists applies to this vendor ID.
    /// </summary>
    public sealed class ZteConvCheck : MassStorConvCheck
    {
        private const string VendorIdZte = @"VID_19D2";

        protected sealed override string VendorId()
        {
            return VendorIdZte;
        }

        protected sealed override List<MassStorageDeviceInfo> GetMassStorConverted()
        {
            return LookupDevice(ModemGuid, false, ServiceModem, VendorIdZte, null, 
                "All existing ports for " + VendorIdZte + ":");
        }
    }

    /// <summary>
    /// Only VendorId is overridden, so the base GetMassStorConverted applies and conversion is
    /// needed whenever a device of this vendor is present in mass-storage mode.
    /// </summary>
    public sealed class WelterexMc950dConvCheck : MassStorConvCheck
    {
        private const string VendorIdWelterex = @"VID_1410";

        protected sealed override string VendorId()
        {
            return VendorIdWelterex;
        }
    }

    public sealed class OptionZCDFlashbackConvCheck : MassStorConvCheck
    {
        private const string VendorIdOption = "VID_0AF0";
        private const string ProductIdOptionZCDFlashback = "PID_1000";

        protected sealed override string VendorId()
        {
            return VendorIdOption;
        }

        protected sealed override string ProductId()
        {
            return ProductIdOptionZCDFlashback;
        }
    }
}
