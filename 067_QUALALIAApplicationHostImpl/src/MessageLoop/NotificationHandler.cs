/*
 * Passes Windows session lock and unlock events to PowerStatusChecker. The constructor subscribes
 * to SystemEvents.SessionSwitch and the finalizer removes the subscription. Other switch reasons
 * are ignored.
 */
using Microsoft.Win32;
using Galrotro.LogEngine;


namespace QUALALIA.ApplicationHost.Impl.MessageLoop
{
    internal class NotificationHandler
    {
        internal NotificationHandler()
        {
            this.RegisterEvents();
        }

        /// <summary>
        /// The handler is static, so the subscription keeps no reference to this instance, and
        /// removing a new delegate for the same static method detaches it.
        /// </summary>
        ~NotificationHandler()
        {
            this.UnregisterEvents();
        }

        private void RegisterEvents()
        {
            SystemEvents.SessionSwitch += new SessionSwitchEventHandler(SystemEventsSessionEnding);
        }

        private void UnregisterEvents()
        {
            SystemEvents.SessionSwitch -= new SessionSwitchEventHandler(SystemEventsSessionEnding);
        }

        private static void SystemEventsSessionEnding(object sender, SessionSwitchEventArgs e)
        {
            switch (e.Reason)
            {
                case SessionSwitchReason.SessionLock:
                    PowerStatusChecker.NoticePowerBroadcastChange(1u);
                    break;
                case SessionSwitchReason.SessionUnlock:
                    PowerStatusChecker.NoticePowerBroadcastChange(8u);
                    break;
            }
        }
    }
}
