/*
 * Defines the work items and event arguments used with SingleThreadActor: each Request subclass
 * takes its inputs at construction, and its Execute forwards them to one call on the static
 * SingleThreadActor.MIII, storing any result in a field that is read back after completion. The
 * base Request implements IAsyncResultEx: a caller blocks in EndInvoke on a ManualResetEvent until
 * Notify marks the request done and fires the optional callback, and an exception handed in
 * through AsyncException is rethrown there. Shutdown runs through StopRequest, which keeps
 * requeueing itself until a tick-count deadline passes and then priority-enqueues a QuitRequest
 * that disposes and clears MIII. All Request instances share one static lock and one static call
 * counter.
 */
using System;
using System.Threading;
using Galrotro.Base.Contracts;
using Galrotro.DeviceAccess.Contracts;
using Galrotro.DeviceAccess.Interfaces;
using Galrotro.Data;
using Galrotro.LogEngine;
using System.Diagnostics;

namespace Galrotro.DeviceAccess.Obridex
{
    /// <summary>
    /// Aim9999-SPRINT2827 - V3.1.0 - The waiter of an AtExit request/event.
    /// </summary>
    internal class AtExitEventArgs : TickCountEventArgs
    {
        private EventHandler<EventArgs> waiter;
        /// <summary>
        /// Counts reads of Waiter, not distinct handlers: it starts at 0 and each get adds one.
        /// </summary>
        private uint waitersCount;

        internal AtExitEventArgs(EventHandler<EventArgs> waiter)
        {
            this.waiter = waiter;
            this.waitersCount = 0;
        }

        /// <summary>
        /// Each read increments waitersCount before returning the handler, so reading it only to
        /// inspect it also changes WaitersCount; three reads give 3 although one handler is stored.
        /// </summary>
        internal EventHandler<EventArgs> Waiter
        {
            get
            {
                waitersCount++;
                return waiter;
            }
        }

        internal uint WaitersCount
        {
            get { return waitersCount; }
        }
    }

    ///<summary>
    /// Aim9999-SPRINT2619 - Argument passed in the event invocation.
    ///</summary>
    internal class PermittedWwanOperationsChangedEventArgs : TickCountEventArgs
    {
        private bool connectProhibited;

        /// <summary>
        /// The flag is fixed at construction and exposed read-only through ConnectProhibited.
        /// </summary>
        internal PermittedWwanOperationsChangedEventArgs(bool connectProhibited)
        {
            this.connectProhibited = connectProhibited;
        }

        public bool ConnectProhibited
        {
            get { return this.connectProhibited; }
        }
    }


    /// <summary>
    /// Base for every queued operation: a subclass supplies Execute, and the base tracks
    /// completion, cancellation, the error to rethrow and timing. It is serializable and has a
    /// public parameterless constructor, so instances can also exist without the state/callback
    /// setup.
    /// </summary>
    [Serializable]
    internal abstract class Request : IAsyncResultEx
    {
        private object state;
        private AsyncCallbackEx callback;
        /// <summary>
        /// Static, so one counter is shared by all Request types and instances; each state/callback
        /// constructor call adds one, and _CallNumber reads or overwrites this shared value, not a
        /// per-request number.
        /// </summary>
        private static long callNumber = 0;

        /// <summary>
        /// Excluded from serialization and null after the parameterless constructor; in that case
        /// EndInvoke returns without waiting and AsyncWaitHandle returns null.
        /// </summary>
        [NonSerialized]
        private ManualResetEvent evDone;
        private bool isDone;
        private bool isCancel;
        private Exception error;
        /// <summary>
        /// Execution context captured on the thread that created the request; null when the
        /// parameterless constructor is used.
        /// </summary>
        internal readonly ExecutionContext Context;

        private DateTime startTime;
        private DateTime endTime;

        /// <summary>
        /// Leaves evDone, Context, state and callback unset and does not advance callNumber.
        /// </summary>
        public Request()
        {
        }

