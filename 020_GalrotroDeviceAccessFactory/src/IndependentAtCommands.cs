/*
 * Forwards AT-command monitoring calls to the IL1AtCommands implementation currently installed
 * through the base class, and relays that implementation's events to this object's subscribers via
 * the delegate handler. Each call holds the shared reader lock, so replacing the implementation,
 * which needs the writer lock, waits until the call returns. With no implementation installed, a
 * call returns whatever its previous forwarded call returned, which is false until one happens.
 */
using Galrotro.Base.Contracts;
using Galrotro.DeviceAccess.Contracts;

namespace Galrotro.DeviceAccess.Factory
{
  internal class IndependentAtCommands: IndependentBase<IL1AtCommands>, IL1AtCommands
  {
    /// <summary>
    /// Cached results of each method's latest forwarded call. For example, StartMonitoring returns
    /// true, then the implementation is removed, and the next StartMonitoring returns true without
    /// calling anything.
    /// </summary>
    private bool lastStartMonitoringReturnValue;
    private bool lastStopMonitoringReturnValue;
    private bool lastSendAtCommandReturnValue;

    /// <summary>
    /// The base class calls this right after storing a new implementation, so that implementation's
    /// events reach the handlers below.
    /// </summary>
    protected override void RegisterEvents()
    {
      sdkDependentInterface.MonitoringStarted += OnMonitoringStarted;
      sdkDependentInterface.MonitoringStopped += OnMonitoringStopped;
      sdkDependentInterface.ReceivedOrSentCommand += OnReceivedOrSentCommand;
    }

    protected override void UnregisterEvents()
    {
      sdkDependentInterface.MonitoringStarted -= OnMonitoringStarted;
      sdkDependentInterface.MonitoringStopped -= OnMonitoringStopped;
      sdkDependentInterface.ReceivedOrSentCommand -= OnReceivedOrSentCommand;
    }

    public event System.Action MonitoringStarted;
    public event System.Action MonitoringStopped;
    public event System.Action<string> ReceivedOrSentCommand;

    public bool StartMonitoring()
    {
      // -1 waits with no timeout. The finally block releases the lock even if the implementation
      // throws.
      interfaceLock.AcquireReaderLock(-1);

      try
      {
        if ( sdkDependentInterface != null )
        {
          lastStartMonitoringReturnValue = sdkDependentInterface.StartMonitoring();
        }

        return lastStartMonitoringReturnValue;
      }
      finally
      {
        interfaceLock.ReleaseReaderLock();
      }
    }

    public bool StopMonitoring()
    {
      interfaceLock.AcquireReaderLock(-1);

      try
      {
        if ( sdkDependentInterface != null )
        {
          lastStopMonitoringReturnValue = sdkDependentInterface.StopMonitoring();
        }

        return lastStopMonitoringReturnValue;
      }
      finally
      {
        interfaceLock.ReleaseReaderLock();
      }
    }

    public bool SendAtCommand(string command)
    {
      interfaceLock.AcquireReaderLock(-1);

      try
      {
        if ( sdkDependentInterface != null )
        {
          lastSendAtCommandReturnValue = sdkDependentInterface.SendAtCommand(command);
        }

        return lastSendAtCommandReturnValue;
      }
      finally
      {
        interfaceLock.ReleaseReaderLock();
      }
    }

    private void OnMonitoringStarted()
    {
      delegateHandler.SyncInvoke(MonitoringStarted);
    }

    private void OnMonitoringStopped()
    {
      delegateHandler.SyncInvoke(MonitoringStopped);
    }

    private void OnReceivedOrSentCommand(string args)
    {
      delegateHandler.SyncInvoke( ReceivedOrSentCommand , args );
    }


    internal IndependentAtCommands(IL0DelegateHandler delegateHandler)
      :base(delegateHandler)
    {
      lastStartMonitoringReturnValue = false;
      lastStopMonitoringReturnValue = false;
      lastSendAtCommandReturnValue = false;
    }
  }
}
