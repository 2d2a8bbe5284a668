/*
 * Forwards device requests to one attached manager object and relays the manager's later
 * completion callbacks to this class's static events. Assigning AttachedManager moves the six
 * internal handlers from the old manager to the new one under jalnetiaManagerLock. Each request
 * method logs and checks its arguments, then calls the manager while holding that same lock, so a
 * request is not sent to a manager that is being swapped. Each manager callback enters a matching
 * *Intern handler, which logs it, drops it if its parameters fail validation, warns when no
 * listener is subscribed, then invokes the public event through DelegateHandlerProvider. A manager
 * must be attached before any request, or CheckJalnetiaManager throws ApplicationException.
 */
namespace Galrotro.DeviceAccess.Jalnetia
{
  using System;
  using System.Collections.Generic;
  using Galrotro.Jalnetia.Contracts;
  using System.Diagnostics;
  using Galrotro.LogEngine;

  /// <summary>
  /// Static bridge to a single attached IJalnetiaManager. Requests run under jalnetiaManagerLock so the
  /// manager cannot be swapped or detached while a call is forwarded, and callbacks are validated
  /// and then relayed to the static events.
  /// </summary>
  internal static class JalnetiaManagerWrapper
  {
    /// <summary>
    /// Prefix for every log line and exception text; with ObjectIsMissing a failed Pause reads
    /// "Manager.Pause: no JALNETIA manager".
    /// </summary>
    private const string ObjectName = "Manager";
    private const string ObjectIsMissing = "no JALNETIA manager";
    private const string ListenersAreMissing = "no attached listeners";

    private static readonly Logger logger = LoggerProvider.GetKnownLogger(KnownLoggerType.JalnetiaManager, "JalnetiaSdkWrapper");

    /// <summary>
    /// Read and written only while jalnetiaManagerLock is held; CheckJalnetiaManager reads it
    /// without locking but is only called from inside the lock.
    /// </summary>
    private static IJalnetiaManager jalnetiaManager = null;
    private static readonly Object jalnetiaManagerLock = new Object();

    /// <summary>
    /// Each public event is raised only by its matching *Intern handler, and only after that
    /// callback's parameters pass CallbackParameterChecker.
    /// </summary>
    internal static event Action<IJalnetiaDevice, IJalnetiaRequestResult> OnDeviceSelected;
    internal static event Action<IList<IJalnetiaDeviceDescription>, IJalnetiaRequestResult> OnGetDeviceDescriptions;
    internal static event Action<IJalnetiaRequestResult> OnPause;
    internal static event Action<IJalnetiaDevice, IJalnetiaRequestResult> OnResume;
    internal static event Action<IList<IJalnetiaDeviceDescription>, IJalnetiaRequestResult> OnStart;
    internal static event Action<IJalnetiaRequestResult> OnStop;

    /// <summary>
    /// Gets and sets the attached <see cref="IJalnetiaManager"/>.
    /// </summary>
    internal static IJalnetiaManager AttachedManager
    {
      get
      {
        // Locking the read means a caller gets either the previous or the new manager, never one
        // whose handlers are only half moved.
        lock (jalnetiaManagerLock)
        {
          return jalnetiaManager;
        }
      }

      set
      {
        lock (jalnetiaManagerLock)
        {
          // Assigning the instance that is already attached returns early, so its subscriptions
          // stay as they are and no detach/attach is logged.
          if ((jalnetiaManager != null) && (value != null) && (jalnetiaManager == value))
          {
            return;
          }

          if (jalnetiaManager != null)
          {
            // Handlers are removed before the reference is dropped; otherwise callbacks from the
            // replaced manager would still reach the static events.
            jalnetiaManager.OnDeviceSelected -= OnDeviceSelectedIntern;
            jalnetiaManager.OnGetDeviceDescriptions -= OnGetDeviceDescriptionsIntern;
            jalnetiaManager.OnPause -= OnPauseIntern;
            jalnetiaManager.OnResume -= OnResumeIntern;
            jalnetiaManager.OnStart -= OnStartIntern;
            jalnetiaManager.OnStop -= OnStopIntern;

            jalnetiaManager = null;

            logger.Log(TraceLevel.Verbose, "Old IJalnetiaManager is detached");
          }

          // A null value is stored too, so the request methods then fail in CheckJalnetiaManager.
          jalnetiaManager = value;

          // Assigning null only detaches; callers get the "no JALNETIA manager" exception until a new
          // manager is set.
          if (jalnetiaManager == null)
          {
            return;
          }
          // The old handlers were removed first, so swapping managers leaves one subscription per
          // event and each callback is relayed once.
          jalnetiaManager.OnDeviceSelected += OnDeviceSelectedIntern;
          jalnetiaManager.OnGetDeviceDescriptions += OnGetDeviceDescriptionsIntern;
          jalnetiaManager.OnPause += OnPauseIntern;
          jalnetiaManager.OnResume += OnResumeIntern;
          jalnetiaManager.OnStart += OnStartIntern;
          jalnetiaManager.OnStop += OnStopIntern;

          logger.Log(TraceLevel.Verbose, "New IJalnetiaManager is attached");
        }
      }
    }

