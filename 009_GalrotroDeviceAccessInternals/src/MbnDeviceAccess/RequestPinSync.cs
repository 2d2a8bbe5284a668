/*
 * Enables or disables the device PIN and blocks until the matching completion event arrives, the
 * device already reports the requested PIN mode, or the wait times out.
 */
using System.Diagnostics;
using Galrotro.LogEngine;
using Galrotro.MbbManagement;

namespace Galrotro.DeviceAccess.Internals.MbnDeviceAccess
{
    internal class RequestPinSync : CallSyncBase
    {
        bool enable;

        internal RequestPinSync(MbbManager mbbManager, MbbMobileDevice device) : base(mbbManager, device)
        {
            // Longer wait than the base: 100 × 200 ms allows up to 20000 ms.
            waitCounts = 100;
            waitMSecs = 200;
        }

        public bool RequestPin(string pinValue, bool enterPIN)
        {
            logger.Log(TraceLevel.Verbose, "RequestPin {0}", enterPIN);
            callFinished = false;
            // Remembered so DoCheckFinished knows which PIN mode counts as done.
            enable = enterPIN;

            if (enterPIN)
            {
                // The handler is attached before the request is issued, and requestId is stored
                // from the call's return value.
                mbbManager.OnPINEnableComplete += new MbbManager.PINEventhandlerEx(mbbManager_OnAsyncPINCallComplete);
                requestId = mbbManager.PINEnable(pinValue, device.Id);
            }
            else
            {
                mbbManager.OnPINDisableComplete += new MbbManager.PINEventhandlerEx(mbbManager_OnAsyncPINCallComplete);

                requestId = mbbManager.PINDisable(pinValue, device.Id);
            }

            bool timeout = WaitUntilFinished();
            if (timeout)
            {
                logger.Log(TraceLevel.Warning, "RequestPin timout after {0} msec", waitCounts * waitMSecs);
                // On timeout the handler would otherwise stay attached, because only a matching
                // completion detaches it.
                UnregisterEvents();
            }
            logger.Log(TraceLevel.Info, "RequestPin success: {0}", callSuccess);
            return callSuccess;
        }

        /// <summary>
        /// Treats the call as finished either when the completion arrived or when the device's PIN
        /// mode already equals the requested one. The mode check is skipped while the device, its
        /// MbbDevice or Pin is null.
        /// </summary>
        protected override bool DoCheckFinished()
        {
            bool result = false;

            if (callFinished) return true;

            if (device != null && device.MbbDevice != null && device.MbbDevice.Pin != null)
            {
                if (enable) result = device.MbbDevice.Pin.PinMode == MbbPinMode.Enabled;
                else result = device.MbbDevice.Pin.PinMode == MbbPinMode.Disabled;
            }

            return result;
        }

        protected override void UnregisterEvents()
        {
            // Both events are cleared whichever one was used. A new delegate with the same target
            // and method compares equal to the one added.
            mbbManager.OnPINEnableComplete -= new MbbManager.PINEventhandlerEx(mbbManager_OnAsyncPINCallComplete);
            mbbManager.OnPINDisableComplete -= new MbbManager.PINEventhandlerEx(mbbManager_OnAsyncPINCallComplete);
        }
    }
}