        internal Request( object state, AsyncCallbackEx callback )
        {
            // startTime is local wall-clock creation time; endTime is only ever set through
            // _EndTime.
            startTime = DateTime.Now;
            callNumber++;
            this.state = state;
            this.callback = callback;
            isDone = isCancel = false;
            evDone = new ManualResetEvent( false );
            Context = ExecutionContext.Capture();
        }

        internal abstract void Execute( object executeState );

        public long _CallNumber
        {
            get { return callNumber; }
            set { callNumber = value; }
        }

        public DateTime _StartTime
        {
            get { return startTime; }
            set { startTime = value; }
        }

        public DateTime _EndTime
        {
            get { return endTime; }
            set { endTime = value; }
        }

        /// <summary>
        /// Reports only the message of a stored exception, or an empty string when there is none;
        /// the setter discards its value, so the stored error cannot be changed through this
        /// property.
        /// </summary>
        public string _Error
        {
            get
            {
                if( error != null )
                    return error.Message;

                return string.Empty;
            }
            set { }
        }

        public object AsyncState
        {
            get { return state; }
        }

        /// <summary>
        /// Returns the same event EndInvoke waits on, read under the shared lock that Notify also
        /// takes when setting it.
        /// </summary>
        public WaitHandle AsyncWaitHandle
        {
            get
            {
                WaitHandle result;
                lock (myLock)
                {
                    using (Tracer tracer = new Tracer())
                    {
                        try
                        {
                            result = this.evDone;
                        }
                        catch (Exception ex)
                        {
                            tracer.WriteErrorLine(ex.ToString());
                            result = null;
                        }
                    }
                }
                return result;
            }
        }

        public bool IsCompleted 
        {
            get { lock (myLock) return isDone; }
        }

        /// <summary>
        /// Always false: completion is only ever signalled later through Notify.
        /// </summary>
        public bool CompletedSynchronously 
        {
            get { return false; }
        }

        /// <summary>
        /// Only sets a flag; it takes effect when executing code reaches CheckCancel, so a request
        /// already past that point still completes normally.
        /// </summary>
        public void Cancel()
        {
            lock (myLock)
                this.isCancel = true;
        }

        /// <summary>
        /// Blocks until Notify sets evDone, then closes the event, so a request can be ended only
        /// once; afterwards an exception stored through AsyncException is rethrown on the caller's
        /// thread, with its stack trace restarted at this throw.
        /// </summary>
        internal void EndInvoke()
        {
            WaitHandle e = null;
            lock (myLock)
                e = this.evDone;
            if (e != null)
            {
                e.WaitOne();
                e.Close();
            }
            if (error != null)
                throw error;
        }

        /// <summary>
        /// Execute code calls this to abort with RequestCanceledException once Cancel has been
        /// called.
        /// </summary>
        protected void CheckCancel()
        {
            lock (myLock)
                if (isCancel)
                    throw new RequestCanceledException();
        }

        /// <summary>
        /// Write-only; it must be set before Notify for a waiter in EndInvoke to see the error.
        /// </summary>
        internal Exception AsyncException
        {
            set { this.error = value; }
        }

        /// <summary>
        /// Marks the request done and releases EndInvoke waiters under the lock, then invokes the
        /// callback outside it, so other threads are not held on the shared lock while the callback
        /// runs.
        /// </summary>
        internal void Notify()
        {
            lock (myLock)
            {
                isDone = true;
                evDone.Set();
            }
            if (callback != null)
                callback(this);
        }
        /// <summary>
        /// One lock object for all Request instances, so every lock taken in this class serializes
        /// with every other request's, not just its own.
        /// </summary>
        private static Object myLock = new Object();
    }

    /// <summary>
    /// The request to put in queue when the service is about to quit.  
    /// </summary>
    internal class QuitRequest : Request
    {
        /// <summary>
        /// Built with no state and no callback, so completion can only be observed through the wait
        /// handle.
        /// </summary>
        internal QuitRequest()
            : base((object)null, (AsyncCallbackEx)null)
        { }

