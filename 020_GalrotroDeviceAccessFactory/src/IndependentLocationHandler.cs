/*
 * Wraps a location handler that may be absent, so callers always have one object to read from,
 * command and subscribe to. Reads and commands take the inherited reader lock and go to the inner
 * interface when it is set. Reads fall back to cached last values when it is not. Commands are
 * dropped when it is not. Events from the inner interface are re-raised through the delegate
 * handler's SyncInvoke.
 */
using System;
using System.Threading;
using Galrotro.Base.Contracts;
using Galrotro.DeviceAccess.Contracts;

namespace Galrotro.DeviceAccess.Factory
{
	internal class IndependentLocationHandler : IndependentBase<IL1LocationHandler>, IL1LocationHandler
	{
		/// <summary>
		/// Cached values returned while no inner interface is set. They start as null, the enum
		/// default and 0 until a read happens with one present.
		/// </summary>
		IL1Position lastPosition;
		L1GpsState lastState;
		double lastUpdateDifference;

		internal IndependentLocationHandler(IL0DelegateHandler delegateHandler)
			: base(delegateHandler)
		{
			lastPosition = null;
			lastState = default(L1GpsState);
			lastUpdateDifference = 0;
		}

		#region IL1LocationHandler

		public event Action<bool> Started;

		public event Action<bool> Stopped;

		public event Action<bool> UpdateDifferenceSet;

		public event Action<IL1Position> PositionChanged;

		public event Action<L1GpsState> StateChanged;

		/// <summary>
		/// A read with an inner interface also refreshes the cache. After the inner interface goes
		/// away, callers keep seeing the last known position instead of null.
		/// </summary>
		public IL1Position Position { 
			get{
				interfaceLock.AcquireReaderLock(Timeout.Infinite);
				try {
					if (sdkDependentInterface != null){
						lastPosition = sdkDependentInterface.Position;
					}
					return lastPosition;
				} 
				finally { interfaceLock.ReleaseReaderLock(); }
			} 
		}

		public L1GpsState State { 
			get { 
				interfaceLock.AcquireReaderLock(Timeout.Infinite);
				try {
					if (sdkDependentInterface != null){
						lastState = sdkDependentInterface.State;
					}
					return lastState;
				} 
				finally { interfaceLock.ReleaseReaderLock(); }
			}
		}

		public Double UpdateDifference { 
			get { 
				interfaceLock.AcquireReaderLock(Timeout.Infinite);
				try {
					if (sdkDependentInterface != null){
						lastUpdateDifference = sdkDependentInterface.UpdateDifference;
					}
					return lastUpdateDifference;
				} 
				finally { interfaceLock.ReleaseReaderLock(); }
			}
		}

		/// <summary>
		/// With no inner interface the call returns quietly, so no Started event follows.
		/// </summary>
		public void Start()
		{
			interfaceLock.AcquireReaderLock(Timeout.Infinite);
			try {
				if (sdkDependentInterface == null) {
					return;
				}
				sdkDependentInterface.Start();
			} 
            finally { interfaceLock.ReleaseReaderLock(); }
		}

		public void Stop()
		{
			interfaceLock.AcquireReaderLock(Timeout.Infinite);
			try {
				if (sdkDependentInterface == null) {
					return;
				}
				sdkDependentInterface.Stop();
			} 
            finally { interfaceLock.ReleaseReaderLock(); }
		}

		/// <summary>
		/// The value is forwarded unchanged, and the outcome arrives later through
		/// UpdateDifferenceSet.
		/// </summary>
		public void SetUpdateDifference(double difference)
		{
			interfaceLock.AcquireReaderLock(Timeout.Infinite);
			try {
				if (sdkDependentInterface == null) {
					return;
				}
				sdkDependentInterface.SetUpdateDifference(difference);
			} 
			finally { interfaceLock.ReleaseReaderLock(); }
		}

		#endregion

		/// <summary>
		/// Subscribers attach to this wrapper's events, and these relays pass each inner event on
		/// through the delegate handler.
		/// </summary>
		private void OnPositionChanged(IL1Position position)
		{
			delegateHandler.SyncInvoke(PositionChanged, position);
		}

		private void OnStarted(bool success)
		{
			delegateHandler.SyncInvoke(Started, success);
		}

		private void OnStateChanged(L1GpsState state)
		{
			delegateHandler.SyncInvoke(StateChanged, state);
		}

		private void OnStopped(bool success)
		{
			delegateHandler.SyncInvoke(Stopped, success);
		}

		private void OnUpdateDifferenceSet(bool success)
		{
			delegateHandler.SyncInvoke(UpdateDifferenceSet, success);
		}

		#region IndependentBase

		/// <summary>
		/// The inner interface is dereferenced without a null check, so it must be set before this
		/// runs.
		/// </summary>
		protected override void RegisterEvents()
		{
			sdkDependentInterface.PositionChanged += OnPositionChanged;
			sdkDependentInterface.Started += OnStarted;
			sdkDependentInterface.StateChanged += OnStateChanged;
			sdkDependentInterface.Stopped += OnStopped;
			sdkDependentInterface.UpdateDifferenceSet += OnUpdateDifferenceSet;
		}

		/// <summary>
		/// Detaches exactly the five relays added in RegisterEvents, so a released inner interface
		/// no longer raises events here.
		/// </summary>
		protected override void UnregisterEvents()
		{
			sdkDependentInterface.PositionChanged -= OnPositionChanged;
			sdkDependentInterface.Started -= OnStarted;
			sdkDependentInterface.StateChanged -= OnStateChanged;
			sdkDependentInterface.Stopped -= OnStopped;
			sdkDependentInterface.UpdateDifferenceSet -= OnUpdateDifferenceSet;
		}

		#endregion
	}
}
