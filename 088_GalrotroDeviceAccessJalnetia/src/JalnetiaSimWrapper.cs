/*
 * Wraps the attached IJalnetiaSim object in two directions. Four request methods forward PIN and
 * PUK operations to it, and seven internal handlers relay its result, attempt-count and status
 * notifications to listeners of matching static events. AttachedSim swaps the object under
 * jalnetiaSimLock, unhooking every internal handler from the old object before hooking them onto
 * the new one. Requests log placeholder values instead of the real PIN and PUK, validate their
 * arguments, then call the SIM while holding the same lock, so a concurrent swap waits until the
 * call returns. Notifications are logged, checked and passed through
 * DelegateHandlerProvider.SyncInvoke, with exceptions logged instead of propagated.
 */
using System;
using Galrotro.Jalnetia.Contracts;
using Galrotro.LogEngine;

namespace Galrotro.DeviceAccess.Jalnetia
{
	// SIM support
	internal static class JalnetiaSimWrapper
	{
		private const string ObjectName = "Sim";
		private const string ObjectIsMissing = "no JALNETIA SIM";
		private const string ListenersAreMissing = "no attached listeners";
		/// <summary>
		/// Placeholders written to the log in place of PIN and PUK arguments; none of the request
		/// methods ever logs the caller's values.
		/// </summary>
		private const string DefaultPinValue = "xxxx";
		private const string DefaultPukValue = "xxxxxxxx";

        private static readonly Logger logger = LoggerProvider.GetKnownLogger(KnownLoggerType.JalnetiaSdk, "JalnetiaSdkWrapper");

		#region Callbacks
		/// <summary>
		/// Each of the seven callback fields holds the combined delegate of its event's listeners
		/// and is separate from the attached SIM, so subscriptions stay in place when AttachedSim
		/// changes.
		/// </summary>
		private static Action<IJalnetiaRequestResult> OnChangePinCallback = null;

		internal static event Action<IJalnetiaRequestResult> OnChangePin
		{
			add
			{
				OnChangePinCallback += value;
			}
			remove
			{
				OnChangePinCallback -= value;
			}
		}

		private static Action<IJalnetiaRequestResult> OnEnterPinCallback = null;

		internal static event Action<IJalnetiaRequestResult> OnEnterPin
		{
			add
			{
				OnEnterPinCallback += value;
			}
			remove
			{
				OnEnterPinCallback -= value;
			}
		}

		private static Action<IJalnetiaRequestResult> OnEnterPukCallback = null;

		internal static event Action<IJalnetiaRequestResult> OnEnterPuk
		{
			add
			{
				OnEnterPukCallback += value;
			}
			remove
			{
				OnEnterPukCallback -= value;
			}
		}

		private static Action<IJalnetiaRequestResult> OnIsPinRequestedChangeCallback = null;

		internal static event Action<IJalnetiaRequestResult> OnIsPinRequestedChange
		{
			add
			{
				OnIsPinRequestedChangeCallback += value;
			}
			remove
			{
				OnIsPinRequestedChangeCallback -= value;
			}
		}

		/// <summary>
		/// Attempt counts arrive as plain integers and are forwarded unchanged once
		/// CallbackParameterChecker.AreCorrectPinAttempts accepts them.
		/// </summary>
		private static Action<Int32> OnPinAttemptsRemainingCallback = null;

		internal static event Action<Int32> OnPinAttemptsRemaining
		{
			add
			{
				OnPinAttemptsRemainingCallback += value;
			}
			remove
			{
				OnPinAttemptsRemainingCallback -= value;
			}
		}

		private static Action<Int32> OnPukAttemptsRemainingCallback = null;

		internal static event Action<Int32> OnPukAttemptsRemaining
		{
			add
			{
				OnPukAttemptsRemainingCallback += value;
			}
			remove
			{
				OnPukAttemptsRemainingCallback -= value;
			}
		}
		private static Action<JalnetiaSimStatus> OnStatusCallback = null;

		internal static event Action<JalnetiaSimStatus> OnStatus
		{
			add
			{
				OnStatusCallback += value;
			}
			remove
			{
				OnStatusCallback -= value;
			}
		}
		#endregion

		#region Events
		/// <summary>
		/// The attached SIM, read or written only inside jalnetiaSimLock, both by AttachedSim and
		/// by the request methods.
		/// </summary>
		private static IJalnetiaSim jalnetiaSim;
		private static readonly object jalnetiaSimLock = new Object();
		#endregion

