/*
 * Routes AT-command requests and callbacks between a single JalnetiaAtCommands child and the rest
 * of the layer. SetObject creates or drops that child. A request is accepted only from the current
 * child instance; it is then logged, checked and handed to ParentFunctions.PerformThreadOperation
 * together with the matching event's delegate. Results travel the other way: the Trigger methods
 * wrap and check the data, log it, and pass it to the current child under informationLock. If no
 * child exists, they log an invalid object instead.
 */
using System;
using CommonObjects.Level0;
using Galrotro.Jalnetia.Contracts;

namespace CommonObjects.Level1
{
	internal class AtCommandsParent
	{
		/// <summary>
		/// Prefix passed to every log and invalid-object call from this class, so its entries can
		/// be told apart.
		/// </summary>
		private const String ModuleName = "JalnetiaAtCommands";

		/// <summary>
		/// These events are not raised here. Their current delegate values are passed to
		/// PerformThreadOperation, and that value is null when nothing has subscribed.
		/// </summary>
		internal event Action<Object> StartAtMonitoringCalled;
		internal event Action<Object> StopAtMonitoringCalled;
		internal event Action<String> SendAtCommandCalled;

		/// <summary>
		/// informationLock guards jalnetiaAtCommands and atCommandsExist; every read or write of the
		/// child happens inside it.
		/// </summary>
		private readonly SdkHandling parent;
		private readonly Object informationLock;
		private JalnetiaAtCommands jalnetiaAtCommands;
		private Boolean atCommandsExist;

		/// <summary>
		/// Starts with no child, so SetObject(true) must run before any request or callback can
		/// reach one.
		/// </summary>
		internal AtCommandsParent(SdkHandling parent)
		{
			if (parent == null)
			{
				throw new ArgumentNullException("parent");
			}

			this.parent = parent;
			this.informationLock = new Object();
			this.jalnetiaAtCommands = null;
			this.atCommandsExist = false;
		}

		/// <summary>
		/// A stale or foreign instance is logged as invalid and ignored; only the child returned by
		/// GetObject can start monitoring.
		/// </summary>
		internal void StartAtMonitoring(JalnetiaAtCommands child, Object state)
		{
			FunctionWithState(child, state, "StartAtMonitoring", FunctionType.AtCommandsStartAtMonitoring, this.StartAtMonitoringCalled);
		}

		internal void StopAtMonitoring(JalnetiaAtCommands child, Object state)
		{
			FunctionWithState(child, state, "StopAtMonitoring", FunctionType.AtCommandsStopAtMonitoring, this.StopAtMonitoringCalled);
		}

		internal void SendAtCommand(JalnetiaAtCommands child, String atCommand, Object state)
		{
			FunctionWithAtCommandAndState(child, atCommand, state, "SendAtCommand", FunctionType.AtCommandsSendAtCommand, this.SendAtCommandCalled);
		}

		/// <summary>
		/// Wraps the caller's state and error into a JalnetiaRequestResult and hands it to the
		/// child.
		/// </summary>
		internal void TriggerOnStartAtMonitoring(Object state, JalnetiaError error)
		{
			TriggerCallbackWithResult(state, error, "OnStartAtMonitoring", CallbackType.AtCommandsOnStartAtMonitoring);
		}

		internal void TriggerOnStopAtMonitoring(Object state, JalnetiaError error)
		{
			TriggerCallbackWithResult(state, error, "OnStopAtMonitoring", CallbackType.AtCommandsOnStopAtMonitoring);
		}

		internal void TriggerOnAtMonitor(String atResponse)
		{
			TriggerCallbackWithAtResponseAndTicks(atResponse, "OnAtMonitor", CallbackType.AtCommandsOnAtMonitor);
		}
		
		/// <summary>
		/// Reconciles the child with the flag. True with no child creates one; false with a child
		/// drops it. The two matching cases change nothing, so calling SetObject(true) again keeps
		/// the same instance rather than replacing it.
		/// </summary>
		internal void SetObject(Boolean atCommandsExist)
		{
			lock (this.informationLock)
			{
				this.atCommandsExist = atCommandsExist;

				if (!IsCorrectJalnetiaObject() && this.atCommandsExist)
				{
					this.jalnetiaAtCommands = new JalnetiaAtCommands(this.parent);
					return;
				}

				if (IsCorrectJalnetiaObject() && !this.atCommandsExist)
				{
					// From here on, requests from the dropped instance fail IsCorrectChild and are
					// ignored.
					this.jalnetiaAtCommands = null;
					return;
				}
			}
		}
		
		/// <summary>
		/// May return null. The lock keeps the read consistent with SetObject, but the returned
		/// instance can still be dropped right afterwards.
		/// </summary>
		internal JalnetiaAtCommands GetObject()
		{
			lock (this.informationLock)
			{
				return this.jalnetiaAtCommands;
			}
		}
		