    /// <summary>
    /// Throws exception if the attached IJalnetiaManager is missing.
    /// </summary>
    private static void CheckJalnetiaManager(string functionName)
    {
      // Callers hold jalnetiaManagerLock, so the instance checked here is the same one the caller
      // then calls.
      if (jalnetiaManager != null)
      {
        return;
      }

      string message = string.Format("{0}.{1}: {2}", ObjectName, functionName, ObjectIsMissing);
      throw new ApplicationException(message);
    }

    /// <summary>
    /// Get a list of JALNETIA device descriptions for the activated JALNETIA profile and network selected. Wait for OnGetDeviceDescriptions.
    /// </summary>
    internal static void GetDeviceDescriptions(CallState state)
    {
      // The state is turned into text and logged before it is checked, so a rejected state still
      // appears in the log.
      var stateString = SdkConvert.StateToString(state);
      logger.Log(TraceLevel.Info, "{0}.GetDeviceDescriptions: state={1}", ObjectName, stateString);
      // Argument checks run before the lock is taken, so they do not block a concurrent assignment
      // of AttachedManager.
      FunctionParameterChecker.CheckState(state);

      // The forward to the manager runs under the lock, so a concurrent assignment of
      // AttachedManager waits until this call returns.
      lock (jalnetiaManagerLock)
      {
        CheckJalnetiaManager("GetDeviceDescriptions");
        jalnetiaManager.GetDeviceDescriptions(state);
      }
    }

    /// <summary>
    /// Pause device. Wait for OnPause.
    /// </summary>
    internal static void Pause(CallState state)
    {
      var stateString = SdkConvert.StateToString(state);
      logger.Log(TraceLevel.Info, "{0}.Pause: state={1}", ObjectName, stateString);
      FunctionParameterChecker.CheckState(state);

      lock (jalnetiaManagerLock)
      {
        CheckJalnetiaManager("Pause");
        jalnetiaManager.Pause(state);
      }
    }

    /// <summary>
    /// Continue communicating with a selected JALNETIA device. Wait for OnResume.
    /// </summary>
    internal static void Resume(CallState state)
    {
      var stateString = SdkConvert.StateToString(state);
      logger.Log(TraceLevel.Info, "{0}.Resume: state={1}", ObjectName, stateString);
      FunctionParameterChecker.CheckState(state);

      lock (jalnetiaManagerLock)
      {
        CheckJalnetiaManager("Resume");
        jalnetiaManager.Resume(state);
      }
    }

    /// <summary>
    /// Select JALNETIA device and continue communicating with it (device can not be accessed by JALNETIA Manager only). Wait for OnDeviceSelected.
    /// </summary>
    internal static void SelectDevice(string deviceInstanceId, CallState state)
    {
      var stateString = SdkConvert.StateToString(state);
      logger.Log(TraceLevel.Info, "{0}.SelectDevice: deviceInstanceId={1}; state={2}", ObjectName, deviceInstanceId, stateString);
      FunctionParameterChecker.CheckState(state);
      // The state is checked before the device id, so when both are bad the state check runs
      // first.
      FunctionParameterChecker.CheckDeviceInstanceId(deviceInstanceId);

      lock (jalnetiaManagerLock)
      {
        CheckJalnetiaManager("SelectDevice");
        jalnetiaManager.SelectDevice(deviceInstanceId, state);
      }
    }

    /// <summary>
    /// Start working with the activated JALNETIA profile and network selected. Wait for OnStart.
    /// </summary>
    internal static void Start(CallState state)
    {
      var stateString = SdkConvert.StateToString(state);
      logger.Log(TraceLevel.Info, "{0}.Start: state={1}", ObjectName, stateString);
      FunctionParameterChecker.CheckState(state);

      lock (jalnetiaManagerLock)
      {
        CheckJalnetiaManager("Start");
        jalnetiaManager.Start(state);
      }
    }