        /// <summary>
        /// Disposes and clears the shared MIII; if it is already null, as after an earlier
        /// QuitRequest, nothing happens.
        /// </summary>
        internal override void Execute(object state)
        {
            if (SingleThreadActor.MIII != null)
            {
                SingleThreadActor.MIII.Dispose();
                SingleThreadActor.MIII = null;
            }
        }
    }

    /// <summary>
    /// The request that is queued again until the quit time has passed and then puts a QuitRequest in front of the queue.
    /// </summary>
    internal class StopRequest : Request
    {
        /// <summary>
        /// Deadline compared with TickProvider.GetTickCount each time the request executes; it is
        /// copied unchanged into every requeued StopRequest.
        /// </summary>
        private long quitAfter;
        private SingleThreadActor singleThreadActor;

        /// <summary>
        /// Static, so it only refers to the most recently started requeue thread.
        /// </summary>
        private static Thread stopThread;

        internal StopRequest(SingleThreadActor sta, long quitAfter)
            : base((object)null, (AsyncCallbackEx)null)
        {
            this.singleThreadActor = sta;
            this.quitAfter = quitAfter;
        }

        /// <summary>
        /// Before the deadline it sleeps 100 ms, hands a new StopRequest with the same actor and
        /// deadline to a new thread that enqueues it, and returns; once the deadline is reached it
        /// priority-enqueues a QuitRequest. Each cycle takes at least 100 ms, so a deadline 1000
        /// ticks ahead, with ticks in milliseconds, needs about ten cycles or fewer if queue
        /// waiting adds time.
        /// </summary>
        internal override void Execute(object state)
        {
            try
            {
                if (TickProvider.GetTickCount() < this.quitAfter)
                {
                    Thread.Sleep(100);
                    if (this.singleThreadActor != null)
                    {
                        StopRequest sr = new StopRequest(this.singleThreadActor, this.quitAfter);
                        EnvironmentData.BaseLogger.Log(TraceLevel.Verbose, "StopRequest:->stop");
                        // The thread copies this thread's culture settings and is a background
                        // thread, so it does not keep the process alive.
                        stopThread = new Thread(new ThreadStart(sr.Run));
                        stopThread.Name = "stop";
                        stopThread.IsBackground = true;
                        stopThread.CurrentCulture = System.Threading.Thread.CurrentThread.CurrentCulture;
                        stopThread.CurrentUICulture = System.Threading.Thread.CurrentThread.CurrentUICulture;
                        stopThread.Start();
                    }
                    // Returns without queuing a QuitRequest; the requeued StopRequest repeats the
                    // deadline check.
                    return;
                }
                EnvironmentData.BaseLogger.Log(TraceLevel.Verbose, "StopRequest:PrioEnqueue");
                this.singleThreadActor.PrioEnqueue(new QuitRequest());
            }
            catch (Exception ex)
            {
                // Errors are logged and not rethrown, so a failure here ends the stop sequence
                // without a QuitRequest.
                EnvironmentData.BaseLogger.Log(TraceLevel.Error, ex, "StopRequest");
            }
        }

        /// <summary>
        /// Entry point of the requeue thread: adds this request through Enqueue rather than
        /// PrioEnqueue, logging any failure instead of throwing.
        /// </summary>
        internal void Run()
        {
            try
            {
                EnvironmentData.BaseLogger.Log(TraceLevel.Verbose, "StopRequest:Enqueue");
                this.singleThreadActor.Enqueue(this);
            }
            catch (Exception ex)
            {
                EnvironmentData.BaseLogger.Log(TraceLevel.Error, ex, "StopRequest: Enqueue");
            }
        }
    }

    /// <summary>
    /// A RequestCanceledException indicates, that a request for a task or action was cancelled,
    /// </summary>
    internal class RequestCanceledException : ApplicationException
    {
        /// <summary>
        ///   Initializes a new instance of the <see cref="RequestCanceledException" /> class.
        /// </summary>
        internal RequestCanceledException()
            : base("Request Canceled!")
        {
        }
    }

