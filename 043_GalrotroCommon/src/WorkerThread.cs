using System;
using System.Threading;

namespace Galrotro.Common
{
    /// <summary>
    /// Derived classes create and assign CurrentThread before Start; the loop must poll EndLoop,
    /// or Kill can stall, and set the handle when it finishes.
    /// </summary>
    public abstract class WorkerThread: IDisposable
    {/****************fields*******************/

        // Manualreset event for indicating that this thread has ended.
        private ManualResetEvent myThreadHandle;

        // The thread that does all the work.
        private Thread currentThread;

        // return code of Thread
        private Returncode rc;
        // exception of an error Thread can't catch
        private Exception error;
        // end time of the running Thread
        private DateTime endTime;
        // start time of Thread
        private DateTime startTime;

        // We need to ensure that no other threads are running when we close the event
        private bool isKilled = false;

        // A flag for the thread indicating if it should terminate its loop or complete whatever operation it is working on.
        private bool endLoop = false;
        // A mutex (to regulate synchronized access to the endLoop flag)
        private Mutex endLoopMutex;
        /******************ctor/dtor****************************/
        public System.Threading.ManualResetEvent CurrentThreadHandle
        {
            get { return myThreadHandle; }
            set { myThreadHandle = value; }
        }

        public Thread CurrentThread
        {
            get { return currentThread; }
            set { currentThread = value; }
        }

        public Returncode RC
        {
            get { return rc; }
            set { rc = value; }
        }

        public Exception Error
        {
            get { return error; }
            set { error = value; }
        }

        public DateTime StartTime
        {
            get { return startTime; }
            set { startTime = value; }
        }

        public DateTime EndTime
        {
            get { return endTime; }
            set { endTime = value; }
        }

        /// <summary>Initializes an instance of the WorkerThread class</summary>
        /// <remarks>
        /// Creates a new manual reset event initalized to false
        /// and Mutex endLoopMutex
        /// </remarks>
        protected WorkerThread()
        {
            endLoopMutex = new Mutex();
            myThreadHandle = new ManualResetEvent(false);
        }

        /// <summary>Starts a thread</summary>
        public void Start()
        {
            // Throws if CurrentThread was never assigned or was already started.
            CurrentThread.Start();
        }

        /*********  destructor  ************/

        /// <summary>Releases the resources used by the Threadclass.</summary>
        /// <remarks>Kills the running thread if neccessary.</remarks>
        public void Dispose()
        {
            // Kill waits for the loop to end, so Dispose blocks until the worker notices EndLoop.
            Kill();
            GC.SuppressFinalize(this);
        }

        /// <summary>Shuts down the running thread if it exists.</summary>
        public void Kill()
        {
            // The isKilled flag keeps the mutex and event from being closed twice when both
            // Dispose and the finalizer run.
            if (!isKilled)
            {
                // A thread that is no longer running returns here without closing the mutex or the
                // event.
                if (!IsAlive)
                    return;
               
                // End the thread loop
                EndLoop = true;
                // wait for the thread to end
                this.Join();
                // The handles are closed only after Join, because the worker may still touch
                // EndLoop or the event until it exits.
                endLoopMutex.Close();
                myThreadHandle.Close();
                isKilled = true;
            }

        }

        /// <summary>Destructor: ensures proper cleanup of the running thread.</summary>
        ~WorkerThread()
        {
            // Runs on the finalizer thread, where Kill may block waiting for the worker to exit.
            Kill();
        }

        /*******************class methods******************************/
        /// <summary>Gets or sets a flag indicating that the thread loop should be terminated</summary>
        /// <remarks>Synchronization via a mutex ensures that only the creating
        ///         thread can modify the value of this property. Worker thread
        ///         should check this flag frequently, since there is no other
        ///         way for it to know when it can stop blocking and end.</remarks>
        protected bool EndLoop
        {
            get
            {
                bool wasSet = false;
                // Every read and write takes the mutex, so the flag is always seen as a whole
                // value across threads.
                this.endLoopMutex.WaitOne();
                wasSet = this.endLoop;
                this.endLoopMutex.ReleaseMutex();
                return wasSet;
            }
            set
            {
                this.endLoopMutex.WaitOne();
                endLoop = value;
                this.endLoopMutex.ReleaseMutex();
            }
        }

