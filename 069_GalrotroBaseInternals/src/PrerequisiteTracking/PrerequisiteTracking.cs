/*
 * Watches the WLAN service's status on a background thread and raises WlanServiceStatusChanged
 * when it changes. The constructor reads the initial status and starts a thread that wakes every
 * TrackingInterval milliseconds. The thread polls only between Start and Stop, which just flip
 * performTracking. The status is kept under informationLock so that WlanServiceStatus and the poll
 * see one value. If the service controller cannot be created or queried, the thread is not started
 * and the status stays as the catch leaves it.
 */
using System;
using System.Diagnostics;
using System.ServiceProcess;
using System.Threading;
using Galrotro.Base.Contracts;
using Galrotro.LogEngine;

namespace Galrotro.Base.Internals.PrerequisiteTracking
{
    internal class PrerequisiteTracking : IL0PrerequisiteTracking
    {
        /// <summary>
        /// In milliseconds: while tracking is on, a status change is noticed at most about five
        /// seconds after it happens.
        /// </summary>
        private const int TrackingInterval = 5000;

        private readonly IL0DelegateHandler delegateHandler;

        private readonly Logger logger;
        private readonly object informationLock;
        private readonly ServiceController wlanService;

        private readonly Thread trackingThread;
        private bool performTracking;

        private ServiceControllerStatus wlanServiceStatus;

        internal void Start()
        {
            performTracking = true;
        }

        internal void Stop()
        {
            performTracking = false;
        }

        public ServiceControllerStatus WlanServiceStatus
        {
            get
            {
                lock (informationLock)
                {
                    return wlanServiceStatus;
                }
            }
        }

        public event Action WlanServiceStatusChanged;

        private void PerformUpdate()
        {
            try
            {
                if (wlanService == null)
                {
                    // the service was not found on the device
                    return;
                }

                // reload the service
                wlanService.Refresh();

                var newServiceStatus = wlanService.Status;

                // Compare and store happen under the lock, so each observed change is logged and
                // announced once. For example, Stopped then StartPending then Running, seen on
                // separate polls, gives two events, while a change and change back between two
                // polls gives none.
                lock (informationLock)
                {
                    if (wlanServiceStatus == newServiceStatus)
                    {
                        // nothing changed
                        return;
                    }

                    logger.Log(TraceLevel.Info, "WLAN service status change: {0}->{1}", wlanServiceStatus,
                               newServiceStatus);

                    wlanServiceStatus = newServiceStatus;

                    // The event is passed to delegateHandler.AsyncInvoke rather than invoked here;
                    // subscribers read the new value through WlanServiceStatus.
                    delegateHandler.AsyncInvoke(WlanServiceStatusChanged);
                }
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
        }

        private void Tracking()
        {
            // The loop never exits; because the thread is a background thread, it does not keep
            // the process alive.
            for (; ; )
            {
                if (performTracking)
                {
                    PerformUpdate();
                }

                Thread.Sleep(TrackingInterval);
            }
        }

        /// <summary>
        /// delegateHandler must not be null. Stopped is the status kept when the service cannot be
        /// queried, except in the NotImplementedException case below.
        /// </summary>
        internal PrerequisiteTracking(IL0DelegateHandler delegateHandler)
        {
            if (delegateHandler == null) throw new ArgumentNullException("delegateHandler");

            this.delegateHandler = delegateHandler;

            logger = LoggerProvider.GetKnownLogger(KnownLoggerType.Internals, "TRACKING");
            wlanServiceStatus = ServiceControllerStatus.Stopped;
            informationLock = new object();

            try
            {
                trackingThread = new Thread(Tracking)
                                     {
                                         IsBackground = true,
                                         Name = "TRACKING"
                                     };
                performTracking = false;
                wlanService = new ServiceController("Wlansvc");
                wlanServiceStatus = wlanService.Status;
                trackingThread.Start();
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
                // With wlanService null, PerformUpdate returns at once without touching the
                // status.
                wlanService = null;
                trackingThread = null;
                performTracking = false;
                // Mono has no service manager (its ServiceController throws NotImplementedException): the WLAN
                // service is its stand-in library (stubs/win32/wlanapi.c), which runs with the process.
                if (ex is NotImplementedException)
                {
                    wlanServiceStatus = ServiceControllerStatus.Running;
                }
            }
        }
    }
}