    /// <summary>
    /// Forwards an operation code with its tick count; the public setters and parameterless
    /// constructor let one be built field by field.
    /// </summary>
    [Serializable]
    internal sealed class SignalRequest : Request
    {
        private OpCode operation;
        private long tickCount;

        public long TickCount
        {
            get { return tickCount; }
            set { tickCount = value; }
        }

        public OpCode Operation
        {
            get { return operation; }
            set { operation = value; }
        }

        public SignalRequest() : base()
        {
        }

        internal SignalRequest(OpCode operation, long tickCount, AsyncCallbackEx client, object state)
            : base(state, client)
        {
            this.operation = operation;
            this.tickCount = tickCount;
        }

        /// <summary>
        /// Passes both stored values to MIII.Signal; no result is kept on the request.
        /// </summary>
        internal override void Execute(object state)
        {
            SingleThreadActor.MIII.Signal(operation, tickCount);
        }
    }

    [Serializable]
    internal sealed class AddWanDeviceStartedRequest : Request
    {
        private ConnectivityType ct;
        private DeviceType dt;

        public ConnectivityType Connectivity
        {
            get { return ct; }
            set { ct = value; }
        }

        public DeviceType DeviceTyp
        {
            get { return dt; }
            set { dt = value; }
        }

        public AddWanDeviceStartedRequest()
            : base()
        {
        }

        /// <summary>
        /// The try/catch only logs and rethrows; the two assignments inside it do not themselves
        /// throw.
        /// </summary>
        internal AddWanDeviceStartedRequest(ConnectivityType ct, DeviceType dt, AsyncCallbackEx client, object state)
            : base(state, client)
        {
            using (Tracer traceLog = new Tracer())
            {
                try
                {
                    this.ct = ct;
                    this.dt = dt;
                }
                catch (Exception ex)
                {
                    traceLog.WriteErrorLine(ex.ToString());
                    throw;
                }
            }
        }

        /// <summary>
        /// Logs any exception from AddWanDeviceSelected and rethrows it out of Execute.
        /// </summary>
        internal override void Execute(object state)
        {
            using (Tracer traceLog = new Tracer())
            {
                try
                {
                    SingleThreadActor.MIII.AddWanDeviceSelected(ct, dt);
                }
                catch (Exception ex)
                {
                    traceLog.WriteErrorLine(ex.ToString());
                    throw;
                }
            }
        }
    }

    [Serializable]
    internal sealed class SwitchImsiRequest : Request
    {
        private ImsiType imsiType;
        private SwitchStatus switchStatus;

        public ImsiType ImsiType
        {
            get { return imsiType; }
            set { imsiType = value; }
        }
        public SwitchStatus SwitchStatus
        {
            get { return switchStatus; }
            set { switchStatus = value; }
        }

        public SwitchImsiRequest()
            : base()
        {
        }

        internal SwitchImsiRequest(ImsiType imsiType, AsyncCallbackEx client, object state)
            : base(state, client)
        {
            this.imsiType = imsiType;
        }
        /// <summary>
        /// Stores the outcome of MIII.SwitchImsi in switchStatus, read through SwitchStatus; before
        /// Execute runs it holds the default value.
        /// </summary>
        internal override void Execute(object state)
        {
            switchStatus = SingleThreadActor.MIII.SwitchImsi(imsiType);
        }
    }

    [Serializable]
    internal sealed class SelectWanRequest : Request
    {
        private Int32 operatorId;
        /// <summary>
        /// Passed to SelectWan but, unlike operatorId, not exposed through a property.
        /// </summary>
        private ConnectionType connType;

        public Int32 OperatorId
        {
            get { return operatorId; }
            set { operatorId = value; }
        }

        public SelectWanRequest()
            : base()
        {}

