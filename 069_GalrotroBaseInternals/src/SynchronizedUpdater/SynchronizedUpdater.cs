namespace Galrotro.Base.Internals.SynchronizedUpdater
{
    using System;
    using System.Threading;

    /// <summary>
    /// Represents logic enabling to synchronize updating of different objects.
    /// </summary>
    internal class SynchronizedUpdater : Galrotro.Base.Contracts.IL0SynchronizedUpdater, IDisposable
    {
        /// <summary>
        /// This constant holds the name of class which are shown in exceptions.
        /// </summary>
        private const string ObjectName = "SynchronizedUpdater";

        /// <summary>
        /// This object holds updating methods.
        /// </summary>
        private readonly TimerCallback updatingCallback;

        /// <summary>
        /// This object holds methods' arguments.
        /// </summary>
        private readonly object updatingCallbackState;

        /// <summary>
        /// This object contains timer which updates everything.
        /// </summary>
        private readonly Timer updatingTimer;

        /// <summary>
        /// This object synchronizes same timers' callbacks.
        /// </summary>
        private readonly object updatingLock;

        /// <summary>
        /// Interval between updates of configuration in milliseconds.
        /// </summary>
        private int updatingPeriod;

        /// <summary>
        /// This boolean value shows that configuration already updating.
        /// </summary>
        private bool isUpdating;

        /// <summary>
        /// This boolean value shows that object already disposed.
        /// </summary>
        private bool disposed;

        #region IL0SynchronizedUpdater Members

        /// <summary>
        /// Starts slow updating of configuration.
        /// </summary>
        /// <param name="period">Interval between updates of configuration in milliseconds.</param>
        public void StartUpdating(int period)
        {
            // Checked before taking the lock, so a Dispose that races with this call is not
            // excluded here.
            if (this.disposed)
            {
                throw new ObjectDisposedException(SynchronizedUpdater.ObjectName);
            }
            // Only zero and above, or Timeout.Infinite (-1), are accepted, because those are the
            // only values Timer.Change takes for the due time.
            if (period < 0 && period != Timeout.Infinite)
            {
                throw new ArgumentOutOfRangeException("period");
            }
            lock (this.updatingLock)
            {
                if (this.isUpdating)
                {
                    return;
                }
                // The first run is queued while the lock is held. When that run takes the lock
                // after its callback, it therefore already sees the new period and isUpdating set
                // to true. It then arms the timer, which starts the cycle. A period of
                // Timeout.Infinite gives that single run and nothing more.
                this.ForceUpdate();
                this.updatingPeriod = period;
                this.isUpdating = true;
            }
        }

        /// <summary>
        /// Stops updating of configuration.
        /// </summary>
        public void StopUpdating()
        {
            if (this.disposed)
            {
                throw new ObjectDisposedException(SynchronizedUpdater.ObjectName);
            }
            lock (this.updatingLock)
            {
                if (!this.isUpdating)
                {
                    return;
                }
                // This cancels a pending tick. A run already in progress sees isUpdating as false
                // under the lock and does not arm the timer again.
                this.updatingTimer.Change(Timeout.Infinite, Timeout.Infinite);
                this.updatingPeriod = Timeout.Infinite;
                this.isUpdating = false;
            }
        }

        /// <summary>
        /// Forces fast updating of configuration.
        /// </summary>
        public void ForceUpdate()
        {
            if (this.disposed)
            {
                throw new ObjectDisposedException(SynchronizedUpdater.ObjectName);
            }
            // The caller does not wait for the run. While updating is on, every forced run also
            // re-arms the timer, so the next scheduled run counts from the end of that forced run.
            ThreadPool.QueueUserWorkItem(this.UpdatingFunction);
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Releases the object occupied resources.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases the object occupied resources.
        /// </summary>
        /// <param name="disposing">Is object disposing or getting .</param>
        protected virtual void Dispose(bool disposing)
        {
            if (this.disposed)
            {
                return;
            }
            if (disposing)
            {
                if (this.updatingTimer != null)
                {
                    this.updatingTimer.Dispose();
                }
            }
            this.disposed = true;
        }

        #endregion

        /// <summary>
        /// This method is used by updating timers.
        /// </summary>
        /// <param name="state">Unused object is required for timer's delegate.</param>
        private void UpdatingFunction(object state)
        {
            try
            {
                // Callback exceptions are swallowed so that a failing update never stops the
                // rescheduling below.
                this.updatingCallback.Invoke(this.updatingCallbackState);
            }
            catch
            {
                // ignored
            }
            try
            {
                lock (this.updatingLock)
                {
                    if (!this.isUpdating)
                    {
                        return; // Type.StopUpdating() was called already or will be called soon ...
                    }
                    // Checked so that a Change on a disposed timer is not attempted. The outer
                    // catch still absorbs the ObjectDisposedException if Dispose wins the race.
                    if (!this.disposed)
                    {
                        // The timer is armed as one-shot and re-armed only after the callback
                        // returns. Scheduled runs therefore never overlap. With a period of 5000
                        // ms and a callback that takes 2000 ms, runs start about 7000 ms apart.
                        this.updatingTimer.Change(this.updatingPeriod, Timeout.Infinite);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Initializes new instance of the <code>SynchronizedUpdater</code> class to be used stand alone.
        /// </summary>
        /// <param name="callback">The called method.</param>
        public SynchronizedUpdater(TimerCallback callback) : this(callback, null)
        {
        }

        /// <summary>
        /// Initializes new instance of the <code>SynchronizedUpdater</code> class to be used with object.
        /// </summary>
        /// <param name="callback">The called method.</param>
        /// <param name="callbackState">The object whose method will be called.</param>
        public SynchronizedUpdater(TimerCallback callback, object callbackState)
        {
            // Some protection against exceptions ...
            if (callback == null)
            {
                throw new ArgumentNullException("callback");
            }
            // Okay, initization ...
            this.updatingCallback = callback;
            this.updatingCallbackState = callbackState;
            // Created unarmed. Only UpdatingFunction arms it.
            this.updatingTimer = new Timer(this.UpdatingFunction, null, Timeout.Infinite, Timeout.Infinite);
            this.updatingLock = new object();
            this.updatingPeriod = Timeout.Infinite;
            this.isUpdating = false;
            this.disposed = false;
        }
    }
}
