/*
 * Serializes work onto one worker thread shared by every SingleThreadActor instance. The first
 * instance creates the queue, the wake event and the thread. The thread obtains ObraTo connection
 * services and subscribes to their sync requests. It then executes queued Request objects one at a
 * time under each request's ExecutionContext and notifies each one once. Requests enter at the
 * tail through Enqueue or at the head through PrioEnqueue, both under one lock. Disposing the last
 * live instance queues a StopRequest, which leads to a QuitRequest, and then blocks until the
 * thread exits. The static run-state members map resume and exit reasons onto ObraTo.SY.RunState.
 */
namespace Galrotro.DeviceAccess.Legacy
{
    #region Using Directives

    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Text;
    using System.Threading;
    using System.Windows.Forms;
    using System.Xml.Serialization;

    using Galrotro.Base.Contracts;
    using Galrotro.Data;
    using Galrotro.LogEngine;

    #endregion

    /// <summary>
    ///		Autre Container for synchronisation purposes
    /// </summary>
    internal class SingleThreadActor : MarshalByRefObject, IDisposable
        {
        private const string id = "SingleThreadActor";

        /// <summary>
        /// Pending requests; index 0 runs next. Enqueue, PrioEnqueue and the worker's removal all
        /// hold myLock.
        /// </summary>
        private static System.Collections.Generic.List<Request> queue;
        private static Thread myThread;
        private static object myLock = new object();
        /// <summary>
        /// The request currently executing, or the last one executed. Dispose calls Cancel on it
        /// when it is set.
        /// </summary>
        private static Request currReq;
        /// <summary>
        /// Count of live instances. Only the constructor call that raises it to 1 starts the
        /// worker, and only the Dispose that lowers it to 0 stops it.
        /// </summary>
        private static int numberofClients;

        /// <summary>
        /// Managed id of the worker thread, recorded before the connection services are obtained.
        /// </summary>
        internal static int mIIIthreadId;
        private static ObraTo mIII;
        /// <summary>
        /// Holds the exception from a failed start-up. The worker thread then exits and mIII stays
        /// null, so IsInitialized reports false.
        /// </summary>
        internal static Exception mIIIInitializeException;

        /// <summary>
        /// Once set, IsInitialized throws QualaliaException, so resume and exit-reason calls throw from
        /// then on.
        /// </summary>
        protected static bool isDisposing;

        ///<summary>
        /// client count = 0 no signal, to wake the thread loop
        /// client count >= 1, init, and currently no request
        /// this code DOES NOT save the multiple requests,
        /// because only one request can be processed
        ///</summary>
        internal SingleThreadActor(string caller)
            {
            // Example: the first instance raises the count from 0 to 1 and starts the worker, and
            // a second raises it to 2 and reuses the running thread and queue. Once all instances
            // are disposed, the next new instance creates a new thread and queue.
            int no = Interlocked.Increment(ref numberofClients);
            EnvironmentData.BaseLogger.Log(TraceLevel.Verbose, id + ":" + no + "; Caller=" + caller);
            if (no == 1)
                {
                ev = new AutoResetEvent(false);
                queue = new System.Collections.Generic.List<Request>();
                myThread = new Thread(new ThreadStart(this.Run));
                myThread.Name = "m3  ";
                myThread.Start();
                }
            }

        ///<summary>
        /// if this is the last client, close
        ///</summary>
        public void Dispose()
            {
            Dispose(true);
            GC.SuppressFinalize(this);
            }

        ///<summary>
        /// destructor
        ///</summary>
        ~SingleThreadActor()
            {
            Dispose(false);
            }

        private void Dispose(bool disposing)
            {
            try
                {
                // The finalizer path does nothing, so the worker stops only through an explicit
                // Dispose of the last instance.
                if (disposing)
                    {
                    // Only the last client stops the shared worker thread.
                    if (Interlocked.Decrement(ref numberofClients) > 0)
                        {
                        return;
                        }

                    isDisposing = true;
                    EnvironmentData.BaseLogger.Log(TraceLevel.Verbose, "SingleThreadActor closed: WaitOne=" + waitOne + "; Set=" + evSet);

                    // we need a timeout here because
                    //    some other locked object may wait for your "queue"! 
                    long quittingAfter = TickProvider.GetTickCount() + 15000;
                    // The StopRequest goes to the head of the queue. Its deadline, 15000 ticks
                    // ahead, bounds how long it keeps requeuing behind remaining work before the
                    // quit is queued.
                    PrioEnqueue(new StopRequest(this, quittingAfter));

                    if (currReq != null)
                        {
                        // if it is a state 4 cacelation, then it must wait for Connect...
                        // Therefore we cancel it
                        currReq.Cancel();
                        }

                    // Blocks the disposing thread until the worker loop has run the quit request
                    // and returned.
                    myThread.Join();
                    }
                }
            catch (Exception e)
                {
                EnvironmentData.BaseLogger.Log(TraceLevel.Verbose, e, id + "-Dispose");
                }
            }

