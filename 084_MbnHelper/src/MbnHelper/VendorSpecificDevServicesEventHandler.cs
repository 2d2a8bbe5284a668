/*
 * Receives vendor-specific notifications and set completions from the mobile broadband API, logs
 * each with only the length of its data, and wraps the inputs in an MbnVendorSpecificEventArgs.
 * One instance is created lazily under a lock, and its constructor fetches the mbbDeviceServices
 * and DevServCallsManager singletons, so the first GetObject call also creates those. Each handler
 * catches any exception and logs it at error level rather than letting it reach the caller.
 */
using System;
using System.Diagnostics;
using MbnApi;

namespace MbnHelper
{
    // This class is currently stubbed until we have access to a driver with the Vendor Specific Device Service
    internal class VendorSpecificDevServicesEventHandler : IMbnVendorSpecificEvents
    {
        private const string NullString = "[NULL]";
        private static readonly object singletonLock = new object();
        private static VendorSpecificDevServicesEventHandler singleton = null;

        private mbbDeviceServices mbbDevServ;
        private DevServCallsManager callsManager;

        private VendorSpecificDevServicesEventHandler()
        {
            this.mbbDevServ = mbbDeviceServices.GetObject();
            this.callsManager = DevServCallsManager.GetObject();
        }

        /// <summary>
        /// The lock stops two threads making the first call at once from building two instances;
        /// later calls return the stored one.
        /// </summary>
        public static VendorSpecificDevServicesEventHandler GetObject()
        {
            lock (singletonLock)
            {
                // if the singleton hasn't been created yet,
                // then create it
                if (singleton == null)
                {
                    singleton = new VendorSpecificDevServicesEventHandler();
                }

                return singleton;
            }
        }

        #region IMbnVendorSpecificEvents Members

        internal event Action<MbnVendorSpecificEventArgs> MbnVendorSpecificEvent;

        public void OnEventNotification(IMbnVendorSpecificOperation vendorOperation, Array vendorSpecificData)
        {
            try
            {
                MbnHelperLogger.Log(TraceLevel.Info, "INC:OnEventNotification:vendorOperation;vendorSpecificData=" + ToString(vendorSpecificData));
                MbnVendorSpecificEventArgs args = new MbnVendorSpecificEventArgs(MbnVendorSpecificEventType.OnEventNotification, vendorOperation, vendorSpecificData, null);
            }
            catch (Exception ex)
            {
                MbnHelperLogger.Log(TraceLevel.Error, ex.ToString());
            }
        }

        public void OnSetVendorSpecificComplete(IMbnVendorSpecificOperation vendorOperation, Array vendorSpecificData, uint requestID)
        {
            try
            {
                MbnHelperLogger.Log(TraceLevel.Info, "INC:OnSetVendorSpecificComplete:vendorOperation;vendorSpecificData=" + ToString(vendorSpecificData) + ";reqID=" + requestID);
                // The request ID is wrapped together with 0 in MbbEventExArgs, unlike
                // OnEventNotification, which passes null in that place.
                MbnVendorSpecificEventArgs args = new MbnVendorSpecificEventArgs(MbnVendorSpecificEventType.OnSetVendorSpecificComplete, vendorOperation, vendorSpecificData, new MbbEventExArgs(requestID, 0));
            }
            catch (Exception ex)
            {
                MbnHelperLogger.Log(TraceLevel.Error, ex.ToString());
            }
        }

        #endregion

        #region Local Support Functions

        /// <summary>
        /// Returns "[NULL]" for a null array, otherwise only the element count, e.g. a 12-byte
        /// buffer gives "[Length=12]"; the buffer contents are never logged.
        /// </summary>
        private static string ToString(Array api)
        {
            if (api == null)
            {
                return NullString;
            }

            string s = string.Format("[Length={0}]", api.Length);
            return s;
        }
        #endregion
    }
}
