/*
 * Starts the Windows WLAN service named Wlansvc on a thread-pool thread, logging whether it was
 * already running, is starting, or failed.
 */
namespace Galrotro.NtService.Core
{
    using System;
    using System.Diagnostics;
    using System.ServiceProcess;
    using System.Threading;

    using Galrotro.LogEngine;
    
    internal class WlanServiceStarter
    {
        private readonly Logger logger;
        private readonly string wlanServiceName;

        internal void StartService()
        {
            if (string.IsNullOrEmpty(this.wlanServiceName))
            {
                this.logger.Log(TraceLevel.Error, "WLAN service name is null (unknown operating system)");
                return;
            }

            // Queued so the caller returns immediately; the lambda's argument is ignored.
            ThreadPool.QueueUserWorkItem(notUsed => this.StartingService());
        }

        private void StartingService()
        {
            try
            {
                ServiceController st_ServiceController = new ServiceController(this.wlanServiceName);
                if (st_ServiceController.Status == ServiceControllerStatus.Running)
                {
                    this.logger.Log(TraceLevel.Info, "WLAN service {0} is already running", this.wlanServiceName);
                    return;
                }

                // Start sends the request and returns without waiting for the service to reach
                // Running; failures such as access being denied reach the catch below and are
                // logged.
                st_ServiceController.Start();
                this.logger.Log(TraceLevel.Info, "WLAN service {0} is starting", this.wlanServiceName);
            }
            catch (Exception exception)
            {
                this.logger.Log(TraceLevel.Error, exception);
            }
        }

        internal WlanServiceStarter()
        {
            this.logger = LoggerProvider.GetKnownLogger(KnownLoggerType.NtService, "WLANSERVICESTARTER");
            this.wlanServiceName = "Wlansvc";
        }
    }
}
