/*
 * Exposes the JALNETIA location service behind IL1LocationHandler through one lazily created,
 * lock-guarded instance. Start, Stop and SetUpdateDifference each record a call state in the
 * shared CallStates registry and pass it to JalnetiaLocationWrapper. The wrapper's completion
 * events come back to handlers that remove that state, log any SDK error and raise Started,
 * Stopped or UpdateDifferenceSet with a success flag. Position, State and UpdateDifference read
 * the wrapper's currently attached location. Position and state changes are converted and
 * forwarded through the injected delegate handler.
 */
using System;
using System.Diagnostics;
using Galrotro.DeviceAccess.Contracts;
using Galrotro.Base.Contracts;
using Galrotro.LogEngine;
using Galrotro.Platform;
using Galrotro.Jalnetia.Contracts;

namespace Galrotro.DeviceAccess.Jalnetia 
{
	/// <summary>
	/// Adapts the static JalnetiaLocationWrapper to IL1LocationHandler; one shared instance, so wrapper
	/// events are subscribed only once.
	/// </summary>
	internal class LocationHandlerOnJalnetia : IL1LocationHandler
	{
		/// <summary>
		/// Built by the first successful GetObject call and then reused; singletonLock makes sure
		/// that concurrent first calls create only one instance.
		/// </summary>
		static LocationHandlerOnJalnetia singleton = null;
		static object singletonLock = new object();
		/// <summary>
		/// Only the first successful call's delegateHandler is used, because later calls return the
		/// existing instance and ignore their argument. If the constructor throws on a null
		/// handler, singleton stays null and the next call tries again.
		/// </summary>
		static internal LocationHandlerOnJalnetia GetObject(IL0DelegateHandler delegateHandler)
		{
			lock (singletonLock)
			{
				if (singleton == null)
				{
					singleton = new LocationHandlerOnJalnetia(delegateHandler);
				}
				
				return singleton;
			}
		}
		readonly Logger logger;
		/// <summary>
		/// The registry comes from CallStates.GetObject. Entries inserted by Start, Stop and
		/// SetUpdateDifference are removed again in Location_ResultCallback.
		/// </summary>
		readonly CallStates callStates;
		readonly IL0DelegateHandler delegateHandler;

		private LocationHandlerOnJalnetia(IL0DelegateHandler delegateHandler)
		{
			if (delegateHandler == null)
				throw new ArgumentNullException("delegateHandler");
			this.delegateHandler = delegateHandler;
			logger = LoggerProvider.GetKnownLogger(KnownLoggerType.JalnetiaClient, "JalnetiaClient");
			callStates = CallStates.GetObject();
			// The handlers are attached to static wrapper events and no code here detaches them,
			// so the wrapper keeps this instance reachable.
			JalnetiaLocationWrapper.OnPositionChange += Location_OnPositionChange;
			JalnetiaLocationWrapper.OnSetUpdateDifference += Location_OnSetUpdateDifference;
			JalnetiaLocationWrapper.OnStart += Location_OnStart;
			JalnetiaLocationWrapper.OnStateChange += Location_OnStateChange;
			JalnetiaLocationWrapper.OnStop += Location_OnStop;
		}

		public IL1Position Position 
		{
			get 
			{
				// Each read wraps the current JALNETIA position in a new Position object. Null
				// means either that no location is attached or that it has no position.
				IJalnetiaLocation attachedLocation = JalnetiaLocationWrapper.AttachedLocation;
				if (attachedLocation == null)
					return null;
				IJalnetiaPosition jalnetiaPosition = attachedLocation.Position;
				if (jalnetiaPosition == null)
					return null;
				Position position = new Position(jalnetiaPosition);
				return position;
			}
		}
		
		public L1GpsState State 
		{
			get 
			{
				IJalnetiaLocation attachedLocation = JalnetiaLocationWrapper.AttachedLocation;
				// With no attached location the result is the enum's zero value, not a converted
				// JALNETIA state.
				if (attachedLocation == null)
					return default(L1GpsState);
				return ConvertStateFromJalnetia(attachedLocation.State);
			}
		}
		
		public double UpdateDifference
		{
			get 
			{
				logger.Log(TraceLevel.Verbose, "LocationHandlerOnJalnetia.get_UpdateDifference");
				IJalnetiaLocation attachedLocation = JalnetiaLocationWrapper.AttachedLocation;
				// With no attached location the result is 0, which callers cannot tell apart from
				// a real zero difference.
				if (attachedLocation == null)
					return 0;

				return attachedLocation.UpdateDifference;
			}
		}

		public event Action<bool> Started;

		public event Action<bool> Stopped;

		public event Action<bool> UpdateDifferenceSet;

		public event Action<IL1Position> PositionChanged;