		internal static IJalnetiaSim AttachedSim
		{
			get
			{
				lock (jalnetiaSimLock)
				{
					return jalnetiaSim;
				}
			}
			set
			{
				lock (jalnetiaSimLock)
				{
					// Assigning the object already attached does nothing; otherwise each of the
					// seven += below would add a second registration and every notification would
					// reach listeners twice.
					if ((jalnetiaSim != null) && (value != null) && (jalnetiaSim == value))
					{
						return;
					}

					// detach old
					if (jalnetiaSim != null)
					{
						jalnetiaSim.OnChangePin -= OnChangePinIntern;
						jalnetiaSim.OnEnterPin -= OnEnterPinIntern;
						jalnetiaSim.OnEnterPuk -= OnEnterPukIntern;
						jalnetiaSim.OnIsPinRequestedChange -= OnIsPinRequestedChangeIntern;
						jalnetiaSim.OnPinAttemptsRemaining -= OnPinAttemptsRemainingIntern;
						jalnetiaSim.OnPukAttemptsRemaining -= OnPukAttemptsRemainingIntern;
						jalnetiaSim.OnStatus -= OnStatusIntern;
						jalnetiaSim = null;
						logger.Log(System.Diagnostics.TraceLevel.Verbose, "Old {0} is detached", typeof(IJalnetiaSim).Name);
					}

					jalnetiaSim = value;

					// attach new
					if (jalnetiaSim == null)
					{
						return;
					}
					// These seven subscriptions mirror the removals above; a handler added here
					// needs a matching removal there, or a replaced SIM keeps calling into this
					// class.
					jalnetiaSim.OnChangePin += OnChangePinIntern;
					jalnetiaSim.OnEnterPin += OnEnterPinIntern;
					jalnetiaSim.OnEnterPuk += OnEnterPukIntern;
					jalnetiaSim.OnIsPinRequestedChange += OnIsPinRequestedChangeIntern;
					jalnetiaSim.OnPinAttemptsRemaining += OnPinAttemptsRemainingIntern;
					jalnetiaSim.OnPukAttemptsRemaining += OnPukAttemptsRemainingIntern;
					jalnetiaSim.OnStatus += OnStatusIntern;
					logger.Log(System.Diagnostics.TraceLevel.Verbose, "New {0} is attached", typeof(IJalnetiaSim).Name);
				}
			}
		}

		#region Common function
		/// <summary>
		/// Overwrites retrievedValue with realValue; because of the Conditional attribute, calls to
		/// this method are kept only when the DEBUG symbol is defined.
		/// </summary>
		[System.Diagnostics.Conditional("DEBUG")]
		private static void SetPinOrPukInDebug(string realValue, ref string retrievedValue)
		{
			retrievedValue = realValue;
		}

		/// <summary>
		/// Reads jalnetiaSim without taking the lock, so callers must already hold jalnetiaSimLock. It
		/// throws when no SIM is attached.
		/// </summary>
		private static void CheckJalnetiaSim(string functionName)
		{
			if (jalnetiaSim != null)
			{
				return;
			}
			String message = String.Format("{0}.{1}: {2}", ObjectName, functionName, ObjectIsMissing);
			throw new ApplicationException(message);
		}
		#endregion

		#region Requests
		internal static void ChangePin(String oldPin, String newPin, CallState state)
		{
			// Both logged PIN values stay at the placeholder, so the log line shows the same
			// masked text whatever PINs are passed in.
			String oldPinInDebugIfRequired = DefaultPinValue;
			String newPinInDebugIfRequired = DefaultPinValue;
			String stateAsString = SdkConvert.StateToString(state);
			logger.Log(System.Diagnostics.TraceLevel.Info, "{0}.ChangePin: oldPin={1}; newPin={2}; state={3}", ObjectName, oldPinInDebugIfRequired, newPinInDebugIfRequired, stateAsString);

			// Argument checks run outside the lock, before the attached SIM is looked at, so
			// validation never holds jalnetiaSimLock.
			FunctionParameterChecker.CheckState(state);
			FunctionParameterChecker.CheckPin(oldPin);
			FunctionParameterChecker.CheckPin(newPin);

			// The SIM call runs while holding jalnetiaSimLock, so AttachedSim cannot detach or
			// replace the object between the presence check and the call; CheckJalnetiaSim depends
			// on this lock being held.
			lock (jalnetiaSimLock)
			{
				CheckJalnetiaSim("ChangePin");
				jalnetiaSim.ChangePin(oldPin, newPin, state);
			}
		}

