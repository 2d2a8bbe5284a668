/*
 * Runs a callback on the thread pool over and over, scheduling each timer run only after the
 * previous run finishes. StartUpdating queues an immediate run. While updating is on, every run
 * then re-arms a one-shot timer with the stored period, under the shared lock. StopUpdating and
 * Dispose end the re-arming. Exceptions thrown by the callback are swallowed.
 */
using System;
using System.Threading;

namespace Galrotro.Base.Contracts
{
	public class SynchronizedUpdater : IL0SynchronizedUpdater, IDisposable
	{
		private const string ObjectName = "SynchronizedUpdater";

		#region [Members]

		private readonly TimerCallback updatingCallback;
		private readonly object updatingCallbackState;

		private readonly Timer updatingTimer;
		private readonly object updatingLock;

		private int updatingPeriod;
		private bool isUpdating;
		private bool disposed;

		#endregion [Members]

		public SynchronizedUpdater(TimerCallback callback)
			: this(callback, null)
		{
		}

		public SynchronizedUpdater(TimerCallback callback, object callbackState)
		{
			if (callback == null)
				throw new ArgumentNullException("callback");

			this.updatingCallback = callback;
			this.updatingCallbackState = callbackState;

			// Created disarmed; UpdatingFunction arms it for a single firing after each run.
			this.updatingTimer = new Timer(new TimerCallback(UpdatingFunction), null, Timeout.Infinite, Timeout.Infinite);
			this.updatingLock = new object();

			this.updatingPeriod = Timeout.Infinite;
			this.isUpdating = false;
			this.disposed = false;
		}

		public void StartUpdating(int period)
		{
			if (this.disposed)
				throw new ObjectDisposedException(ObjectName);

			// Accepts 0 or more, or -1 (Timeout.Infinite), which makes the immediate run the only
			// one.
			if ((period < 0) && (period != -1))
				throw new ArgumentOutOfRangeException("period");

			lock (this.updatingLock)
			{
				if (this.isUpdating)
					return;

				// The queued run waits on this lock before re-arming, so it sees isUpdating true
				// and the new period once this block exits.
				ForceUpdate();

				this.updatingPeriod = period;
				this.isUpdating = true;
			}
		}

		public void StopUpdating()
		{
			if (this.disposed)
				throw new ObjectDisposedException(ObjectName);

			lock (this.updatingLock)
			{
				if (!this.isUpdating)
					return;

				this.updatingTimer.Change(-1, -1);
				this.updatingPeriod = -1;
				this.isUpdating = false;
			}
		}

		public void ForceUpdate()
		{
			if (this.disposed)
				throw new ObjectDisposedException(ObjectName);

			// Runs outside the timer, so it can overlap a timer-driven run; when updating is on,
			// it also re-arms the timer after it finishes.
			ThreadPool.QueueUserWorkItem(new WaitCallback(this.UpdatingFunction));
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			lock (this.updatingLock)
			{
				if (!this.disposed)
				{
					if (disposing && (this.updatingTimer != null))
						this.updatingTimer.Dispose();

					this.disposed = true;
				}
			}
		}

		private void UpdatingFunction(object state)
		{
			try
			{
				this.updatingCallback(this.updatingCallbackState);
			}
			catch
			{
			}

			lock (this.updatingLock)
			{
				if (!this.isUpdating)
					return;

				// Re-arming only here keeps timer runs from overlapping: with period 1000, the
				// next run starts 1000 ms after this one ends.
				if (!this.disposed)
					this.updatingTimer.Change(this.updatingPeriod, -1);
			}
		}
	}
}
