using System;
using System.Threading;

namespace Galrotro.Common
{
	/// <summary>
	/// Future object for an operation that runs in the background and gives no result: the
	/// worker calls SetAsCompleted once, the caller waits for it with EndInvoke, which rethrows
	/// the exception the operation ended with, if any.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
	public class AsyncResultNoResult : IAsyncResult
	{
		#region Fields
		// Fields set at construction which never change while operation is pending
		private readonly AsyncCallback asyncCallback;
		private readonly Object asyncState;

		// Values of completedState
		private const Int32 statePending = 0;
		private const Int32 stateCompletedSynchronously = 1;
		private const Int32 stateCompletedAsynchronously = 2;
		private Int32 completedState = statePending;

		// Created only when someone asks for it before the operation completes
		private ManualResetEvent asyncWaitHandle;

		// Exception the operation ended with; null when it succeeded
		private Exception exception;
		#endregion

		#region Constructors
		/// <summary>
		/// Creates a pending future; the callback, if any, runs once the operation completes.
		/// </summary>
		/// <param name="asyncCallback">called on completion, may be null</param>
		/// <param name="state">caller's state, given back through AsyncState</param>
		public AsyncResultNoResult(AsyncCallback asyncCallback, Object state)
		{
			this.asyncCallback = asyncCallback;
			this.asyncState = state;
		}
		#endregion

		#region Membermethods
		/// <summary>
		/// Marks the operation as completed, wakes the waiters and calls the callback.
		/// </summary>
		/// <exception cref="InvalidOperationException">When the operation was already completed.</exception>
		/// <param name="exception">exception the operation ended with, null on success</param>
		/// <param name="completedSynchronously">true when completed on the caller's thread</param>
		public void SetAsCompleted(Exception exception, Boolean completedSynchronously)
		{
			// Passing null for exception means no error occurred
			this.exception = exception;

			// Only the first call may change the state
			Int32 prevState = Interlocked.Exchange(ref this.completedState,
				completedSynchronously ? stateCompletedSynchronously : stateCompletedAsynchronously);
			if (prevState != statePending)
			{
				throw new InvalidOperationException("You can set a result only once");
			}

			// If the event exists, set it
			if (this.asyncWaitHandle != null)
			{
				this.asyncWaitHandle.Set();
			}

			// If a callback method was set, call it
			if (this.asyncCallback != null)
			{
				this.asyncCallback(this);
			}
		}

		/// <summary>
		/// Waits until the operation has completed and rethrows its exception, if any.
		/// </summary>
		public void EndInvoke()
		{
			// This method assumes that only 1 thread calls EndInvoke for this object
			if (!this.IsCompleted)
			{
				// If the operation isn't done, wait for it
				this.AsyncWaitHandle.WaitOne();
				this.AsyncWaitHandle.Close();
				this.asyncWaitHandle = null;  // Allow early GC
			}

			// Operation is done: if an exception occurred, throw it
			if (this.exception != null)
			{
				throw this.exception;
			}
		}
		#endregion

		#region IAsyncResult Members
		/// <summary>
		/// The caller's state given at construction.
		/// </summary>
		public Object AsyncState
		{
			get
			{
				return this.asyncState;
			}
		}

		/// <summary>
		/// True when the operation completed on the caller's thread.
		/// </summary>
		public Boolean CompletedSynchronously
		{
			get
			{
				return Thread.VolatileRead(ref this.completedState) == stateCompletedSynchronously;
			}
		}

		/// <summary>
		/// Event set once the operation has completed; created on first request.
		/// </summary>
		public WaitHandle AsyncWaitHandle
		{
			get
			{
				if (this.asyncWaitHandle == null)
				{
					Boolean done = this.IsCompleted;
					ManualResetEvent mre = new ManualResetEvent(done);
					if (Interlocked.CompareExchange(ref this.asyncWaitHandle, mre, null) != null)
					{
						// Another thread created this object's event; dispose the one we created
						mre.Close();
					}
					else
					{
						if (!done && this.IsCompleted)
						{
							// If the operation wasn't done when we created the event but now it
							// is done, set the event
							this.asyncWaitHandle.Set();
						}
					}
				}

				return this.asyncWaitHandle;
			}
		}

		/// <summary>
		/// True once SetAsCompleted has been called.
		/// </summary>
		public Boolean IsCompleted
		{
			get
			{
				return Thread.VolatileRead(ref this.completedState) != statePending;
			}
		}
		#endregion
	}
}