        public override object InitializeLifetimeService()
            {
            // A null lease means the remoting runtime never expires this object.
            return null;
            }

        #region Properties

        internal static bool IsInitialized
            {
            get
                {
                if (isDisposing)
                    {
                    throw new QualaliaException("SingleThreadActor-CheckDisposed:Disposed!", MessageID.LocalException);
                    }

                // True once the worker has obtained connection services; false before that and
                // after a failed start-up.
                if (mIII != null)
                    {
                    return true;
                    }
                return false;
                }
            }

        internal static ObraTo MIII
            {
            get { return mIII; }
            set { mIII = value; }
            }

        #endregion

        internal static void InternalSetResume(bool isResume)
            {
            if (!IsInitialized)
            {
                // Does nothing before connection services exist.
                return; // be quiet while initializing
            }

            SyncRunState runState = ObraTo.SY.RunState;
            // Resuming only changes Suspend to Resume and leaves any other state as it is, while
            // suspending always sets Suspend.
            if (isResume)
            {
                if (runState == SyncRunState.Suspend)
                    runState = SyncRunState.Resume;
            }
            else
            {
                runState = SyncRunState.Suspend;
            }
            EnvironmentData.BaseLogger.Log(TraceLevel.Verbose, "SetResume: RunState=" + runState);
            ObraTo.SY.RunState = runState;
            }

        internal static CloseReason InternalExitReason
            {
            set
                {
                // Starts from Exit when uninitialized, otherwise from the current run state.
                SyncRunState runState = SyncRunState.Exit;
                if (IsInitialized)
                    {
                    runState = ObraTo.SY.RunState;
                    }
                CloseReason reason = value;
                switch (reason)
                    {
                    case CloseReason.WindowsShutDown:
                        runState = SyncRunState.Close;
                        break;
                    case CloseReason.TaskManagerClosing:
                        runState = SyncRunState.Kill;
                        break;
                    default:
                        // Close and Kill are kept once reached. For example, a current Kill with
                        // any other reason stays Kill, while Resume or Suspend becomes Exit.
                        if (runState != SyncRunState.Close && runState != SyncRunState.Kill)
                            {
                            runState = SyncRunState.Exit;
                            }
                        break;
                    }
                // Without connection services the computed state is discarded.
                if (IsInitialized)
                    {
                    ObraTo.SY.RunState = runState;
                    }
                }
            }


        ///<summary>
        /// wait for enqueue-client request: index
        /// execute that request: request
        /// handle queuing or not queuing: result
        /// test for end: true
        /// goto request and execute
        ///</summary>
        void Run()
            {
            Request req;

            using (Tracer tracer = new Tracer())
                {
                try
                    {
                    try
                        {
                        mIIIthreadId = Thread.CurrentThread.ManagedThreadId;

                        // Connection services are obtained on the worker thread itself, before any
                        // request runs. SyncRequest events are then routed into this queue through
                        // CallSync.
                        mIII = ObraTo.GetConnectionServices();

                        mIII.SyncRequest += CallSync;
                        }
                    catch (Exception e)
                        {
                        tracer.WriteErrorLine(e);
                        mIIIInitializeException = e;
                        mIII = null;
                        return;
                        }


                    while (true)
                        {
                        // The queue is checked before waiting. Several Sets may collapse into one
                        // AutoResetEvent signal, and a signal may arrive while a request executes,
                        // but neither leaves queued requests waiting.
                        while (queue.Count == 0)
                            {
                            Thread.Sleep(50);
                            ev.WaitOne(); // no busy waiting!
                            waitOne++;
                            }

                        lock (myLock)
                            {
                            // Rechecked under the lock. If the queue is empty, a trace line is
                            // written and the loop waits again.
                            if (queue.Count > 0)
                                {
                                req = queue[0];
                                queue.RemoveAt(0);
                                }
                            else
                                {
                                req = null;
                                }
                            }

                        if (req != null)
                            {
                            // The QuitRequest is neither recorded in currReq nor notified; it is
                            // executed once, after the loop.
                            if (req is QuitRequest)
                                {
                                break; // exit while(true)
                                }

                            currReq = req;
                            try
                                {
                                // Runs the request under the ExecutionContext it carries. An
                                // exception is stored on the request instead of ending the loop.
                                ExecutionContext.Run(req.Context, req.Execute, null); // -->router
                                }
                            catch (Exception e)
                                {
                                tracer.WriteErrorLine("Run-Exception: " + e, new object[] {});
                                req.AsyncException = e;
                                }

                            // one and only one notification
                            req.Notify();
                            }
                        else
                            {
                            tracer.WriteTraceLine("No request:" + queue.Count, new object[] {});
                            }
                        }

                    tracer.WriteTraceLine("Exit loop: QuitRequest!", new object[] {});
                    // req still refers to the QuitRequest that caused the break.
                    ExecutionContext.Run(req.Context, req.Execute, null); // final request
                    }
                catch (Exception e)
                    {
                    tracer.WriteErrorLine("unhandled exception: " + e, new object[]{});
                    }
                }
            }


