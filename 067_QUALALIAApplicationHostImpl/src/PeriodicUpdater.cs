using System;
using System.Diagnostics;
using System.Windows.Forms;
using Galrotro.Gui.Interfaces.Adapter;
using Galrotro.LogEngine;

namespace QUALALIA.ApplicationHost.Impl
{
    /// <summary>
    /// Polls the modem (M3) state: each period it lets the ServiceManager update all services, on the
    /// GUI thread (a Windows Forms timer), as the ServiceManager sets the tray icon and shows its messages.
    /// Dialogs suspend and resume the poll; the ServiceManager requests it through RequestPolling.
    /// </summary>
    internal class PeriodicUpdater : IPeriodicUpdater
    {
        private const int PollPeriodInMs = 1000;
        private static readonly Logger logger = LoggerProvider.GetKnownLogger(KnownLoggerType.Common);
        private readonly ServiceManager serviceManager;
        private Timer timer;
        private volatile bool suspended;

        /// <summary>Raised after each period's update: the new-SMS lookup follows the poll.</summary>
        internal event Action Polled;

        internal PeriodicUpdater(ServiceManager serviceManager)
        {
            this.serviceManager = serviceManager;
            serviceManager.RequestPolling += poll => { if (poll) ResumeM3Poll(); else SuspendM3Poll(); };
        }

        internal void StartM3Poll()
        {
            if (timer == null)
            {
                timer = new Timer { Interval = PollPeriodInMs };
                timer.Tick += Poll;
                timer.Start();
            }
        }

        public void SuspendM3Poll()
        {
            suspended = true;
        }

        public void ResumeM3Poll()
        {
            suspended = false;
        }

        private void Poll(object sender, EventArgs e)
        {
            // Stopped while it runs: a message box of the poll must not start the next one.
            timer.Stop();
            try
            {
                if (!suspended)
                {
                    serviceManager.UpdateServices();
                    Polled?.Invoke();
                }
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex, "PeriodicUpdater.Poll");
            }
            finally
            {
                timer.Start();
            }
        }
    }
}