    /// <summary>
    /// Start working with the activated JALNETIA profile and network selected and select a device (device can not be accessed by JALNETIA Manager only). Wait for OnStart.
    /// </summary>
    internal static void StartAndSelectDevice(string deviceInstanceId, CallState state)
    {
      var stateString = SdkConvert.StateToString(state);
      logger.Log(TraceLevel.Info, "{0}.StartAndSelectDevice: deviceInstanceId={1}; state={2}", ObjectName, deviceInstanceId, stateString);
      FunctionParameterChecker.CheckState(state);
      FunctionParameterChecker.CheckDeviceInstanceId(deviceInstanceId);

      lock (jalnetiaManagerLock)
      {
        CheckJalnetiaManager("StartAndSelectDevice");
        // Forwards to the two-argument Start overload on the manager rather than calling Start and
        // then SelectDevice.
        jalnetiaManager.Start(deviceInstanceId, state);
      }
    }

    /// <summary>
    /// Stop working with a JALNETIA profile. Wait for OnStop.
    /// </summary>
    internal static void Stop(CallState state)
    {
      var stateString = SdkConvert.StateToString(state);
      logger.Log(TraceLevel.Info, "{0}.Stop: state={1}", ObjectName, stateString);
      FunctionParameterChecker.CheckState(state);

      lock (jalnetiaManagerLock)
      {
        CheckJalnetiaManager("Stop");
        jalnetiaManager.Stop(state);
      }
    }

    /// <summary>
    /// Relays the manager's device-selected callback; the try/catch keeps any exception from
    /// logging, checking or subscribers from reaching the manager's raising code.
    /// </summary>
    private static void OnDeviceSelectedIntern(IJalnetiaDevice device, IJalnetiaRequestResult result)
    {
      try
      {
        var deviceString = SdkConvert.ToString(device);
        var resultString = SdkConvert.ToString(result);
        logger.Log(TraceLevel.Info, "{0}.OnDeviceSelectedIntern: device={1}; result={2}", ObjectName, deviceString, resultString);

        // The && short-circuits: if the device check fails, the result is not checked, and the
        // callback is dropped without raising OnDeviceSelected.
        bool checkResult = CallbackParameterChecker.IsCorrectDevice(device) && CallbackParameterChecker.IsCorrectRequestResult(result);
        if (!checkResult)
        {
          return;
        }

        // A missing listener only logs a warning; control still reaches SyncInvoke with the null
        // delegate.
        if (OnDeviceSelected == null)
        {
          logger.Log(TraceLevel.Warning, "{0}.OnDeviceSelectedIntern: {1}", ObjectName, ListenersAreMissing);
        }

        DelegateHandlerProvider.SyncInvoke(OnDeviceSelected, device, result);
      }
      catch (Exception ex)
      {
        // Exceptions are logged at Error level and not rethrown, so the manager's callback returns
        // normally.
        logger.Log(TraceLevel.Error, ex);
      }
    }

    /// <summary>
    /// Relays the device-description list from a GetDeviceDescriptions request after checking the
    /// list and the result, in that order.
    /// </summary>
    private static void OnGetDeviceDescriptionsIntern(IList<IJalnetiaDeviceDescription> deviceList, IJalnetiaRequestResult result)
    {
      try
      {
        var deviceListString = SdkConvert.ToString(deviceList);
        var resultString = SdkConvert.ToString(result);
        logger.Log(TraceLevel.Info, "{0}.OnGetDeviceDescriptionsIntern: deviceList={1}; result={2}", ObjectName, deviceListString, resultString);

        // If the list check fails, the result is not checked and OnGetDeviceDescriptions is not
        // raised.
        bool checkResult = CallbackParameterChecker.IsCorrectDeviceDescriptionList(deviceList) && CallbackParameterChecker.IsCorrectRequestResult(result);
        if (!checkResult)
        {
          return;
        }

        if (OnGetDeviceDescriptions == null)
        {
          logger.Log(TraceLevel.Warning, "{0}.OnGetDeviceDescriptionsIntern: {1}", ObjectName, ListenersAreMissing);
        }

        DelegateHandlerProvider.SyncInvoke(OnGetDeviceDescriptions, deviceList, result);
      }
      catch (Exception ex)
      {
        logger.Log(TraceLevel.Error, ex);
      }
    }