		internal static void EnterPin(String pin, CallState state)
		{
			String pinInDebugIfRequired = DefaultPinValue;
			String stateAsString = SdkConvert.StateToString(state);
			logger.Log(System.Diagnostics.TraceLevel.Info, "{0}.EnterPin: pin={1}; state={2}", ObjectName, pinInDebugIfRequired, stateAsString);

			FunctionParameterChecker.CheckState(state);
			FunctionParameterChecker.CheckPin(pin);

			lock (jalnetiaSimLock)
			{
				CheckJalnetiaSim("EnterPin");
				jalnetiaSim.EnterPin(pin, state);
			}
		}

		internal static void EnterPuk(String puk, String pin, CallState state)
		{
			String pukInDebugIfRequired = DefaultPukValue;
			String pinInDebugIfRequired = DefaultPinValue;
			String stateAsString = SdkConvert.StateToString(state);
			logger.Log(System.Diagnostics.TraceLevel.Info, "{0}.EnterPuk: puk={1}; pin={2}; state={3}", ObjectName, pukInDebugIfRequired, pinInDebugIfRequired, stateAsString);

			FunctionParameterChecker.CheckState(state);
			// The PUK and the PIN each go through their own checker rule and are forwarded in the
			// same order they were received.
			FunctionParameterChecker.CheckPuk(puk);
			FunctionParameterChecker.CheckPin(pin);

			lock (jalnetiaSimLock)
			{
				CheckJalnetiaSim("EnterPuk");
				jalnetiaSim.EnterPuk(puk, pin, state);
			}
		}

		internal static void SetIsPinRequested(String pin, bool request, CallState state)
		{
			String pinInDebugIfRequired = DefaultPinValue;
			String stateAsString = SdkConvert.StateToString(state);
			// Unlike the PIN, the request flag is logged with its real value.
			logger.Log(System.Diagnostics.TraceLevel.Info, "{0}.SetIsPinRequested: pin={1}; request={2}; state={3}", ObjectName, pinInDebugIfRequired, request, stateAsString);

			FunctionParameterChecker.CheckState(state);
			FunctionParameterChecker.CheckPin(pin);
			FunctionParameterChecker.CheckRequest(request);

			lock (jalnetiaSimLock)
			{
				CheckJalnetiaSim("SetIsPinRequested");
				jalnetiaSim.SetIsPinRequested(pin, request, state);
			}
		}
		#endregion

		#region Intern callbacks
		/// <summary>
		/// All four request-result handlers share one shape. Each logs the converted result and
		/// drops it when IsCorrectRequestResult rejects it. It warns when no listener is attached,
		/// then forwards the result.
		/// </summary>
		private static void OnChangePinIntern(IJalnetiaRequestResult result)
		{
			try
			{
				string valueToString = SdkConvert.ToString(result);
				logger.Log(System.Diagnostics.TraceLevel.Info, "{0}.OnChangePinIntern: result={1}", ObjectName, valueToString);

				if (!CallbackParameterChecker.IsCorrectRequestResult(result))
				{
					return;
				}
				// Missing listeners only produce a warning; the forward below still runs.
				if (OnChangePinCallback == null)
				{
					logger.Log(System.Diagnostics.TraceLevel.Warning, "{0}.OnChangePinIntern: {1}", ObjectName, ListenersAreMissing);
				}
				DelegateHandlerProvider.SyncInvoke(OnChangePinCallback, result);
			}
			catch (Exception ex)
			{
				logger.Log(System.Diagnostics.TraceLevel.Error, ex);
			}
		}

		private static void OnEnterPinIntern(IJalnetiaRequestResult result)
		{
			try
			{
				string valueToString = SdkConvert.ToString(result);
				logger.Log(System.Diagnostics.TraceLevel.Info, "{0}.OnEnterPinIntern: result={1}", ObjectName, valueToString);

				if (!CallbackParameterChecker.IsCorrectRequestResult(result))
				{
					return;
				}
				if (OnEnterPinCallback == null)
				{
					logger.Log(System.Diagnostics.TraceLevel.Warning, "{0}.OnEnterPinIntern: {1}", ObjectName, ListenersAreMissing);
				}
				DelegateHandlerProvider.SyncInvoke(OnEnterPinCallback, result);
			}
			catch (Exception ex)
			{
				logger.Log(System.Diagnostics.TraceLevel.Error, ex);
			}
		}

