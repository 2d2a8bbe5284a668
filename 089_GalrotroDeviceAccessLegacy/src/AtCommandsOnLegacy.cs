using System;
using System.Diagnostics;
using Galrotro.DeviceAccess.LegacyWrapper;
using Galrotro.LogEngine;
using Galrotro.Base.Contracts;
using Galrotro.Data;
using Action = Galrotro.Base.Contracts.Action;

namespace Galrotro.DeviceAccess.Legacy
{
    /// <summary>
    /// Handles AT commands.
    /// </summary>
    internal class AtCommandsOnLegacy
    {
        #region fields

        private static AtCommandsOnLegacy singleton;
        private static readonly object      singletonLock;
        private readonly Logger              logger;

        #endregion

        /// <summary>
        /// Initializes the class
        /// </summary>
        static AtCommandsOnLegacy()
        {
            singleton = null;
            singletonLock = new object();
        }

        /// <summary>
        /// Gets an instance of the service
        /// </summary>
        /// <returns>Our singleton object</returns>
        internal static AtCommandsOnLegacy GetObject()
        {
            lock (singletonLock)
            {
                if (singleton == null)
                {
                    singleton = new AtCommandsOnLegacy();
                }

                return singleton;
            }
        }

        /// <summary>
        /// Preventing instantiation
        /// </summary>
        private AtCommandsOnLegacy()
        {
            this.logger = LoggerProvider.GetKnownLogger(KnownLoggerType.Default, "AT-LEGACY");
            this.logger.Log(TraceLevel.Info, "created");
        }

        /// <summary>
        /// Sends an AT command
        /// </summary>
        /// <param name="command">The command to send</param>
        internal void SendAtCommand(string command)
        {
            // The command is logged, then written raw with no terminator added here.
            this.logger.Log(TraceLevel.Info, "SendAtCommand: {0}", command);
            ((MWanImplementation)ObraTo.MWan).SendRawData(command);
        }

        /// <summary>
        /// Starts monitoring the device
        /// </summary>
        internal void StartMonitoring()
        {
            this.logger.Log(TraceLevel.Info, "starting AT monitoring");
            // These are not guarded against double subscription. Calling StartMonitoring twice
            // delivers each command twice.
            ObraTo.MWan.DeviceMonitorRx +=
                new System.EventHandler<DeviceMonitorRxEventArgs>(this.OnDeviceMonitorRx);
            ObraTo.MWan.DeviceMonitorTx +=
                new System.EventHandler<DeviceMonitorTxEventArgs>(this.OnDeviceMonitorTx);
            this.logger.Log(TraceLevel.Info, "AT monitoring started");
            // Listeners are told only after both handlers are attached.
            DelegateHandlerProvider.AsyncInvoke(this.MonitoringStarted);
        }

        /// <summary>
        /// Stops monitoring the device
        /// </summary>
        internal void StopMonitoring()
        {
            this.logger.Log(TraceLevel.Info, "stopping AT monitoring");
            ObraTo.MWan.DeviceMonitorRx -=
                new System.EventHandler<DeviceMonitorRxEventArgs>(this.OnDeviceMonitorRx);
            ObraTo.MWan.DeviceMonitorTx -=
                new System.EventHandler<DeviceMonitorTxEventArgs>(this.OnDeviceMonitorTx);
            this.logger.Log(TraceLevel.Info, "AT monitoring stopped");

            // Listeners are told only after both handlers are detached.
            DelegateHandlerProvider.AsyncInvoke(this.MonitoringStopped);
        }

        /// <summary>
        /// Raised with each command received from or sent to the device while monitoring
        /// </summary>
        internal event System.Action<string> ReceivedOrSentCommand;

        /// <summary>
        /// Raised when the device monitoring has started.
        /// </summary>
        internal event Action MonitoringStarted;

        /// <summary>
        /// Raised when the device monitoring has stopped.
        /// </summary>
        internal event Action MonitoringStopped;

        /// <summary>
        /// Handles the MonitoringDeviceRx.
        /// </summary>
        private void OnDeviceMonitorRx(object sender, DeviceMonitorRxEventArgs e)
        {
            this.logger.Log(TraceLevel.Info, "OnDeviceMonitorRx");
            // A null argument is skipped silently, not reported.
            if (e == null)
            {
                return;
            }

            // Received and transmitted text share one event, so subscribers cannot tell the
            // direction.
            DelegateHandlerProvider.AsyncInvoke<string>(this.ReceivedOrSentCommand, e.Received);
        }

        /// <summary>
        /// Handles the MonitoringDeviceTx.
        /// </summary>
        private void OnDeviceMonitorTx(object sender, DeviceMonitorTxEventArgs e) 
        {
            this.logger.Log(TraceLevel.Info, "OnDeviceMonitorTx");
            if(e == null)
            {
                return;
            }

            DelegateHandlerProvider.AsyncInvoke<string>(this.ReceivedOrSentCommand, e.Transmitted);
        }
    }
}