    /// <summary>
    /// Relays the pause completion; only the request result is validated because no device comes
    /// with it.
    /// </summary>
    private static void OnPauseIntern(IJalnetiaRequestResult result)
    {
      try
      {
        var resultString = SdkConvert.ToString(result);
        logger.Log(TraceLevel.Info, "{0}.OnPauseIntern: result={1}", ObjectName, resultString);


        bool checkResult = CallbackParameterChecker.IsCorrectRequestResult(result);
        if (!checkResult)
        {
          return;
        }

        if (OnPause == null)
        {
          logger.Log(TraceLevel.Warning, "{0}.OnPauseIntern: {1}", ObjectName, ListenersAreMissing);
        }

        // Reached even when OnPause has no subscribers; the warning above is the only signal that
        // nobody handled it.
        DelegateHandlerProvider.SyncInvoke(OnPause, result);
      }
      catch (Exception ex)
      {
        logger.Log(TraceLevel.Error, ex);
      }
    }

    /// <summary>
    /// Relays the resume completion, which carries the device communication continues with; the
    /// device is checked first, then the result.
    /// </summary>
    private static void OnResumeIntern(IJalnetiaDevice device, IJalnetiaRequestResult result)
    {
      try
      {
        var deviceString = SdkConvert.ToString(device);
        var resultString = SdkConvert.ToString(result);
        logger.Log(TraceLevel.Info, "{0}.OnResumeIntern: device={1}; result={2}", ObjectName, deviceString, resultString);

        bool checkResult = CallbackParameterChecker.IsCorrectDevice(device) && CallbackParameterChecker.IsCorrectRequestResult(result);
        if (!checkResult)
        {
          return;
        }

        if (OnResume == null)
        {
          logger.Log(TraceLevel.Warning, "{0}.OnResumeIntern: {1}", ObjectName, ListenersAreMissing);
        }

        DelegateHandlerProvider.SyncInvoke(OnResume, device, result);
      }
      catch (Exception ex)
      {
        logger.Log(TraceLevel.Error, ex);
      }
    }

    /// <summary>
    /// Relays the start completion, which carries a device-description list just as
    /// OnGetDeviceDescriptionsIntern does and is validated the same way.
    /// </summary>
    private static void OnStartIntern(IList<IJalnetiaDeviceDescription> deviceList, IJalnetiaRequestResult result)
    {
      try
      {
        var deviceListString = SdkConvert.ToString(deviceList);
        var resultString = SdkConvert.ToString(result);
        logger.Log(TraceLevel.Info, "{0}.OnStartIntern: deviceList={1}; result={2}", ObjectName, deviceListString, resultString);

        bool checkResult = CallbackParameterChecker.IsCorrectDeviceDescriptionList(deviceList) && CallbackParameterChecker.IsCorrectRequestResult(result);
        if (!checkResult)
        {
          return;
        }

        if (OnStart == null)
        {
          logger.Log(TraceLevel.Warning, "{0}.OnStartIntern: {1}", ObjectName, ListenersAreMissing);
        }

        // Relayed as OnStart even though the list has the same shape as a GetDeviceDescriptions
        // result, so listeners can tell the two requests apart.
        DelegateHandlerProvider.SyncInvoke(OnStart, deviceList, result);
      }
      catch (Exception ex)
      {
        logger.Log(TraceLevel.Error, ex);
      }
    }

    /// <summary>
    /// Relays the stop completion; like pause, it carries only a request result to validate.
    /// </summary>
    private static void OnStopIntern(IJalnetiaRequestResult result)
    {
      try
      {
        var resultString = SdkConvert.ToString(result);
        logger.Log(TraceLevel.Info, "{0}.OnStopIntern: result={1}", ObjectName, resultString);

        bool checkResult = CallbackParameterChecker.IsCorrectRequestResult(result);
        if (!checkResult)
        {
          return;
        }

        if (OnStop == null)
        {
          logger.Log(TraceLevel.Warning, "{0}.OnStopIntern: {1}", ObjectName, ListenersAreMissing);
        }

        DelegateHandlerProvider.SyncInvoke(OnStop, result);
      }
      catch (Exception ex)
      {
        // Logged and swallowed, matching the other handlers, so a failing OnStop subscriber does
        // not propagate into the manager.
        logger.Log(TraceLevel.Error, ex);
      }
    }
  }
}