        public Returncode Status
        {
            get
            {
                return this.rc;
            }
        }

        public Thread Thread
        {
            get
            {
                return currentThread;
            }
        }

        public WaitHandle Handle
        {
            get
            {
                return myThreadHandle;
            }
        }

        public string Name
        {
            get
            {
                return currentThread.Name;
            }
            set
            {
                currentThread.Name = value;
            }
        }

        public bool IsAlive
        {
            get
            {
                // Polls the event without waiting, giving the worker's own signal that it has
                // finished.
                bool handleIsSet = this.myThreadHandle.WaitOne(TimeSpan.Zero, true);
                // Spins while the handle is set but the thread is still running; this skips the
                // brief moment during shutdown where the worker has signalled but not yet exited.
                while (handleIsSet && this.currentThread.IsAlive)
                {
                    Thread.Sleep(0);
                }
                return this.currentThread.IsAlive;
            }
        }

        public void Join()
        {
            // Minus one means an infinite wait.
            this.Join(-1);
        }

        public bool Join(int millisecondsTimeout)
        {
            // Minus one ms becomes a TimeSpan of minus one ms, which Thread.Join treats as
            // infinite.
            TimeSpan ts = TimeSpan.FromMilliseconds(millisecondsTimeout);
            return this.Join(ts);
        }

        public bool Join(TimeSpan timeout)
        {
            // Returns true at once when the thread has already ended, so a finished thread never
            // blocks here.
            if (!this.IsAlive)
                return true;

             return this.currentThread.Join(timeout);        
        }

        public enum Returncode
        {
            None,
            Running,
            Ok,
            Canceled,
            Error,
            Killed
        }

        public sealed class WorkerThreadEventArgs : System.EventArgs
        {
            #region Insider
            // return code of Thread
            private Returncode rc;

            // exception of an error Thread can't catch
            private Exception error;

            // start time of Thread
            private DateTime startTime;

            // end time of the running Thread
            private DateTime endTime;

            public Returncode ReturnCode
            {
                get { return rc; }
                set { rc = value; }
            }

            public Exception Error
            {
                get { return error; }
                set { error = value; }
            }

            public DateTime StartTime
            {
                get { return startTime; }
                set { startTime = value; }
            }

            public DateTime EndTime
            {
                get { return endTime; }
                set { endTime = value; }
            }
            #endregion

            /****************ctor/dtor********************/
            /// <summary>
            /// Initializes a new instance of the Thread eventArgs class
            /// </summary>
            public WorkerThreadEventArgs()
            { }

            /// <summary>
            /// Initializes a new instance of the Thread eventArgs class
            /// </summary>
            /// <param name="rc">
            /// Return Code of Thread
            /// </param>
            /// <param name="error">
            /// exception of an error Thread can't catch
            /// </param>
            /// <param name="startTime">
            /// start time of the running Thread
            /// </param>
            /// <param name="endTime">
            /// time Thread.
            /// </param>
            public WorkerThreadEventArgs(Returncode rc, Exception error, DateTime startTime, DateTime endTime)
            {
                this.rc = rc;
                this.error = error;
                this.startTime = startTime;
                this.endTime = endTime;
            }

            public override string ToString()
            {
                string returnString;
                // Only times of day are shown, so a run that crosses midnight does not show the
                // date.
                returnString = "Rc=" + this.rc.ToString() + " start " + Galrotro.LogEngine.Logger.FormatHHmmssfff(startTime) + "; exit " + Galrotro.LogEngine.Logger.FormatHHmmssfff(endTime);
                if (error != null)
                    returnString += "; Err=" + error.Message;
                return returnString;
                

            }

        }
    }
}
