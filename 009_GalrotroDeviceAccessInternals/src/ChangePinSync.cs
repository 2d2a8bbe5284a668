/*
 * Runs a PIN change on one mobile device and blocks the caller until MbbManager reports completion
 * or the wait runs out. ChangePin subscribes to OnPINChangeComplete, starts the change, keeps the
 * returned request ID and polls the finished flag. The handler ignores events for other request
 * IDs, unsubscribes itself, and records success when the status maps to MBN_ERROR_NONE.
 */
using Galrotro.LogEngine;
using Galrotro.MbbManagement;
using System.Threading;
using Galrotro.DataAccessor;
using Galrotro.Base.Contracts;
using System.Diagnostics;
using Galrotro.Data;

namespace Galrotro.DeviceAccess.Internals
{
    class ChangePinSync
    {
        private readonly Logger logger;
        private MbbManager mbbManager;
        private MobileDevice device;
        private bool changePinFinished;
        private bool changePinSuccess;
        private ulong requestId;
        /// <summary>
        /// Together with waitMSecs this bounds the wait at about 50 polls of 100 ms, roughly five
        /// seconds.
        /// </summary>
        private readonly int waitCounts = 50;
        private readonly int waitMSecs = 100;

        internal ChangePinSync(MbbManager mbbManager, MobileDevice device)
        {
            this.logger = Logger.GetLogger(CommonStrings.ConnectionServicesLoggerName, CommonStrings.ConnectionServicesLoggerId);
            this.mbbManager = mbbManager;
            this.device = device;
        }
        internal bool ChangePin(string oldValue, string newValue)
        {
            logger.Log(TraceLevel.Verbose, "ChangePin");
            this.mbbManager.OnPINChangeComplete += new MbbManager.PINEventhandlerEx(this.mbbManager_OnPINChangeComplete);
            // Both flags are reset on each call so a result from an earlier change is not
            // returned; changePinSuccess stays false unless the matching completion sets it.
            this.changePinFinished = false;
            this.changePinSuccess = false;
            this.requestId =
                this.mbbManager.PINChange(oldValue, newValue, this.device.Id);
            int counter = 0;
            while (!this.changePinFinished && counter++ < this.waitCounts)
            {
                Thread.Sleep(this.waitMSecs);
            }
            if (counter >= this.waitCounts)
            {
                this.logger.Log(
                    TraceLevel.Warning,
                    "Change Pin timout after {0} msec",
                    counter * this.waitMSecs);
                // On timeout the handler is removed here, because the matching completion never
                // arrived to remove it.
                this.mbbManager.OnPINChangeComplete -= new MbbManager.PINEventhandlerEx(this.mbbManager_OnPINChangeComplete);

            }
            this.logger.Log(TraceLevel.Info, "Pin changed {0}", this.changePinSuccess);
            return this.changePinSuccess;
        }

        private void mbbManager_OnPINChangeComplete(object sender, MbbPINInfo pinInfo, IMbbEventExArgs eventExArgs)
        {
            if (this.requestId != eventExArgs.requestID)
            {
                return;
            }
            this.mbbManager.OnPINChangeComplete -= new MbbManager.PINEventhandlerEx(this.mbbManager_OnPINChangeComplete);
            changePinSuccess = false;
            MbnError mbnError = (MbnError)(eventExArgs.status);
            if (mbnError == MbnError.MBN_ERROR_NONE)
            {
                changePinSuccess = true;
            }
            changePinFinished = true;
        }
    }
}
