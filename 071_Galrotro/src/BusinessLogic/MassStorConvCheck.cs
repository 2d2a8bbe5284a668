/*
 * Decides whether a vendor's USB stick still needs switching to modem mode, using the USB devices
 * the setup API reports. Subclasses supply a vendor id, optionally a product id, and optionally a
 * list of already converted devices from another device class. NeedsConversion gathers attached
 * USBSTOR devices, then either asks for conversion whenever one is present or matches each one
 * against the converted list by product id and instance id. FilterDevices parses the device
 * instance strings that LookupDevice gets from SetupapiDll.
 */
using System;
using System.Collections.Generic;
using Galrotro.Base.Win32;
using Microsoft.Win32;
using Galrotro.BusinessLogic;
using System.Diagnostics;

namespace Galrotro.BusinessLogic
{
    internal abstract class MassStorConvCheck
    {
        private static Guid UsbstorGuid = new Guid(0x36FC9E60, 0xC465, 0x11CF, 0x80, 0x56, 0x44, 0x45, 0x53, 0x54, 0x00, 0x00);

        private const string ServiceUsbstor = "USBSTOR";

        protected const string ServiceModem = "Modem";

        protected const string UsbEnumerator = "USB";

        protected static Guid ModemGuid = new Guid(0x4D36E96D, 0xE325, 0x11CE, 0xBF, 0xC1, 0x08, 0x00, 0x2B, 0xE1, 0x03, 0x18);

        /// <summary>
        /// Set only by the base GetMassStorConverted. Once true, every later NeedsConversion on
        /// this instance treats any present device as needing conversion.
        /// </summary>
        private bool convertWhenPresent;

        protected abstract string VendorId();

        protected struct MassStorageDeviceInfo
        {
            public string productId;
            public string instanceId;
        }