        internal SelectWanRequest(int operatorId, ConnectionType connectionType, AsyncCallbackEx client, object state)
            : base(state, client)
        {
            this.operatorId = operatorId;
            this.connType = connectionType;
        }

        /// <summary>
        /// Forwards operator id and connection type to MIII.SelectWan; no result is stored on the
        /// request.
        /// </summary>
        internal override void Execute(object state)
        {
            SingleThreadActor.MIII.SelectWan(operatorId, connType);
        }
    }

    [Serializable]
    internal sealed class SetPINRequest : Request
    {
        private String secret;
        private PinPuk option;
        private string newPin;

        public string NewPin
        {
              get { return newPin; }
              set { newPin = value; }
        }
    
        public PinPuk Option
        {
            get { return option; }
            set { option = value; }
        }

        public String Value
        {
            get { return secret; }
            set { secret = value; }
        }

        public SetPINRequest()
            : base()
        { 
        }

        /// <summary>
        /// The value, the PinPuk option and newPin are stored unchanged and passed together to
        /// MIII.SetPIN.
        /// </summary>
        internal SetPINRequest(String value, PinPuk option, string newPin, AsyncCallbackEx client, Object state)
            : base(state, client)
        {
            secret = value;
            this.option = option;
            this.newPin = newPin;
        }
        
        ///<summary>
        /// Executed by the SingleThreadActor for this request </summary>
        internal override void Execute(Object state)
        {

            SingleThreadActor.MIII.SetPIN(secret, option, newPin);
        }
    }

    [Serializable]
    internal sealed class ChangePINRequest : Request
    {
        private String oldValue;
        private String newValue;
        private PinPuk option;
        /// <summary>
        /// Result of MIII.ChangePIN, set by Execute and read through Rc after completion; false
        /// until then.
        /// </summary>
        private Boolean rc;

        public Boolean Rc
        {
            get { return rc; }
            set { rc = value; }
        }

        public PinPuk Option
        {
            get { return option; }
            set { option = value; }
        }

        public String OldValue
        {
            get { return oldValue; }
            set { oldValue = value; }
        }

        public String NewValue
        {
            get { return newValue; }
            set { newValue = value; }
        }

        public ChangePINRequest()
            : base()
        { }
 
        internal ChangePINRequest(String oldValue, String newValue, PinPuk option, AsyncCallbackEx client, Object state)
            : base(state, client)
        {
            this.oldValue = oldValue;
            this.newValue = newValue;
            this.option = option;
        }

        /// <summary>
        ///   Method called from Actor when it is done for this request
        /// </summary>
        /// <param name = "state">the actors context</param>
        internal override void Execute(Object state)
        {

            // Passes old value, new value and option in that order and keeps the returned flag in
            // rc.
            rc = SingleThreadActor.MIII.ChangePIN(oldValue, newValue, option);
        }
    }


    [Serializable]
    internal sealed class RequestPINRequest : Request
    {
        private Boolean enterPIN;
        private String pinValue;
        /// <summary>
        /// Result of MIII.RequestPIN, set only when Execute runs and false before that.
        /// </summary>
        private Boolean rc;

        public Boolean Rc
        {
            get { return rc; }
            set { rc = value; }
        }

        public String PinValue
        {
            get { return pinValue; }
            set { pinValue = value; }
        }

        public Boolean EnterPIN
        {
            get { return enterPIN; }
            set { enterPIN = value; }
        }

        public RequestPINRequest()
            : base()
        {}

        internal RequestPINRequest(String pinValue, Boolean enterPIN, AsyncCallbackEx client, Object state)
            : base(state, client)
        {
            this.pinValue = pinValue;
            this.enterPIN = enterPIN;
        }

        internal override void Execute(Object state)
        {

            // Passes the PIN and the enterPIN flag to MIII.RequestPIN and keeps its result for Rc.
            rc = SingleThreadActor.MIII.RequestPIN(pinValue, enterPIN);

        }
    }

    
}
