using System;
using System.Diagnostics;
using System.Threading;

using Galrotro.Base.Contracts;
using Galrotro.LogEngine;
using Galrotro.Platform;

namespace Galrotro.UpdateManager
{
    /// <summary>
    /// The software update check that the options start (IL0SwUpdate). The update service agent
    /// that talks to the update server (IUpdateServiceAgent) is not among the product's parts, so
    /// a check cannot reach an update service: it answers as the agent does when the service is
    /// not reachable, with OnAsyncUpdateServiceNotConnected from a pool thread, and the caller then
    /// checks the internet connection itself.
    /// </summary>
    public class SwUpdate : IL0SwUpdate
    {
        private readonly Logger logger = LoggerProvider.GetKnownLogger(KnownLoggerType.Update, "UPDATE");

        private readonly MobileConnectProfile.Updates settings;

        public SwUpdate(MobileConnectProfile.Updates settings)
        {
            this.settings = settings;
        }

        public event Action OnAsyncUpdateServiceNotConnected;

        public void CheckUpdates(L0UpdateManagerMode updateMode)
        {
            this.logger.Log(TraceLevel.Info, "CheckUpdates: mode={0}; settings={1}; no update service", updateMode, this.settings);

            ThreadPool.QueueUserWorkItem(state =>
            {
                Action notConnected = this.OnAsyncUpdateServiceNotConnected;
                if (notConnected != null)
                {
                    notConnected();
                }
            });
        }
    }
}
