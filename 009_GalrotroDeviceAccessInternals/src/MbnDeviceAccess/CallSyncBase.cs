/*
 * Turns an asynchronous mobile-broadband call into a blocking one. A subclass subscribes the
 * completion handler, issues the request, stores its requestId and then calls WaitUntilFinished.
 * The handler ignores completions for other request ids, detaches the subclass's events and
 * records the result through Check4Success, whose setting of callFinished ends the wait.
 */
using System.Diagnostics;
using Galrotro.LogEngine;
using Galrotro.MbbManagement;
using Galrotro.Platform;

namespace Galrotro.DeviceAccess.Internals.MbnDeviceAccess
{
    internal abstract class CallSyncBase
    {
        protected readonly Logger logger;
        protected MbbManager mbbManager;
        protected MbbMobileDevice device; 
        protected bool callFinished;
        protected bool callSuccess;
        protected ulong requestId;
        private CheckFinished check;
        protected int waitCounts = 50;
        protected int waitMSecs = 100;

        delegate bool CheckFinished();
        protected abstract void UnregisterEvents();

        protected CallSyncBase(MbbManager mbbManager, MbbMobileDevice device)
        {
            logger = LoggerProvider.GetKnownLogger(KnownLoggerType.DeviceAccess);
            this.mbbManager = mbbManager;
            this.device = device;
            // Bound once here; DoCheckFinished is virtual, so the wait loop calls a subclass
            // override.
            this.check = new CheckFinished(DoCheckFinished);
        }

        protected virtual bool DoCheckFinished()
        {
            return callFinished;
        }

        /// <summary>
        /// Returns true on timeout. With the defaults that is after 50 sleeps of 100 ms, about 5 s.
        /// DoEvents processes queued window messages during each pause.
        /// </summary>
        protected bool WaitUntilFinished()
        {
            int i = 0;
            while (!check() && i++ < waitCounts)
            {
                System.Threading.Thread.Sleep(waitMSecs);
                System.Windows.Forms.Application.DoEvents();
            }
            return i >= waitCounts;
        }

        protected void Check4Success(IMbbEventExArgs eventExArgs)
        {
            callSuccess = false;
            MbnError error = (MbnError)eventExArgs.Status;
            logger.Log(TraceLevel.Verbose, "Check4Success {0}", error);
            if (error == MbnError.E_MBN_OK)
                callSuccess = true;

            // Set last, so the wait loop cannot see the call as finished before callSuccess holds
            // its final value.
            callFinished = true;
        }

        protected void mbbManager_OnAsyncPINCallComplete(object sender, MbbPinInfo pinInfo, IMbbEventExArgs eventExArgs)
        {
            if (requestId != eventExArgs.RequestId) return;
            logger.Log(TraceLevel.Verbose, "OnPinCallComplete");
            UnregisterEvents();
            Check4Success(eventExArgs);
        }

    }
}
