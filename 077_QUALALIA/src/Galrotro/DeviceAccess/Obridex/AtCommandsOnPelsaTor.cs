/*
 * Sends AT commands to the device module through ObraTo.MWan and republishes the module's receive
 * and transmit monitor traffic as one string event. A single, lazily created instance owns one
 * logger. StartMonitoring attaches handlers to MWan's DeviceMonitorRx and DeviceMonitorTx, and
 * StopMonitoring detaches them. Each then raises MonitoringStarted or MonitoringStopped through
 * DelegateHandler.AsyncInvoke. Both received and transmitted text feed ReceivedOrSentCommand, so
 * subscribers see sent and received commands in one stream without a direction marker.
 */
using System;
using System.Diagnostics;

using QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper;

using Galrotro.Base.Contracts;
using Galrotro.LogEngine;

namespace Galrotro.DeviceAccess.Obridex
{
  internal class AtCommandsOnPelsaTor
  {
    #region Singleton

    private static AtCommandsOnPelsaTor singleton = null;
    private static readonly object singletonLock = new object();

    internal static AtCommandsOnPelsaTor GetObject()
    {
      // The lock makes the null check and the creation one step, so concurrent first callers all
      // get the same instance.
      lock (singletonLock)
      {
        if (singleton == null)
        {
          singleton = new AtCommandsOnPelsaTor();
        }

        return singleton;
      }
    }
    private AtCommandsOnPelsaTor()
    {
      logger = LoggerProvider.GetKnownLogger(KnownLoggerType.Configuration, "AT-OBRIDEX");
      logger.Log(TraceLevel.Info, "created");
    }

    #endregion

    #region Fields

    private readonly Galrotro.LogEngine.Logger logger;

    #endregion

    #region Avent for device module data stream of sent and received AT commands

    internal event Action<string> ReceivedOrSentCommand;

    #endregion

    #region Methods

    internal void SendAtCommand(string command)
    {
      logger.Log(TraceLevel.Info, "SendAtCommand: {0}", command);
      // The command is passed on as given, so any line terminator the module needs must already be
      // part of the string.
      ObraTo.MWan.SendRawData(command);
    }

    internal void StartMonitoring()
    {
      logger.Log(TraceLevel.Info, "starting AT monitoring");
      // Each call adds another subscription, so calls should be paired with StopMonitoring; two
      // starts would raise every line twice until two stops.
      ObraTo.MWan.DeviceMonitorRx += OnDeviceMonitorRx;
      ObraTo.MWan.DeviceMonitorTx += OnDeviceMonitorTx;
      logger.Log(TraceLevel.Info, "AT monitoring started");

      DelegateHandler.AsyncInvoke(MonitoringStarted, EventArgs.Empty); 
    }

    internal void StopMonitoring()
    {
      logger.Log(TraceLevel.Info, "stopping AT monitoring");
      ObraTo.MWan.DeviceMonitorRx -= OnDeviceMonitorRx;
      ObraTo.MWan.DeviceMonitorTx -= OnDeviceMonitorTx;
      logger.Log(TraceLevel.Info, "AT monitoring stopped");

      DelegateHandler.AsyncInvoke(MonitoringStopped, EventArgs.Empty); 
    }

    #endregion

    #region Event handling

    private void OnDeviceMonitorRx(object sender, DeviceMonitorRxEventArgs e)
    {
      logger.Log(TraceLevel.Info, "OnDeviceMonitorRx");

      // Null arguments are dropped without logging their content or raising ReceivedOrSentCommand.
      if (e == null)
      {
        return;
      }

      DelegateHandler.AsyncInvoke(ReceivedOrSentCommand, e.Received);
    }

    private void OnDeviceMonitorTx(object sender, DeviceMonitorTxEventArgs e)
    {
      logger.Log(TraceLevel.Info, "OnDeviceMonitorTx");

      if (e == null)
      {
        return;
      }

      DelegateHandler.AsyncInvoke(ReceivedOrSentCommand, e.Transmitted);
    }

    #endregion

    #region Avent for monitoring

    internal event Action<EventArgs> MonitoringStarted;

    internal event Action<EventArgs> MonitoringStopped;

    #endregion
  }
}