		private Boolean IsCorrectJalnetiaObject()
		{
			return (this.jalnetiaAtCommands != null);
		}
		
		/// <summary>
		/// Uses reference comparison, so an earlier instance that SetObject has replaced no longer
		/// matches, even while it is still in use.
		/// </summary>
		private Boolean IsCorrectChild(JalnetiaAtCommands child)
		{
			if ((child == null) || (!IsCorrectJalnetiaObject()))
			{
				return false;
			}

			return (this.jalnetiaAtCommands == child);
		}

		private void FunctionWithState(JalnetiaAtCommands child, Object state, String functionName, FunctionType functionType, Delegate threadFunction)
		{
			// Only this identity check holds the lock; the logging, the parameter checks and the
			// thread operation all run without it.
			lock (this.informationLock)
			{
				if (!IsCorrectChild(child))
				{
					ParentFunctions.LogInvalidObject(ModuleName, functionName);
					return;
				}
			}

			// The state is turned into text and logged before CheckState runs, so the log shows
			// the value as it arrived.
			String stateString = SdkConvert.StateToString(state);
			ParentFunctions.LogParameters(ModuleName, functionName, "state={0}", stateString);
			FunctionParameterChecker.CheckState(state);
			ParentFunctions.PerformThreadOperation(functionType, threadFunction, state);
		}

		/// <summary>
		/// Follows the same flow as FunctionWithState, but the AT command is also logged and is
		/// checked after the state. The command text is what goes to PerformThreadOperation.
		/// </summary>
		private void FunctionWithAtCommandAndState(JalnetiaAtCommands child, String atCommand, Object state, String functionName, FunctionType functionType, Delegate threadFunction)
		{
			lock (this.informationLock)
			{
				if (!IsCorrectChild(child))
				{
					ParentFunctions.LogInvalidObject(ModuleName, functionName);
					return;
				}
			}

			String stateString = SdkConvert.StateToString(state);
			ParentFunctions.LogParameters(ModuleName, functionName, "atCommand={0}; state={1}", atCommand, stateString);
			FunctionParameterChecker.CheckState(state);
			FunctionParameterChecker.CheckAtCommand(atCommand);
			ParentFunctions.PerformThreadOperation(functionType, threadFunction, atCommand);
		}

		private void TriggerCallbackWithResult(Object state, JalnetiaError error, String functionName, CallbackType callbackType)
		{
            // A newly constructed result is never null, so the check below passes on this path.
            JalnetiaRequestResult result = new JalnetiaRequestResult(state, error);
			Boolean isCorrectResult = CallbackParameterChecker.IsCorrectRequestResult(result);

			if (!isCorrectResult)
			{
				return;
			}

			String resultString = SdkConvert.ToString(result);
			ParentFunctions.LogParameters(ModuleName, functionName, "result={0}", resultString);

			// Validation and logging happen before the lock. If no child exists, the result is
			// logged as invalid and dropped, not queued.
			lock (this.informationLock)
			{
				if (!IsCorrectJalnetiaObject())
				{
					ParentFunctions.LogInvalidObject(ModuleName, functionName);
					return;
				}

				// One helper serves both monitoring callbacks; any other callback type is only
				// logged.
				switch (callbackType)
				{
				case CallbackType.AtCommandsOnStartAtMonitoring:
					this.jalnetiaAtCommands.TriggerOnStartAtMonitoring(result);
					break;
				case CallbackType.AtCommandsOnStopAtMonitoring:
					this.jalnetiaAtCommands.TriggerOnStopAtMonitoring(result);
					break;
				default:
					ParentFunctions.LogInvalidCallbackType(ModuleName, functionName, callbackType);
					break;
				}
			}
		}

		private void TriggerCallbackWithAtResponseAndTicks(String atResponse, String functionName, CallbackType callbackType)
		{
			// The tick count is read before any check, stamping the response with the time this
			// method ran.
			Int64 ticks = TickProvider.GetTickCount();
			// Both checkers return true for every input, so this path always continues.
			Boolean isCorrectResult = CallbackParameterChecker.IsCorrectAtResponse(atResponse) && CallbackParameterChecker.AreCorrectTicks(ticks);

			if (!isCorrectResult)
			{
				return;
			}

			ParentFunctions.LogParameters(ModuleName, functionName, "atResponse={0}; ticks={1}", atResponse, ticks);

			lock (this.informationLock)
			{
				if (!IsCorrectJalnetiaObject())
				{
					ParentFunctions.LogInvalidObject(ModuleName, functionName);
					return;
				}

				switch (callbackType)
				{
				case CallbackType.AtCommandsOnAtMonitor:
					this.jalnetiaAtCommands.TriggerOnAtMonitor(atResponse, ticks);
					break;
				default:
					ParentFunctions.LogInvalidCallbackType(ModuleName, functionName, callbackType);
					break;
				}
			}
		}
	}
}
