/*
 * Holds the connection name, service manager and a timeout (60 by default) for one WLAN connect
 * progress display. When that display ends, it hands the closing reason back to the presenter on
 * the service manager's synchronization context.
 */
using System.Threading;
using Galrotro.CommonDialogs.Notifications;
using Galrotro.Contracts.Adapter;

namespace QUALALIA.ApplicationHost.Impl.AddWLan
{
    internal class WlanProgressContext : IProgressObserver
    {
        public string ConnectionName { get; private set; }
        public IServiceManager ServiceManager { get; private set; }
        public int TimeToTimeout { get; set; }

        private readonly WLanPresenter wlanPresenter;

        public WlanProgressContext(WLanPresenter wlanPresenter,
                                   string connectionName,
                                   IServiceManager serviceManager) 
        {
            ServiceManager = serviceManager;
            this.wlanPresenter = wlanPresenter;
            ConnectionName = connectionName;
            TimeToTimeout = 60;
        }

        public void ProgressCompleted(ProgressClosingReason closingReason) 
        {
            // Without a presenter there is no one to notify, so completion is ignored.
            if (this.wlanPresenter == null) {
                return;
            }

            // The context passes itself, so the presenter gets the connection name and service
            // manager along with the reason.
            SendOrPostCallback progressCompletedCallback = state => this.wlanPresenter.WlanConnectProgressCompleted(closingReason, this);

            // Posting runs the presenter callback on the synchronization context's thread, not on
            // the thread that reports completion.
            ServiceManager.SyncContext.Post(progressCompletedCallback);
        }
    }
}