        /// <summary>
        /// Appends to the tail and signals the worker. The lock lets callers on any thread add
        /// requests while the worker removes them.
        /// </summary>
        internal void Enqueue(Request req)
            {
            lock (myLock)
                {
                queue.Add(req);
                ev.Set();
                evSet++;
                }
            }

        internal void PrioEnqueue(Request req)
            {
            lock (myLock)
                {
                // Inserts at the head, so of two PrioEnqueue calls made before the worker
                // dequeues, the later one runs first.
                queue.Insert(0, req);
                ev.Set();
                evSet++;
                }
            }

        #region Testing

        /// <summary>
        /// Wake signal for the worker. waitOne and evSet count waits and signals and are only
        /// logged, when the last instance is disposed.
        /// </summary>
        private static AutoResetEvent ev;
        private static long waitOne;
        private static long evSet;

        static bool isInTestMode;
        private static FileInfo recordFile;
        private static FileInfo resultFile;
        private static StreamWriter wrRecord;
        private static StreamWriter wrResult;


        /// <summary>
        /// ConditionalAttribute drops calls to this method from builds compiled without DEBUG.
        /// TestInit throws if test mode is already on; otherwise it creates the record and result
        /// files, overwriting existing ones.
        /// </summary>
        [Conditional("DEBUG")]
        internal static void TestInit(string recordPathName, string resultPathName)
            {
            using (Tracer tracer = new Tracer(isInTestMode))
                {
                try
                    {
                    if (isInTestMode)
                        throw new InvalidOperationException("TestInit already done!");

                    isInTestMode = true;
                    recordFile = new FileInfo(recordPathName);
                    wrRecord = recordFile.CreateText();

                    resultFile = new FileInfo(resultPathName);
                    wrResult = resultFile.CreateText();
                    }
                catch (Exception e)
                    {
                    tracer.WriteErrorLine(e.ToString(), new object[] {});
                    throw;
                    }
                }
            }

        /// <summary>
        /// Also compiled out without DEBUG. Throws if test mode is off; otherwise it closes both
        /// writers and leaves test mode.
        /// </summary>
        [Conditional("DEBUG")]
        internal static void TestExit()
            {
            using (Tracer tracer = new Tracer(isInTestMode))
                {
                try
                    {
                    if (!isInTestMode)
                        throw new InvalidOperationException("TestInit not done!");

                    wrRecord.Close();
                    wrResult.Close();

                    isInTestMode = false;
                    }
                catch (Exception e)
                    {
                    tracer.WriteErrorLine(e.ToString(), new object[] {});
                    throw;
                    }
                }
            }

        /// <summary>
        /// Does nothing outside test mode. Otherwise it serializes the request with XmlSerializer,
        /// decodes the bytes as UTF-8 text and writes them to the result file when isResult is
        /// true, else to the record file, flushing at once. Failures are traced and swallowed.
        /// </summary>
        [Conditional("DEBUG")]
        internal static void SerializeTest(Request request, bool isResult)
            {
            if (isInTestMode)
                {
                using (Tracer tracer = new Tracer(isResult))
                    {
                    try
                        {
                        if (request != null)
                            {
                            Type type = request.GetType();
                            MemoryStream memStream = new MemoryStream();
                            XmlSerializer serializer = new XmlSerializer(type);
                            serializer.Serialize(memStream, request);
                            memStream.Seek(0, SeekOrigin.Begin);
                            int length = (int) memStream.Length;
                            byte[] buffer = new byte[length];
                            memStream.Read(buffer, 0, length);
                            String str = Encoding.UTF8.GetString(buffer);

                            if (isResult)
                                {
                                wrResult.WriteLine(str);
                                wrResult.Flush();
                                }
                            else
                                {
                                wrRecord.WriteLine(str);
                                wrRecord.Flush();
                                }
                            }
                        else
                            {
                            tracer.WriteErrorLine("Request is null!", new object[] {});
                            }
                        }
                    catch (Exception e)
                        {
                        tracer.WriteErrorLine(e.ToString(), new object[] {});
                        }
                    }
                }
            }

        #endregion

        private void CallSync(object sender, ObraTo.ISyncRequestEventArgs request)
            {
            // A null request is the quit signal, so the QuitRequest goes to the head of the queue,
            // ahead of all pending work.
            if (request == null)
                {
                EnvironmentData.BaseLogger.Log(TraceLevel.Verbose, "QuitRequest from " + sender);
                PrioEnqueue(new QuitRequest());
                return;
                }

            AsyncCallbackEx client = null;
            Object state = null;
            // Other requests are wrapped with no callback and no state, then queued at the tail in
            // arrival order.
            M3SyncRequest req = new M3SyncRequest(sender, request, client, state);
            Enqueue(req);
            }
        }
}