		private static void OnEnterPukIntern(IJalnetiaRequestResult result)
		{
			try
			{
				string valueToString = SdkConvert.ToString(result);
				logger.Log(System.Diagnostics.TraceLevel.Info, "{0}.OnEnterPukIntern: result={1}", ObjectName, valueToString);

				if (!CallbackParameterChecker.IsCorrectRequestResult(result))
				{
					return;
				}
				if (OnEnterPukCallback == null)
				{
					logger.Log(System.Diagnostics.TraceLevel.Warning, "{0}.OnEnterPukIntern: {1}", ObjectName, ListenersAreMissing);
				}
				DelegateHandlerProvider.SyncInvoke(OnEnterPukCallback, result);
			}
			catch (Exception ex)
			{
				logger.Log(System.Diagnostics.TraceLevel.Error, ex);
			}
		}

		private static void OnIsPinRequestedChangeIntern(IJalnetiaRequestResult result)
		{
			try
			{
				string valueToString = SdkConvert.ToString(result);
				logger.Log(System.Diagnostics.TraceLevel.Info, "{0}.OnIsPinRequestedChangeIntern: result={1}", ObjectName, valueToString);

				if (!CallbackParameterChecker.IsCorrectRequestResult(result))
				{
					return;
				}
				if (OnIsPinRequestedChangeCallback == null)
				{
					logger.Log(System.Diagnostics.TraceLevel.Warning, "{0}.OnIsPinRequestedChangeIntern: {1}", ObjectName, ListenersAreMissing);
				}
				DelegateHandlerProvider.SyncInvoke(OnIsPinRequestedChangeCallback, result);
			}
			catch (Exception ex)
			{
				logger.Log(System.Diagnostics.TraceLevel.Error, ex);
			}
		}

		/// <summary>
		/// Attempt counts are logged directly without conversion; a count rejected by
		/// AreCorrectPinAttempts is logged but not forwarded.
		/// </summary>
		private static void OnPinAttemptsRemainingIntern(Int32 attempts)
		{
			try
			{
				logger.Log(System.Diagnostics.TraceLevel.Info, "{0}.OnPinAttemptsRemainingIntern: attempts={1}", ObjectName, attempts);

				if (!CallbackParameterChecker.AreCorrectPinAttempts(attempts))
				{
					return;
				}
				if (OnPinAttemptsRemainingCallback == null)
				{
					logger.Log(System.Diagnostics.TraceLevel.Warning, "{0}.OnPinAttemptsRemainingIntern: {1}", ObjectName, ListenersAreMissing);
				}
				DelegateHandlerProvider.SyncInvoke(OnPinAttemptsRemainingCallback, attempts);
			}
			catch (Exception ex)
			{
				logger.Log(System.Diagnostics.TraceLevel.Error, ex);
			}
		}

		private static void OnPukAttemptsRemainingIntern(Int32 attempts)
		{
			try
			{
				logger.Log(System.Diagnostics.TraceLevel.Info, "{0}.OnPukAttemptsRemainingIntern: attempts={1}", ObjectName, attempts);

				// PUK counts use their own check, AreCorrectPukAttempts, separate from the PIN
				// one.
				if (!CallbackParameterChecker.AreCorrectPukAttempts(attempts))
				{
					return;
				}
				if (OnPukAttemptsRemainingCallback == null)
				{
					logger.Log(System.Diagnostics.TraceLevel.Warning, "{0}.OnPukAttemptsRemainingIntern: {1}", ObjectName, ListenersAreMissing);
				}
				DelegateHandlerProvider.SyncInvoke(OnPukAttemptsRemainingCallback, attempts);
			}
			catch (Exception ex)
			{
				logger.Log(System.Diagnostics.TraceLevel.Error, ex);
			}
		}

		/// <summary>
		/// Status values follow the same path; IsCorrectStatus decides whether listeners see a
		/// status at all.
		/// </summary>
		private static void OnStatusIntern(JalnetiaSimStatus status)
		{
			try
			{
				logger.Log(System.Diagnostics.TraceLevel.Info, "{0}.OnStatusIntern: status={1}", ObjectName, status);

				if (!CallbackParameterChecker.IsCorrectStatus(status))
				{
					return;
				}
				if (OnStatusCallback == null)
				{
					logger.Log(System.Diagnostics.TraceLevel.Warning, "{0}.OnStatusIntern: {1}", ObjectName, ListenersAreMissing);
				}
				DelegateHandlerProvider.SyncInvoke(OnStatusCallback, status);
			}
			catch (Exception ex)
			{
				// Catching every exception here keeps a failing checker or listener from throwing
				// back into the SIM object that raised the event.
				logger.Log(System.Diagnostics.TraceLevel.Error, ex);
			}
		}
		#endregion
	}
}
