using System;
using System.Threading;
using Galrotro.LogEngine;

namespace Galrotro.DeviceAccess.Legacy
{
    /// <summary>
    /// We offer two ways to request:
    /// 1) Normal (blocking) way via EndInvoke(), 2) Async way.
    /// </summary>
    [Serializable]
    internal abstract class Request
    {
        /// <summary>
        /// One lock shared by every request instance, so state changes on any request serialize
        /// against all others.
        /// </summary>
        static object myLock = new Object();

        object state;                       // copy of AsyncState
        AsyncCallbackEx callback;           // Callback for this request

        /// <summary> Used only in Client->Actor direction. </summary>
        internal readonly ExecutionContext Context;

        /// <summary>
        /// Not serialized, so a deserialized copy has a null event; EndInvoke then skips waiting
        /// and Notify would fail on Set.
        /// </summary>
        [NonSerialized]
        ManualResetEvent evDone = null;     // null on server side.
        bool isDone;                        // Only actual in client process space;
        bool isCancel;                      // Ditto.
        Exception error;                    // Ditto.
        /// <summary>
        /// Static, so it counts requests across all instances, and the logging property writes the
        /// shared counter.
        /// </summary>
        static long callNumber;             // LOGGING
        DateTime startTime;                 // LOGGING
        DateTime endTime;                   // LOGGING



        /// <summary>
        /// One of our requests are about to call the Executor on the server side.
        /// To prepare things there, we call it "Execute" (not "Invoke").
        /// </summary>
        internal abstract void Execute(Object executeState);


        /// <summary>
        /// Deserialization needs a public parameterless constructor; it leaves the event null and
        /// no context captured.
        /// </summary>
        public Request()
        { /* Needed for deserializing. */ }

        internal Request(Object state, AsyncCallbackEx callback)
        {
            startTime = System.DateTime.Now;
            // Unsynchronized increment of a shared static; concurrent constructors may lose
            // counts, and it only feeds logging.
            callNumber++;
            this.state = state;
            this.callback = callback;
            this.isDone = this.isCancel = false;
            this.evDone = new ManualResetEvent(false);

            // Captures the caller's execution context so work done for this request can run under
            // it.
            this.Context = ExecutionContext.Capture();
        }


        /// <summary> For LOGGING only. </summary>
        public long _CallNumber      { get { return callNumber; }  set { callNumber = value; } }
        public DateTime _StartTime   { get { return startTime; }  set { startTime = value; } } // LOGGING
        public DateTime _EndTime     { get { return endTime; }  set { endTime = value; } }     // LOGGING
        /// <summary>
        /// The setter ignores its value; only the getter carries information.
        /// </summary>
        public String _Error         { get { return (error != null) ? error.Message : String.Empty; }  set { } }



        #region IAsyncResult Members (client side)

        //
        // Normally, Request class wouldn't have to implement IAsyncResult::*.
        // But remote proxy (MarshalByRefObject) needs to hide this Remoting detail.
        // Therefore an adapter class (RequestWrapper) is used on Client side to
        // deliver IAsyncResult objects.
        //

        public Object AsyncState { get { return state; } }

        public WaitHandle AsyncWaitHandle 
        { 
            get 
            {
                lock (myLock)
                {
                    Tracer t = new Tracer();
                    try
                    {
                        return evDone;
                    }
                    catch (Exception e) { t.WriteErrorLine(e.ToString()); return null; }
                    finally             { t.Dispose(); }
                }
            } 
        }

        public bool IsCompleted         { get { lock (myLock) { return isDone; } } }

        /// <summary>
        /// Completion is always signalled from another thread via Notify, never inline.
        /// </summary>
        public bool CompletedSynchronously
        {
            get { return false; }
        }

        /// <summary>
        /// Cancel this request, because a new request like disconnect
        /// was issued by the same web client.
        /// </summary>
        public void Cancel()
        {
            lock (myLock)
            {
                this.isCancel = true;
            }
        }

        ///<summary>
        /// End an async method call.
        /// Blocks until the result is available, unless the request is already done.
        /// May only be called once per request, because it releases all system resources.
        ///</summary>
        /// <remarks> Naming convention copied from BeginInvoke.</remarks>
        /// <exception cref="Exception"> Re-throws any exception thown by Request::Execute().
        /// </exception>
        internal void EndInvoke()        
        {
            WaitHandle wh = null;
            // Copies the handle under the lock but waits outside it, because Notify needs the same
            // lock to set the event.
            lock (myLock) { wh = this.evDone; } // Don't keep lock while waiting.
            if (wh != null)
            {
                wh.WaitOne();
                // Closing the handle is why EndInvoke may run only once; a second call would wait
                // on a closed handle.
                wh.Close();
            }

            // Rethrowing replaces the original stack trace with this one.
            if (error != null)
                throw error;
        }

        /// <summary> Throws if this request was canceled. </summary>
        protected void CheckCancel() 
        {
            // Cancellation is cooperative: derived Execute code must call this to observe it.
            lock (myLock)
            {
                if (isCancel)
                    throw new RequestCanceledException();
            }
        }

        #endregion



        internal Exception AsyncException { set { error = value; } }


        /// <summary> Called on server side. </summary>
        internal void Notify()
        {
            // Done flag and event are set together under the lock so IsCompleted and the wait
            // handle agree.
            lock (myLock)
            {
                this.isDone = true;
                this.evDone.Set();
            }

            // The callback runs outside the lock, so it may query this request without
            // deadlocking.
            if (callback != null)
                callback(this);
        }


    } // end abstract class Request
} // end namespace