        /// <summary>
        /// Keeps instances whose id contains vendorId, whose Enum registry key has a Service value
        /// equal to serviceFilter, and whose PID equals productId, or any PID when productId is
        /// null; these comparisons ignore case. An instance without PID_, or without a backslash
        /// after it, is skipped. Returns null only for a null input list.
        /// </summary>
        protected static List<MassStorageDeviceInfo> FilterDevices(List<string> devices, string serviceFilter, string vendorId, string productId)
        {
            if (devices == null)
            {
                return null;
            }

            List<MassStorageDeviceInfo> infos = new List<MassStorageDeviceInfo>();

            for (int i = 0; i < devices.Count; i++)
            {
                String instance = devices[i];

                // The vendor match is a case-insensitive substring test anywhere in the instance
                // string.
                if (-1 != instance.IndexOf(vendorId, StringComparison.OrdinalIgnoreCase))
                {
                    // now we look into the instance, via its device entry
                    RegistryKey localKey = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Enum\" + instance);
                    if (localKey != null)
                    {
                        // check service name
                        string service = localKey.GetValue("Service") as string;
                        if (service != null)
                        {
                            if (String.Compare(service, serviceFilter, true) == 0)
                            {
                                MassStorageDeviceInfo info;

                                // find the pid
                                int pidIdx = instance.IndexOf("PID_");
                                if (pidIdx != -1)
                                {
                                    // pidLen starts at 3 and is incremented before each read, so
                                    // scanning begins right after PID_ and stops at the first
                                    // non-hex character. Example: in USB\VID_1234&PID_5678\9ABC it
                                    // stops at the backslash with pidLen 8, giving PID_5678.
                                    int pidLen = 3;
                                    while (true)
                                    {
                                        pidLen++;
                                        char c = instance[pidIdx + pidLen];
                                        if (!Char.IsDigit(c) && (c < 'A' || c > 'F') && (c < 'a' || c > 'f'))
                                        {
                                            break;
                                        }
                                    }
                                    String foundPid = instance.Substring(pidIdx, pidLen);
                                    if (productId == null || String.Compare(foundPid, productId, true) == 0)
                                    {

                                        // find the instance ID
                                        int instIdIdx = instance.IndexOf('\\', pidIdx);
                                        if (instIdIdx != -1)
                                        {
                                            instIdIdx++;
                                            int instIdLen;
                                            {
                                                int j;
                                                if (((j = instance.LastIndexOf('&')) == -1) || (j < instIdIdx))
                                                {
                                                    j = instance.Length;
                                                }
                                                instIdLen = j - instIdIdx;
                                            }
                                            string foundInstId = instance.Substring(instIdIdx, instIdLen);

                                            info.productId = foundPid;
                                            info.instanceId = foundInstId;

                                            infos.Add(info);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return infos;
        }

        /// <summary>
        /// Returns null when vendorId is null. Otherwise it lists USB-enumerated devices of
        /// classGuid from the current hardware profile, limited to attached devices only when
        /// presentOnly is set, filters them, and logs each match numbered from 1 with logVid as the
        /// label.
        /// </summary>
        protected static List<MassStorageDeviceInfo> LookupDevice(  Guid classGuid, bool presentOnly,
                                                                    string service, string vendorId, string productId,
                                                                    string logVid)
        {
            if (vendorId == null)
            {
                return null;
            }

            SetupapiDll.Digcf digcf = SetupapiDll.Digcf.DIGCF_PROFILE;
            if (presentOnly)
            {
                digcf |= SetupapiDll.Digcf.DIGCF_PRESENT;
            }
            // Converted-device lookups pass presentOnly false, so they also see devices installed
            // earlier that are not attached now.
            List<String> devices = SetupapiDll.CliSetupDiGetClassDevs(classGuid, UsbEnumerator, digcf);
            int deviceCount = (devices != null) ? devices.Count : 0;

            List<MassStorConvCheck.MassStorageDeviceInfo> massStorDevices 
                = MassStorConvCheck.FilterDevices(devices, service, vendorId, productId);
            deviceCount = (massStorDevices != null) ? massStorDevices.Count : 0;
            for (int i = 0; i < deviceCount; i++)
            {
                BusinessLogicLogger.LogMessage(TraceLevel.Info, " {0}. {1} {2}, {3}", 
                                (i + 1).ToString(), logVid,
                                massStorDevices[i].productId,
                                massStorDevices[i].instanceId);
            }

            return massStorDevices;
        }

        /// <summary>
        /// Null means that any product id of the vendor matches.
        /// </summary>
        protected virtual string ProductId()
        {
            return null;
        }



        /// <summary>
        /// Always searches attached devices of UsbstorGuid that are bound to the USBSTOR service.
        /// </summary>
        private static List<MassStorageDeviceInfo> GetMassStorPresent(string vendorId, string productId)
        {
            return MassStorConvCheck.LookupDevice(UsbstorGuid, true,
                                                                    ServiceUsbstor, vendorId, productId,
                                                                    vendorId);
        }



        protected MassStorConvCheck()
        {
            convertWhenPresent = false;
        }

        /// <summary>
        /// The base version has no converted list. It sets convertWhenPresent and returns null,
        /// which NeedsConversion reads as "convert whenever present". Overrides do not set the
        /// flag.
        /// </summary>
        protected virtual List<MassStorageDeviceInfo> GetMassStorConverted()
        {
            this.convertWhenPresent = true;
            return null;
        }

        /// <summary>
        /// Returns true as soon as one mass-storage entry has no converted entry with the same
        /// product id and instance id, compared ordinally and case-sensitively. For the two vendor
        /// ids tested below, a listed PID sets found and breaks out of the outer loop. That returns
        /// the current needConversion, which is still false because any earlier unmatched entry
        /// would already have ended the loop. Example: VID_19D2 with first entry PID_1001 returns
        /// false without looking at convDevices.
        /// </summary>
        private static bool CompareDeviceLists( List<MassStorageDeviceInfo> massStorDevices,
                                                List<MassStorageDeviceInfo> convDevices,
                                                string vendorId)
        {
            bool needConversion = false;
            for (int i = 0; i < massStorDevices.Count; i++)
            {
                bool found = false;
                string productId = massStorDevices[i].productId;
                string instanceId = massStorDevices[i].instanceId;
                BusinessLogicLogger.LogMessage(TraceLevel.Info, "Mass: productId=" + productId + ", instanceId=" + instanceId + ", vendorId=" + vendorId);

                if (String.Compare(vendorId, "VID_19D2") == 0)
                {
                    // ZTE operates in tricky way
                    if (String.Compare(productId, "PID_1001") == 0 || String.Compare(productId, "PID_1002") == 0 ||
                        String.Compare(productId, "PID_1171") == 0 || String.Compare(productId, "PID_1172") == 0 ||
                        String.Compare(productId, "PID_1013") == 0 || String.Compare(productId, "PID_1014") == 0
                        )
                    {
                        found = true;
                        break;
                    }
                }
                if (String.Compare(vendorId, "VID_12D1") == 0)
                {
                    // Galvorio operates in tricky way
                    if (String.Compare(productId, "PID_14AE") == 0 ||
                        String.Compare(productId, "PID_14AF") == 0 ||
                        String.Compare(productId, "PID_14C9") == 0 ||
                        String.Compare(productId, "PID_14CA") == 0
                        )
                    {
                        found = true;
                        break;
                    }
                }

                for (int j = 0; !found && j < convDevices.Count; j++)
                {
                    BusinessLogicLogger.LogMessage(TraceLevel.Info, "Conv: productId=" + convDevices[j].productId + ", instanceId=" + convDevices[j].instanceId);
                    if (   String.Compare(productId, convDevices[j].productId) == 0
                        && String.Compare(instanceId, convDevices[j].instanceId) == 0)
                    {
                        found = true;
                    }
                }
                if (!found)
                {
                    needConversion = true;
                    break;
                }
            }

            return needConversion;
        }



        /// <summary>
        /// isPresent is true only when at least one attached USBSTOR device of the vendor, and of
        /// the product if one is set, is found. When nothing is found the result is false and no
        /// converted list is fetched.
        /// </summary>
        public bool NeedsConversion(out bool isPresent)
        {
            String vendorId = this.VendorId();
            if (vendorId == null)
            {
                isPresent = false;
                return false;
            }
            String productId = this.ProductId();
            List<MassStorConvCheck.MassStorageDeviceInfo> massStorDevices = MassStorConvCheck.GetMassStorPresent(vendorId, productId);
            isPresent = (massStorDevices != null) && massStorDevices.Count > 0;
            if (!isPresent)
            {
                return false;
            }

            // This has to run before convertWhenPresent is read, because the base version sets
            // that flag as a side effect.
            List<MassStorageDeviceInfo> convDevices = this.GetMassStorConverted();
            
            bool needConversion;
            if (this.convertWhenPresent)
            {
                needConversion = isPresent;
            }
            else
            {
                needConversion = MassStorConvCheck.CompareDeviceLists(massStorDevices, convDevices, vendorId);
            }

            if (needConversion)
            {
                // The log line is prefixed with convertWhenPresent to show which rule made the
                // decision.
                BusinessLogicLogger.LogMessage(TraceLevel.Info, this.convertWhenPresent.ToString() + " CONVERSION IS NECESSARY");
            }
            else
            {
                BusinessLogicLogger.LogMessage(TraceLevel.Info, this.convertWhenPresent.ToString() + " CONVERSION IS NOT NEEDED");
            }

            return needConversion;
        }
    }


    /// <summary>
    /// Treats devices of HwdatacardGuid bound to HWDATACARD, attached or not, as the converted
    /// counterparts of its sticks.
    /// </summary>
    internal sealed class GalvorioConvCheck : MassStorConvCheck
    {
        private static Guid HwdatacardGuid = new Guid(0x4D36E978, 0xE325, 0x11CE, 0xBF, 0xC1, 0x08, 0x00, 0x2B, 0xE1, 0x03, 0x18);

        private static string ServiceHwdatacard = "HWDATACARD";

        private static string VendorIdGalvorio = "VID_12D1";




        protected sealed override string VendorId()
        {
            return GalvorioConvCheck.VendorIdGalvorio;
        }

        protected sealed override List<MassStorageDeviceInfo> GetMassStorConverted()
        {
            return MassStorConvCheck.LookupDevice(GalvorioConvCheck.HwdatacardGuid, false,
                                                                    ServiceHwdatacard, VendorIdGalvorio, null,
                                                                    VendorIdGalvorio);
        }
    }

    /// <summary>
    /// Looks for converted counterparts under ModemGuid bound to the Modem service, attached or
    /// not.
    /// </summary>
    internal sealed class ZteConvCheck : MassStorConvCheck
    {
        private const string VendorIdZte = "VID_19D2";




        protected sealed override string VendorId()
        {
            return ZteConvCheck.VendorIdZte;
        }

        protected sealed override List<MassStorageDeviceInfo> GetMassStorConverted()
        {
            return MassStorConvCheck.LookupDevice(MassStorConvCheck.ModemGuid, false,
                                                                    ServiceModem, VendorIdZte, null,
                                                                    VendorIdZte);
        }
    }

    /// <summary>
    /// Has no converted list, so every attached stick of this vendor needs conversion.
    /// </summary>
    internal sealed class WelterexMc950dConvCheck : MassStorConvCheck
    {
        private const string VendorIdWelterex = "VID_1410";




        protected sealed override string VendorId()
        {
            return WelterexMc950dConvCheck.VendorIdWelterex;
        }
    }

    /// <summary>
    /// Limits the check to one product id. Like WelterexMc950dConvCheck, it asks for conversion
    /// whenever that stick is present.
    /// </summary>
    internal sealed class OptionZCDFlashbackConvCheck : MassStorConvCheck
    {
        private const string VendorIdOption = "VID_0AF0";

        private const string ProductIdOptionZCDFlashback = "PID_1000";




        protected sealed override string VendorId()
        {
            return OptionZCDFlashbackConvCheck.VendorIdOption;
        }

        protected sealed override string ProductId()
        {
            return OptionZCDFlashbackConvCheck.ProductIdOptionZCDFlashback;
        }
    }
}