		public event Action<L1GpsState> StateChanged;

		/// <summary>
		/// The result arrives later through Location_OnStart, which raises Started with true only
		/// when the SDK error is JalnetiaError.None.
		/// </summary>
		public void Start()
		{
			// The inserted call state is handed to the wrapper and expected back as result.State,
			// which the result callback uses to remove the entry.
			CallState callState = callStates.InsertUniqueCallState("IJalnetiaLocation.Start");
			JalnetiaLocationWrapper.Start(callState);
		}

		public void Stop()
		{
			CallState callState = callStates.InsertUniqueCallState("IJalnetiaLocation.Stop");
			JalnetiaLocationWrapper.Stop(callState);
		}

		public void SetUpdateDifference(double difference)
		{
			CallState callState = callStates.InsertUniqueCallState("IJalnetiaLocation.SetUpdateDifference");
			JalnetiaLocationWrapper.SetUpdateDifference(difference, callState);
		}

		/// <summary>
		/// callbackName must equal the suffix used when the call state was inserted, e.g. "OnStart"
		/// pairs with "IJalnetiaLocation.Start" only if the wrapper echoes it; a mismatch is logged as
		/// unexpected but the result still propagates.
		/// </summary>
		private void Location_ResultCallback(string callbackName, IJalnetiaRequestResult result)
		{
			logger.Log(TraceLevel.Verbose, "LocationHandlerOnJalnetia.Location_{0}", callbackName);
			string callName = String.Format("IJalnetiaLocation.{0}", callbackName);
			// The lookup uses both the built name and the state object that the wrapper returned.
			bool found = callStates.RemoveExistingCallState(callName, result.State);
			if (found == false)
			{
				logger.Log(TraceLevel.Error, "Unexpected {0}", callName);
			}
			// SDK errors are only logged here. Each caller derives its own success flag from
			// result.Error.
			if (result.Error == JalnetiaError.None)
				return;
			logger.Log(TraceLevel.Error, "JALNETIA SDK error: {0}", result.Error);
		}

		private void Location_OnPositionChange(IJalnetiaPosition position, long tickCount)
		{
			Position jalnetiaPosition = null;
			if (position != null)
				jalnetiaPosition = new Position(position);
			// A null JALNETIA position is forwarded as a null IL1Position rather than dropped.
			delegateHandler.AsyncInvoke<IL1Position>(PositionChanged, jalnetiaPosition);
		}

		private void Location_OnStateChange(JalnetiaGpsState state)
		{
			L1GpsState DeviceAccessState = ConvertStateFromJalnetia(state);
			// Like every event in this class, StateChanged is raised through
			// delegateHandler.AsyncInvoke rather than being invoked directly.
			delegateHandler.AsyncInvoke(StateChanged, DeviceAccessState);
		}

		private void Location_OnSetUpdateDifference(IJalnetiaRequestResult result)
		{
			Location_ResultCallback("OnSetUpdateDifference", result);
			// Any error other than JalnetiaError.None still raises UpdateDifferenceSet, with
			// false.
			bool success = (result.Error == JalnetiaError.None);
			delegateHandler.AsyncInvoke(UpdateDifferenceSet, success);
		}

		private void Location_OnStart(IJalnetiaRequestResult result)
		{
			Location_ResultCallback("OnStart", result);
			bool success = result.Error == JalnetiaError.None;
			delegateHandler.AsyncInvoke(Started, success);
		}

		private void Location_OnStop(IJalnetiaRequestResult result)
		{
			Location_ResultCallback("OnStop", result);
			bool success = result.Error == JalnetiaError.None;
			delegateHandler.AsyncInvoke(Stopped, success);
		}

		/// <summary>
		/// Maps the four known JALNETIA states one to one, by name, onto L1GpsState.
		/// </summary>
		private L1GpsState ConvertStateFromJalnetia(JalnetiaGpsState jalnetiaState)
		{
			L1GpsState state;
			switch (jalnetiaState)
			{
				case JalnetiaGpsState.Off:
					state = L1GpsState.Off;
					break;
				case JalnetiaGpsState.OnNoFix:
					state = L1GpsState.OnNoFix;
					break;
				case JalnetiaGpsState.OnFix:
					state = L1GpsState.OnFix;
					break;
				case JalnetiaGpsState.OnNotResponding:
					state = L1GpsState.OnNotResponding;
					break;
				// Unknown JALNETIA states fall back to Off so callers always get a defined value.
				default:
					state = L1GpsState.Off;
					logger.Log(TraceLevel.Error, "ConvertStateFromJalnetia: wrong JALNETIA GPS state ({0})", jalnetiaState);
					break;
			}
			return state;
		}
		
	}
}
