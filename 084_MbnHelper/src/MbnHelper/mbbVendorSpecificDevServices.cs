/*
 * Lazily created singleton offering the same phonebook calls as the base device services class,
 * each of which only logs an info line and returns an empty or zero result.
 */
using System.Collections.Generic;
using System.Diagnostics;
using MbnApi;

namespace MbnHelper
{
    // This class is currently stubbed until we have access to a driver with the Vendor Specific Device Service
    internal class mbbVendorSpecificDevServices
    {
        private static readonly object singletonLock = new object();
        private static mbbVendorSpecificDevServices singleton = null;

        public static mbbVendorSpecificDevServices GetObject()
        {
            lock (singletonLock)
            {
                // if the singleton hasn't been created yet,
                // then create it
                if (singleton == null)
                {
                    singleton = new mbbVendorSpecificDevServices();
                }

                return singleton;
            }
        }

        /// <summary>
        /// Always hands back an empty list and false; MbbDevServicesManager.InitVendSpecDevServ
        /// reacts only to exceptions, so it still records no services and selects the vendor
        /// channel.
        /// </summary>
        internal bool Init(string deviceId, out IList<MBN_DEVICE_SERVICE> availableVendSpecDevServices)
        {
            availableVendSpecDevServices = new List<MBN_DEVICE_SERVICE>();
            return false;
        }

        internal string WritePhonebookEntries(string deviceId, List<PbEntry> entries)
        {
            MbnHelperLogger.Log(TraceLevel.Info, "VendorSpecific WritePhonebookEntries not yet implemented!");
            return string.Empty;
        }

        /// <summary>
        /// MbbDevServicesManager.ReadPhonebook casts this 0 to int and returns it.
        /// </summary>
        internal uint ReadPhonebook(string deviceId)
        {
            MbnHelperLogger.Log(TraceLevel.Info, "VendorSpecific ReadPhonebook not yet implemented!");
            return 0;
        }

        /// <summary>
        /// Like the write call, the empty string returned here is dropped by MbbDevServicesManager.
        /// </summary>
        internal string DeletePhonebookEntries(string deviceId, List<PbEntry> entries)
        {
            MbnHelperLogger.Log(TraceLevel.Info, "VendorSpecific DeletePhonebookEntries not yet implemented!");
            return string.Empty;
        }
    }
}
