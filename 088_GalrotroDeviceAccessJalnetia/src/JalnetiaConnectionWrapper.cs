/*
 * Holds at most one IJalnetiaConnection in a static slot guarded by a lock, and relays its
 * data-transfer and state-change callbacks to static events of the same shape. Assigning
 * AttachedConnection unsubscribes the internal handlers from the previous connection before
 * subscribing them to the new one, so only the current connection feeds the events. Each relayed
 * callback is logged and its arguments are passed through CallbackParameterChecker. It is
 * forwarded through DelegateHandlerProvider.SyncInvoke only when every check passes, and
 * exceptions are logged rather than passed back to the connection.
 */
using System;
using System.Diagnostics;
using System.Threading;

using Galrotro.Jalnetia.Contracts;

using LoggerProvider = Galrotro.LogEngine.LoggerProvider;

namespace Galrotro.DeviceAccess.Jalnetia
{
  internal static class JalnetiaConnectionWrapper
  {
    private static readonly Galrotro.LogEngine.Logger logger = LoggerProvider.GetKnownLogger(Galrotro.LogEngine.KnownLoggerType.JalnetiaSDK, "JalnetiaSdkWrapper");

    private const string ObjectName = "Connection";
    private const string ListenersAreMissing = "no attached listeners";

    private static IJalnetiaConnection jalnetiaConnection = null;

    internal static event Action<ulong, ulong, long> OnDataTransferred;

    internal static event Action<JalnetiaConnectionState, long> OnStateChange;

    private static readonly object jalnetiaConnectionLock = new object();
    /// <summary>
    /// The getter and setter take the same lock, so a reader sees either the previous or the new
    /// connection and never one in the middle of being swapped.
    /// </summary>
    internal static IJalnetiaConnection AttachedConnection
    {
      get
      {
        bool lockTaken = false;

        IJalnetiaConnection attachedJalnetiaConnection;

        try
        {
          Monitor.Enter(jalnetiaConnectionLock, ref lockTaken);
          attachedJalnetiaConnection = jalnetiaConnection;
        }
        finally
        {
          if (lockTaken) Monitor.Exit(jalnetiaConnectionLock);
        }

        return attachedJalnetiaConnection;
      }

      set
      {
        bool lockTaken = false;

        try
        {
          Monitor.Enter(jalnetiaConnectionLock, ref lockTaken);
          // Reassigning the instance that is already attached returns early; without this its
          // handlers would be removed and added again for no effect.
          if (jalnetiaConnection != null && value != null && jalnetiaConnection == value) return;

          if (jalnetiaConnection != null)
          {
            jalnetiaConnection.OnDataTransferred -= OnDataTransferredIntern;
            jalnetiaConnection.OnStateChange -= OnStateChangeIntern;
            jalnetiaConnection = null;

            logger.Log(TraceLevel.Verbose, "Old IJalnetiaConnection is detached");
          }

          // Assigning null detaches the old connection and leaves the slot empty, because the next
          // line returns before any subscription.
          jalnetiaConnection = value;
          if (jalnetiaConnection == null) return;

          jalnetiaConnection.OnDataTransferred += OnDataTransferredIntern;
          jalnetiaConnection.OnStateChange += OnStateChangeIntern;

          logger.Log(TraceLevel.Verbose, "New IJalnetiaConnection is attached");
        }
        finally
        {
          if (lockTaken) Monitor.Exit(jalnetiaConnectionLock);
        }
      }
    }

    private static void OnDataTransferredIntern(ulong upBytes, ulong downBytes, long ticks)
    {
      try
      {
        logger.Log(TraceLevel.Info, "{0}.OnDataTransferredIntern: upBytes={1}; downBytes={2}; ticks={3}",
            ObjectName, upBytes, downBytes, ticks);

        // The checks short-circuit, so one rejected value stops the others from being checked, and
        // the callback is dropped after only the Info log.
        bool success =CallbackParameterChecker.AreCorrectUploadedBytes(upBytes) &&
                      CallbackParameterChecker.AreCorrectDownloadedBytes(downBytes) &&
                      CallbackParameterChecker.AreCorrectTicks(ticks);

        if (!success) return;

        // A missing listener only produces a warning; SyncInvoke is still called with the current
        // delegate value.
        if (OnDataTransferred == null) logger.Log(TraceLevel.Warning,
            "{0}.OnDataTransferredIntern: {1}", ObjectName, ListenersAreMissing);

        DelegateHandlerProvider.SyncInvoke(OnDataTransferred, upBytes, downBytes, ticks);
      }
      catch (Exception exception)
      {
        // Catching here keeps a failing check or listener from throwing back into the connection
        // that raised the callback.
        logger.Log(TraceLevel.Error, exception);
      }
    }

    private static void OnStateChangeIntern(JalnetiaConnectionState state, long ticks)
    {
      try
      {
        logger.Log(TraceLevel.Info, "{0}.OnStateChangeIntern: state={1}; ticks={2}",
            ObjectName, state, ticks);

        // The same pattern as for data transfer: the state and ticks must both pass before
        // anything is forwarded.
        bool success = CallbackParameterChecker.IsCorrectConnectionState(state) &&
                      CallbackParameterChecker.AreCorrectTicks(ticks);

        if (!success) return;

        if (OnStateChange == null) logger.Log(TraceLevel.Warning,
            "{0}.OnStateChangeIntern: {1}", ObjectName, ListenersAreMissing);

        DelegateHandlerProvider.SyncInvoke(OnStateChange, state, ticks);
      }
      catch (Exception exception)
      {
        logger.Log(TraceLevel.Error, exception);
      }
    }
  }
}
