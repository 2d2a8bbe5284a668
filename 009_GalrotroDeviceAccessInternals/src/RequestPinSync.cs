/*
 * Passes a PIN enable or disable request for one device to an MbbManager, using the manager and
 * the device fixed at construction.
 */
using System;

using Galrotro.Base.Contracts;
using Galrotro.LogEngine;
using Galrotro.MbbManagement;
using Galrotro.DeviceAccess.Contracts;

namespace Galrotro.DeviceAccess.Internals
{
    internal class RequestPinSync
    {
        private readonly Logger logger;
        private MbbManager mbbManager;
        private MobileDevice device;
        private bool changePinFinished;
        private bool changePinSuccess;
        private UInt64 requestId;
        private readonly int waitCounts = 50;
        private readonly int waitMSecs = 100;

        internal RequestPinSync(MbbManager mbbManager, MobileDevice device)
        {
            logger = Logger.GetLogger(CommonStrings.ConnectionServicesLoggerName, CommonStrings.ConnectionServicesLoggerId);
            this.mbbManager = mbbManager;
            this.device = device;
        }

        /// <summary>
        /// enterPIN selects the call: true sends pinValue to PINEnable and false sends it to
        /// PINDisable, each with the stored device's Id. The method returns true once that call
        /// comes back.
        /// </summary>
        public bool RequestPin(string pinValue, bool enterPIN)
        {
            if (enterPIN)
                mbbManager.PINEnable(pinValue, device.Id);
            else
                mbbManager.PINDisable(pinValue, device.Id);

            return true;
        }
    }
}
