/*
 * Passes requests through ObraTo.CS.OnSyncRequest and gates each one by the current run state. A
 * caller either posts a request at once, wrapped in M3SyncEventArgs, or queues it with a delay; a
 * repeating timer scans the queue and forwards due entries to the immediate path. DetermineAction
 * looks up the request's strategy against runState when a request is queued, when the timer scans
 * it and when its wrapper executes. WAN events from MWan enter through WanEventSynchronizer, take
 * a strategy from their event kind and pass the same gate. The single instance is created lazily,
 * and its queue is guarded by locking the list.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Timers;

using Galrotro.Base.Contracts;
using Galrotro.Base.Factory;
using Galrotro.Data;
using Galrotro.LogEngine;
using Galrotro.DeviceAccess.Contracts;
using QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper;

namespace Galrotro.DeviceAccess.Obridex
{
    class Synchronizer
    {
        /// <summary>
        /// Timer period in milliseconds, so the delay queue is checked about once a second. A
        /// delayed request can therefore run up to this much after its startAfter.
        /// </summary>
        private const double syncInterval = 1000;
        /// <summary>
        /// Added to the TickProvider count when an execution wrapper gets a Postpone action and
        /// requeues the request.
        /// </summary>
        private const uint postponeDelay = 1000;

        /// <summary>
        /// The run state read by every strategy table. It changes through the RunState setter, or
        /// directly when a NormalStateSyncEventArgs executes.
        /// </summary>
        private SyncRunState runState;
        /// <summary>
        /// Holds requests waiting for their start tick. Every access locks the list itself, because
        /// the timer callback can run on a different thread from the callers.
        /// </summary>
        private List<DelayedSyncRequest> syncDelayQueue = new List<DelayedSyncRequest>();

        private Timer syncTimer;

        private static Synchronizer synchronizer;

        #region Constructors

        /// <summary>
        /// The timer is created stopped, so delayed requests only fire after StartTimer has been
        /// called.
        /// </summary>
        private Synchronizer()
        {
            syncTimer = new Timer(syncInterval);
            syncTimer.AutoReset = true;
            syncTimer.Elapsed += new ElapsedEventHandler(OnSyncTimer);
        }

        #endregion Constructors

        #region Helper functions

        /// <summary>
        /// Creates the single instance on the first call. The lock keeps two concurrent first calls
        /// from building two instances.
        /// </summary>
        internal static Synchronizer GetSynchronizer()
        {
            lock (typeof(Synchronizer))
            {
                if (synchronizer == null)
                {
                    synchronizer = new Synchronizer();
                }
                return synchronizer;
            }
        }

        private static ObraTo CS
        {
            get { return ObraTo.CS; }
        }

        private static Logger LG
        {
            get { return ObraTo.logger; }
        }
        
        #endregion Helper functions
        
        #region Public methods

        internal void StartTimer()
        {
            syncTimer.Start();
        }

        internal void StopTimer()
        {
            syncTimer.Stop();
        }

        #endregion Public methods


        #region System callbacks

        /// <summary>
        /// System.Timers.Timer raises this on a thread-pool thread at each interval while the timer
        /// is started.
        /// </summary>
        private void OnSyncTimer(object source, ElapsedEventArgs e)
        {
            TriggerSyncRequest();
        }

        #endregion System callbacks


        #region Subxections
        
        /// <summary>
        /// Makes no state check here. The wrapper calls DetermineAction again when it executes,
        /// using the run state at that moment.
        /// </summary>
        internal void RequestSync(object sender, SyncEventArgs request)
        {
            CS.OnSyncRequest(this, new M3SyncEventArgs(sender, request));
        }

        internal void RequestSync(object sender, SyncEventArgs request, uint delay)
        {
            RequestSync(sender, request, delay, SyncDelayKind.Unspecified);
        }

        /// <summary>
        /// The delay is added to the current tick count: a tick of 5000 and a delay of 1000 give
        /// startAfter 6000, so the first timer scan at or after 6000 forwards the request. A
        /// request whose strategy currently maps to Discard is logged and not queued; any other
        /// result is queued.
        /// </summary>
        internal void RequestSync(object sender, SyncEventArgs request, uint delay, SyncDelayKind kind)
        {
            long startAfter = TickProvider.GetTickCount() + delay;

            lock (syncDelayQueue)
            {
                DelayedSyncRequest delayedRequest;
                delayedRequest.sender = sender;
                delayedRequest.request = request;
                delayedRequest.startAfter = startAfter;
                delayedRequest.kind = kind;

                string senderAsString;
                // ToString is guarded so that a null sender or a throwing ToString only changes
                // the log text.
                try
                {
                    senderAsString = delayedRequest.sender.ToString();
                }
                catch (Exception ex)
                {
                    senderAsString = ex.Message;
                }
                
                string requestAsString;
                try
                {
                    requestAsString = delayedRequest.request.ToString();
                }
                catch (Exception ex)
                {
                    requestAsString = ex.Message;
                }   
                
                LG.Log(TraceLevel.Info, "RequestSync: " + senderAsString + "; request=" + requestAsString);

                SyncExecAction action = DetermineAction(request.ExecutionStrategy);
                if (action == SyncExecAction.Discard)
                {
                    LG.Log(TraceLevel.Info, "RequestSync discarded.");
                    return;
                }
                    
                syncDelayQueue.Add(delayedRequest);
            }
        }

        /// <summary>
        /// Removes every queued entry of the given kind and logs exceptions rather than rethrowing
        /// them. Unspecified is refused, so entries queued through the three-argument overload
        /// cannot be removed this way.
        /// </summary>
        internal void CancelSyncRequest(SyncDelayKind kind)
        {
            try
            {
                lock (syncDelayQueue)
                {
                    if (kind == SyncDelayKind.Unspecified)
                    {
                        LG.Log(TraceLevel.Error, "CancelSyncRequest: kind=Unspecified not processed");
                        return;
                    }

                    // i advances only when nothing was removed, because RemoveAt shifts the next
                    // entry into slot i.
                    for (int i = 0; i < syncDelayQueue.Count; )
                    {
                        DelayedSyncRequest cancelRequest = syncDelayQueue[i];
                        if (cancelRequest.kind == kind)
                        {
                            string senderAsString;
                            try
                            {
                                senderAsString = cancelRequest.sender.ToString();
                            }
                            catch (Exception ex)
                            {
                                senderAsString = ex.Message;
                            }
                            
                            string requestAsString;
                            try
                            {
                                requestAsString = cancelRequest.request.ToString();
                            }
                            catch (Exception ex)
                            {
                                requestAsString = ex.Message;
                            }
                            
                            LG.Log(TraceLevel.Info, "CancelSyncRequest: sender = " + senderAsString + "; request=" + requestAsString);
                            syncDelayQueue.RemoveAt(i);
                        }
                        else
                        {
                            ++i;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LG.Log(TraceLevel.Error, ex);
            }
        }

        /// <summary>
        /// Takes one tick snapshot and forwards every entry whose startAfter is at or before it.
        /// Any entry whose strategy now maps to Discard is dropped even if it is not yet due,
        /// because the run state may have changed since queueing. Forwarding happens while the
        /// queue lock is held.
        /// </summary>
        private void TriggerSyncRequest()
        {
            long startAfter = TickProvider.GetTickCount();

            lock (syncDelayQueue)
            {
                // Uses the same index pattern as CancelSyncRequest: a removal leaves i in place.
                for (int i = 0; i < syncDelayQueue.Count; )
                {
                    DelayedSyncRequest delayedRequest = syncDelayQueue[i];

                    SyncExecAction action = DetermineAction(delayedRequest.request.ExecutionStrategy);

                    if (action == SyncExecAction.Discard || delayedRequest.startAfter <= startAfter)
                    {
                        string senderAsString;
                        try
                        {
                            senderAsString = delayedRequest.sender.ToString();
                        }
                        catch (Exception ex)
                        {
                            senderAsString = ex.Message;
                        }

                        string requestAsString;
                        try
                        {
                            requestAsString = delayedRequest.request.ToString();
                        }
                        catch (Exception ex)
                        {
                            requestAsString = ex.Message;
                        }

                        LG.Log(TraceLevel.Info, "TriggerSyncRequest: sender = " + senderAsString + "; request=" + requestAsString);
                        syncDelayQueue.RemoveAt(i);
                        if (action == SyncExecAction.Discard)
                        {
                            LG.Log(TraceLevel.Info, "Request discarded.");
                        }
                        else
                        {
                            RequestSync(delayedRequest.sender, delayedRequest.request);
                        }
                    }
                    else
                    {
                        ++i;
                    }
                }
            }
        }
        #endregion Subxections

        #region Synchronizer state

        /// <summary>
        /// Posted when RunState is set to Resume. Its Resume strategy executes only while runState
        /// is Resume. Executing it writes Normal straight into the field, which skips the setter's
        /// check.
        /// </summary>
        class NormalStateSyncEventArgs : SyncEventArgs
        {
            internal NormalStateSyncEventArgs() : base()
            {
                ExecutionStrategy = SyncExecStrategy.Resume;
            }

            public override void Execute(object requester)
            {
                Synchronizer sr = (Synchronizer)requester;
                sr.runState = SyncRunState.Normal;
            }

        }


        internal SyncRunState RunState
        {
            get
            {
                return runState;
            }
            // Setting Resume first posts a NormalStateSyncEventArgs and then stores Resume, so the
            // request finds the state at Resume when it runs. Setting Normal while in Resume
            // throws, so Normal is reached from Resume only through that request. Other values are
            // stored as given.
            set
            {
                switch (value)
                {
                    case SyncRunState.Resume:
                        RequestSync(this, new NormalStateSyncEventArgs());
                        break;
                    case SyncRunState.Normal:
                        if (runState == SyncRunState.Resume)
                        {
                            throw new ApplicationException("Internal error");
                        }
                        break;
                    default:
                        break;
                }
                runState = value;
            }
        }

        #endregion Synchronizer state

        #region Strategy table

        /// <summary>
        /// Each table maps runState to an action for one strategy. Normal requests run only in the
        /// Normal state and are dropped otherwise. A state outside the listed ones yields
        /// InternalError, which the execution wrappers turn into an exception.
        /// </summary>
        private SyncExecAction NormalStrategyAction()
        {
            switch (runState)
            {
                case SyncRunState.Normal:
                    return SyncExecAction.Execute;
                case SyncRunState.Suspend:
                case SyncRunState.Resume:
                case SyncRunState.Exit:
                case SyncRunState.Close:
                case SyncRunState.Kill:
                    return SyncExecAction.Discard;
            }
            return SyncExecAction.InternalError;
        }

        /// <summary>
        /// Suspend requests still run during Suspend and Resume, and are dropped once the state is
        /// Exit, Close or Kill.
        /// </summary>
        private SyncExecAction SuspendStrategyAction()
        {
            switch (runState)
            {
                case SyncRunState.Normal:
                case SyncRunState.Suspend:
                case SyncRunState.Resume:
                    return SyncExecAction.Execute;
                case SyncRunState.Exit:
                case SyncRunState.Close:
                case SyncRunState.Kill:
                    return SyncExecAction.Discard;
            }
            return SyncExecAction.InternalError;
        }

        /// <summary>
        /// Exit requests run in Normal, Exit and Close, and are dropped in Suspend, Resume and
        /// Kill.
        /// </summary>
        private SyncExecAction ExitStrategyAction()
        {
            switch (runState)
            {
                case SyncRunState.Normal:
                case SyncRunState.Exit:
                case SyncRunState.Close:
                    return SyncExecAction.Execute;
                case SyncRunState.Suspend:
                case SyncRunState.Resume:
                case SyncRunState.Kill:
                    return SyncExecAction.Discard;
            }
            return SyncExecAction.InternalError;
        }

        /// <summary>
        /// Cleanup requests run in every listed state except Kill.
        /// </summary>
        private SyncExecAction CleanupStrategyAction()
        {
            switch (runState)
            {
                case SyncRunState.Normal:
                case SyncRunState.Suspend:
                case SyncRunState.Resume:
                case SyncRunState.Exit:
                case SyncRunState.Close:
                    return SyncExecAction.Execute;
                case SyncRunState.Kill:
                    return SyncExecAction.Discard;
            }
            return SyncExecAction.InternalError;
        }

        /// <summary>
        /// Resume requests run only while the state is Resume, as with the NormalStateSyncEventArgs
        /// posted by the RunState setter.
        /// </summary>
        private SyncExecAction ResumeStrategyAction()
        {
            switch (runState)
            {
                case SyncRunState.Resume:
                    return SyncExecAction.Execute;
                case SyncRunState.Normal:
                case SyncRunState.Suspend:
                case SyncRunState.Exit:
                case SyncRunState.Close:
                case SyncRunState.Kill:
                    return SyncExecAction.Discard;
            }
            return SyncExecAction.InternalError;
        }

        /// <summary>
        /// For example, while runState is Resume a Suspend-strategy request gives Execute and a
        /// Normal-strategy request gives Discard. A strategy that is not listed gives
        /// InternalError.
        /// </summary>
        private SyncExecAction DetermineAction(SyncExecStrategy strategy)
        {
            switch (strategy)
            {
                case SyncExecStrategy.Normal:
                    return NormalStrategyAction();
                case SyncExecStrategy.Suspend:
                    return SuspendStrategyAction();
                case SyncExecStrategy.Exit:
                    return ExitStrategyAction();
                case SyncExecStrategy.Cleanup:
                    return CleanupStrategyAction();
                case SyncExecStrategy.Resume:
                    return ResumeStrategyAction();
            }
            return SyncExecAction.InternalError;
        }
        #endregion Strategy table;

        #region M3 events

        /// <summary>
        /// Pairs a request with its sender so that the run state is checked once more at the moment
        /// of execution. Execute expects the Synchronizer as requester, and the cast throws for
        /// anything else.
        /// </summary>
        class M3SyncEventArgs : TickCountEventArgs, ObraTo.ISyncRequestEventArgs
        {
            private object sender;
            private SyncEventArgs request;

            internal M3SyncEventArgs(object sender, SyncEventArgs request)
            {
                this.sender = sender;
                this.request = request;
            }

            public void Execute(object requester)
            {
                Synchronizer sr = (Synchronizer)requester;
                SyncExecAction action = sr.DetermineAction(request.ExecutionStrategy);
                switch (action)
                {
                    // Block shares this case only in order to throw; Execute runs the inner
                    // request with its original sender.
                    case SyncExecAction.Execute:
                    case SyncExecAction.Block:
    
                        if (action == SyncExecAction.Block)
                        {
                            throw new ApplicationException("Internal Error");
                        }
                        request.Execute(sender);

                        break;

                    case SyncExecAction.Discard:
    
                        break;

                    // Requeues the same request after postponeDelay with
                    // SyncDelayKind.Unspecified, so CancelSyncRequest cannot remove it.
                    case SyncExecAction.Postpone:                
                        sr.RequestSync(sender, request, postponeDelay);
                        break;
                    
                    case SyncExecAction.InternalError:
                    default:

                        throw new ApplicationException("Internal Error");
                }
            }
        }

        #endregion M3 events

        #region WAN events

        /// <summary>
        /// Two events map to Suspend and so still run while suspended. The listed radio, session
        /// and status events use Cleanup and run in every state but Kill. All other events use
        /// Normal and run only in the Normal state.
        /// </summary>
        private static SyncExecStrategy DetermineStrategy(MWanEvent wanEvent)
        {
            switch (wanEvent)
            {
                case MWanEvent.CidNotOk:
                case MWanEvent.PermLocOk:

                    return SyncExecStrategy.Suspend;

                case MWanEvent.RadioActivateCnf:
                case MWanEvent.RadioActivateInd:
                case MWanEvent.PrimSessionStartedInd:
                case MWanEvent.BearerRelInd:
                case MWanEvent.PDPDataSessionFailed:        
                case MWanEvent.OperatorServiceStatusRefreshInd:
                case MWanEvent.ServiceStatusUpdate:
                case MWanEvent.PDPSettingRefreshChange:
                case MWanEvent.PDPSettingRefreshFailure:

                    return SyncExecStrategy.Cleanup;
            }
            return SyncExecStrategy.Normal;
        }

        /// <summary>
        /// Carries a WAN event and its raiser through OnSyncRequest. When it executes, the strategy
        /// comes from the event kind rather than from a stored field.
        /// </summary>
        class WanSyncEventArgs : TickCountEventArgs, ObraTo.ISyncRequestEventArgs
        {
            private WanEventRaiser raiser;
            private WanEventArgs e;

            internal WanSyncEventArgs(WanEventRaiser raiser, WanEventArgs e)
            {
                this.raiser = raiser;
                this.e = e;
            }

            public void Execute(object requester)
            {
                Synchronizer sr = (Synchronizer)requester;

                SyncExecStrategy strategy = DetermineStrategy(e.WanEvent);
                SyncExecAction action = sr.DetermineAction(strategy);

                switch (action)
                {
                    case SyncExecAction.Discard:
                        return;
                    
                    case SyncExecAction.Execute:
                    case SyncExecAction.Block:
                        if (action == SyncExecAction.Block)
                        {
                            throw new ApplicationException("Internal Error");
                        }
                        raiser(e);
                        return;
                    
                    // Wraps the event in WanEventSyncEventArgs with the same strategy and queues
                    // it with the synchronizer as sender. When it runs later it calls
                    // WanEventSynchronizer, which posts a fresh WanSyncEventArgs, so the state
                    // check is repeated.
                    case SyncExecAction.Postpone:                
                        WanEventSyncEventArgs postponeWanEvent = new WanEventSyncEventArgs(raiser, e, strategy);
                        sr.RequestSync(sr, postponeWanEvent, postponeDelay);
                        return;
                    
                    case SyncExecAction.InternalError:
                    default:
                        
                        throw new ApplicationException("Internal Error");
                }
            }

            /// <summary>
            /// The queued form of a postponed WAN event. Its ExecutionStrategy lets RequestSync and
            /// the timer scan discard it while the state forbids it.
            /// </summary>
            class WanEventSyncEventArgs : SyncEventArgs
            {
                private WanEventRaiser raiser;
                private WanEventArgs e;
                
                internal WanEventSyncEventArgs(WanEventRaiser raiser, WanEventArgs e, SyncExecStrategy strategy)
                {
                    this.raiser = raiser;
                    this.e = e;

                    ExecutionStrategy = strategy;
                }
                
                public override void Execute(object requester)
                {
                    Synchronizer sr = (Synchronizer)requester;
                    sr.WanEventSynchronizer(raiser, e);
                }
            }
        }

        /// <summary>
        /// Installed on MWan, so each WAN event is posted through CS.OnSyncRequest instead of being
        /// raised directly.
        /// </summary>
        private void WanEventSynchronizer(WanEventRaiser raiser, WanEventArgs e)
        {
            CS.OnSyncRequest(this, new WanSyncEventArgs(raiser, e));
        }

        private long GetTickCount()
        {
            return TickProvider.GetTickCount();
        }

        /// <summary>
        /// Must run before any WAN event arrives. It also sets a static tick provider that is
        /// shared by all WanEventArgs, not only by this MWan's events.
        /// </summary>
        internal void InitializeWanEventSynchronization(MWan wan)
        {
            wan.Synchronizer = WanEventSynchronizer;
            WanEventArgs.TickCountProvider = GetTickCount;
        }

        #endregion WAN events

        /// <summary>
        /// A queued request: its due tick, plus a kind used only by CancelSyncRequest. Because this
        /// is a struct, list entries are copies, and the code only adds and removes them.
        /// </summary>
        struct DelayedSyncRequest
        {
            internal object sender;
            internal SyncEventArgs request;
            internal long startAfter;
            internal SyncDelayKind kind;
        }
    }
}
