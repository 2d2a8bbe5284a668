/*
 * Turns the manager's asynchronous PIN change into a blocking call: it attaches a completion
 * handler, resets the shared result flags, starts the request for this device, waits, then returns
 * the success flag.
 */
using System.Diagnostics;

using Galrotro.Common;

using Galrotro.MbbManagement;

namespace Galrotro.DeviceAccess.Internals.MbnDeviceAccess
{
    class ChangePinSync : CallSyncBase
    {
        #region c'TOR

        internal ChangePinSync(MbbManager mbbManager, MbbMobileDevice device) : 
            base(mbbManager, device) 
        {
        }

        #endregion

        #region Public Methods

        internal bool ChangePin(string oldValue, string newValue)
        {
            logger.Log(TraceLevel.Verbose, "ChangePin");

            mbbManager.OnPINChangeComplete += new MbbManager.PINEventhandlerEx(mbbManager_OnAsyncPINCallComplete);

            // Reset before the request starts, so an earlier call's result is not read as this
            // one's.
            callFinished = false;
            callSuccess = false;

            requestId = mbbManager.PINChange(oldValue, newValue, device.Id);

            bool returnVal = WaitUntilFinished();

            // A true result is logged as a timeout, and the handler is detached here.
            if (returnVal == true)
            {
                logger.Log(TraceLevel.Warning, "ChangePin timout after {0} msec", waitCounts * waitMSecs);
                mbbManager.OnPINChangeComplete -= new MbbManager.PINEventhandlerEx(mbbManager_OnAsyncPINCallComplete);
            }

            logger.Log(TraceLevel.Info, "ChangePin success: {0}", callSuccess);
            return callSuccess;
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// A new delegate over the same method removes the handler ChangePin attached.
        /// </summary>
        protected override void UnregisterEvents()
        {
            mbbManager.OnPINChangeComplete -= new MbbManager.PINEventhandlerEx(mbbManager_OnAsyncPINCallComplete);
        }
        
        #endregion
    }
}
