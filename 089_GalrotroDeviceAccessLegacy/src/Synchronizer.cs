/*
 * Decides, by run state, whether asynchronous requests and WAN events go straight to
 * ObraTo.CS.OnSyncRequest or wait in a delay queue until their start tick. DetermineAction matches
 * a request's SyncExecStrategy against the current runState to execute, discard or postpone it; a
 * WAN event first gets its strategy from its event type. A one-second timer scans the queue and
 * forwards due entries through the immediate RequestSync. It checks each entry's strategy again,
 * so entries whose action has become Discard are dropped. Caller threads and the timer thread
 * share the delay queue, which is only touched under its own lock, while runState is read and
 * written without a lock.
 */
using System;
using System.Timers;
using System.Collections.Generic;
using System.Diagnostics;
using Galrotro.Base.Contracts;
using Galrotro.DeviceAccess.Contracts;
using Galrotro.DeviceAccess.Interfaces;
using Galrotro.DeviceAccess.LegacyWrapper;

namespace Galrotro.DeviceAccess.Legacy
{
   /// <summary>
   /// One instance per process, obtained through GetSynchronizer. The constructor does not start
   /// the timer, so StartTimer must be called before delayed requests are ever forwarded.
   /// </summary>
   internal class Synchronizer
   {
      /// <summary>
      /// Timer period in milliseconds, so a due delayed request may wait up to about one more
      /// interval past its startAfter before it is forwarded.
      /// </summary>
      private const double syncInterval = 1000; // 1 sec
      private const uint postponeDelay = 1000;  // 1 sec

      /// <summary>
      /// Holds the enum's zero value until the RunState setter runs. Each strategy matrix maps this
      /// value to an action.
      /// </summary>
      private SyncRunState runState;
      private Timer syncTimer;
      /// <summary>
      /// Pending delayed requests. The list is also the lock object for every read or write of it.
      /// </summary>
      private List<DelayedSyncRequest> syncDelayQueue = new List<DelayedSyncRequest>();

      // singleton implementation
      private static Synchronizer synchronizer = null;
      private Synchronizer()
      {
         syncTimer = new Timer(syncInterval);
         // With AutoReset, Elapsed fires every interval on a thread-pool thread.
         // TriggerSyncRequest therefore runs alongside callers of RequestSync and relies on the
         // queue lock.
         syncTimer.AutoReset = true;
         syncTimer.Elapsed += new ElapsedEventHandler (OnSyncTimer);
      }

      internal static Synchronizer GetSynchronizer()
      {
         // Locks on the type object so that two threads calling at once cannot create two
         // instances.
         lock (typeof (Synchronizer))
         {
            if (synchronizer == null)
            {
               synchronizer = new Synchronizer();
            }
            return (synchronizer);
         }
      }
      /// <summary>
      /// Returns ObraTo.CS, which receives every immediate sync request from this class.
      /// </summary>
      private static ObraTo CS
      {
         get { return (ObraTo.CS); }
      }
      private static Galrotro.LogEngine.Logger LG
      {
         get { return (ObraTo.logger); }
      }

      /// <summary>
      /// Starts periodic scanning of the delay queue; until then, queued entries stay pending.
      /// </summary>
      internal void StartTimer()
      {
         syncTimer.Start();
      }
      internal void StopTimer()
      {
         syncTimer.Stop();
      }

      private void OnSyncTimer (object source, ElapsedEventArgs e)
      {
         TriggerSyncRequest();
      }

      // methods used by other threads
      internal void RequestSync (object sender, SyncEventArgs request)
      {
         // Wraps the request with its sender, so that M3SyncEventArgs.Execute decides against
         // runState when it runs rather than now.
         CS.OnSyncRequest (this, new M3SyncEventArgs (sender, request));
      }
      /// <summary>
      /// Uses SyncDelayKind.Unspecified, which CancelSyncRequest refuses. Such entries leave the
      /// queue only by being triggered or discarded.
      /// </summary>
      internal void RequestSync (object sender, SyncEventArgs request, uint delay)
      {
         // kind of request: unspecified
         RequestSync (sender, request, delay, SyncDelayKind.Unspecified);
      }
      internal void RequestSync (object sender, SyncEventArgs request, uint delay,
         SyncDelayKind kind)
      {
         // Absolute tick at which the entry becomes due. For example, at tick 5000 with delay
         // 1000, startAfter is 6000: a scan at 5800 keeps the entry, and the first scan at 6000 or
         // later forwards it.
         long startAfter = TickProvider.GetTickCount() + delay;

         lock (syncDelayQueue)
         {
            // Declared without new, so C# requires all four fields to be assigned before the
            // struct is copied into the list.
            DelayedSyncRequest syncDelayEntry;
            syncDelayEntry.sender = sender;
            syncDelayEntry.request = request;
            syncDelayEntry.startAfter = startAfter;
            syncDelayEntry.kind = kind;
            string senderString, requestString;
            // If the sender or request is null, or its ToString override throws, the exception is
            // caught and its message is logged instead.
            try { senderString = syncDelayEntry.sender.ToString(); }
            catch (Exception e) { senderString = e.Message;}
            try { requestString = syncDelayEntry.request.ToString(); }
            catch (Exception e) { requestString = e.Message;}
            LG.Log (TraceLevel.Info, "RequestSync: " + senderString
               + "; request=" + requestString);
            // Only an immediate Discard keeps the entry out of the queue. Execute, InternalError
            // and any other action still queue it, and the decision is made again when the timer
            // fires.
            SyncExecAction action = DetermineAction (request.ExecutionStrategy);
            if (action == SyncExecAction.Discard)
            {
               // don't insert this request in the delay queue --> discard it.
               LG.Log (TraceLevel.Info, "RequestSync discarded.");
               return;
            }
            syncDelayQueue.Add (syncDelayEntry);
         }
      }

      /// <summary>
      /// Removes every queued entry of the given kind. Entries the timer has already forwarded are
      /// not affected.
      /// </summary>
      internal void CancelSyncRequest (SyncDelayKind kind)
      {
         // check arguments
         try
         {
            lock (syncDelayQueue)
            {
               // Unspecified is the default kind for delayed requests, so cancelling by it is
               // refused and only logged as an error.
               if (kind == SyncDelayKind.Unspecified)
               {
                  LG.Log (TraceLevel.Error,
                     "CancelSyncRequest: kind=Unspecified not processed");
                  return;
               }

               int i = 0;
               while (i < syncDelayQueue.Count)
               {
                  DelayedSyncRequest syncRequest = syncDelayQueue[i];
                  if (syncRequest.kind == kind)
                  {
                     string senderString, requestString;
                     try { senderString = syncRequest.sender.ToString(); }
                     catch (Exception e) { senderString = e.Message;}
                     try { requestString = syncRequest.request.ToString(); }
                     catch (Exception e) { requestString = e.Message;}
                     LG.Log (TraceLevel.Info, "CancelSyncRequest: sender = " + senderString
                        + "; request=" + requestString);
                     // After RemoveAt, the next entry shifts into index i, so i only advances when
                     // nothing is removed.
                     syncDelayQueue.RemoveAt (i);
                  }
                  else
                  {
                     i++;
                  }
               }
            }
         }
         catch (Exception e)
         {
            // Exceptions are logged, not rethrown, so matching entries not yet reached stay
            // queued.
            LG.Log (TraceLevel.Error, e);
         }
      }

      private void TriggerSyncRequest()
      {
         // One timestamp serves the whole scan, so every entry is compared against the same
         // instant.
         long timeStamp = TickProvider.GetTickCount();

         lock (syncDelayQueue)
         {
            int i = 0;
            while (i < syncDelayQueue.Count)
            {
               // The strategy is resolved again with the current runState. A Normal-strategy
               // request queued in the Normal state is dropped here if the state has since become
               // Suspend, whatever its startAfter.
               DelayedSyncRequest delayedRequest = syncDelayQueue[i];
               // resolve execution strategy of delayed request
               SyncExecAction actionRequest = DetermineAction (delayedRequest.request.ExecutionStrategy);
               // check execution strategy and start-time of request
               if (actionRequest == SyncExecAction.Discard || delayedRequest.startAfter <= timeStamp)
               {
                  string senderString, requestString;
                  try { senderString = delayedRequest.sender.ToString(); }
                  catch (Exception e) { senderString = e.Message;}
                  try { requestString = delayedRequest.request.ToString(); }
                  catch (Exception e) { requestString = e.Message;}
                  LG.Log (TraceLevel.Info, "TriggerSyncRequest: sender = " + senderString
                     + "; request=" + requestString);
                  // The entry is removed before forwarding so it is handed on once. The immediate
                  // RequestSync still checks it again when it executes.
                  syncDelayQueue.RemoveAt (i);
                  if (actionRequest == SyncExecAction.Discard)
                  {
                     // don't postpone --> discard it
                     LG.Log (TraceLevel.Info, "Request discarded.");
                  }
                  else
                  {
                     RequestSync (delayedRequest.sender, delayedRequest.request);
                  }
               }
               else
               {
                  i++;
               }
            }
         }
      }

      // attributes for synchronization
      internal SyncRunState RunState
      {
         get { return this.runState; }
         set
         {
            // Setting Resume first posts a Resume-strategy request; when it executes while
            // runState is Resume, it sets the field to Normal directly. Setting Normal while in
            // Resume throws, so that request is the only path from Resume to Normal.
            switch (value)
            {
               case SyncRunState.Resume:
                  RequestSync (this, new NormalStateSyncEventArgs());
                  break;

               case SyncRunState.Normal:
                  if (runState == SyncRunState.Resume)
                  {
                     throw new ApplicationException ("Internal error");
                  }
                  break;
            }

            // Assigned after the Resume request is posted. That request only takes effect if
            // runState is Resume by the time it executes.
            runState = value;
         }
      }

      /// <summary>
      /// Normal-strategy requests run only in the Normal state and are discarded in every other
      /// listed state.
      /// </summary>
      private SyncExecAction NormalStrategyAction()
      {
         // set-up competition matrix strategy: Normal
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
            default: // can't happen
               return SyncExecAction.InternalError;
         }
      }
      /// <summary>
      /// Suspend-level work keeps running while suspended or resuming, and is discarded only for
      /// Exit, Close and Kill.
      /// </summary>
      private SyncExecAction SuspendStrategyAction()
      {
         // set-up competition matrix strategy: Suspend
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
            default: // can't happen
               return SyncExecAction.InternalError;
         }
      }
      /// <summary>
      /// Exit-strategy work runs in Normal, Exit and Close, and is discarded while suspended,
      /// resuming or killed.
      /// </summary>
      private SyncExecAction ExitStrategyAction()
      {
         // set-up competition matrix strategy: Exit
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
            default: // can't happen
               return SyncExecAction.InternalError;
         }
      }
      /// <summary>
      /// Cleanup work runs in every listed state except Kill.
      /// </summary>
      private SyncExecAction CleanupStrategyAction()
      {
         // set-up competition matrix strategy: Cleanup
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
            default: // can't happen
               return SyncExecAction.InternalError;
         }
      }

      /// <summary>
      /// Resume-strategy requests, such as the one posted when RunState is set to Resume, run only
      /// in the Resume state.
      /// </summary>
      private SyncExecAction ResumeStrategyAction()
      {
         // set-up competition matrix strategy: Resume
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
            default: // can't happen
               return SyncExecAction.InternalError;
         }
      }

      /// <summary>
      /// Combines a strategy with the current runState. An unknown strategy or state yields
      /// InternalError, which makes both Execute methods throw an ApplicationException.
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
            default:
               return SyncExecAction.InternalError;
         }
      }

      /// <summary>
      /// Connection start-up events get Suspend level, the listed loss and failure events get
      /// Cleanup level, and any other event gets Normal. For example, ConnectionDropped while
      /// runState is Suspend gives Cleanup, which executes, while an unlisted event in Suspend
      /// gives Normal and is discarded.
      /// </summary>
      private static SyncExecStrategy DetermineStrategy(MWanEvent wanEvent)
      {
         switch (wanEvent) 
         { 
            case MWanEvent.ConnectionStarting:          // 1
            case MWanEvent.ConnectionConnecting:        // 3
               // connection set-up: suspend-level activities only
               return (SyncExecStrategy.Suspend);

            case MWanEvent.ConnectionReconnecting:      // 26
            case MWanEvent.ConnectionDisconnected:      // 28
            case MWanEvent.ConnectionTimeout:           // 29
            case MWanEvent.ConnectionAuthenticationFailed: // 33
            case MWanEvent.ConnectionAborted:           // 35
            case MWanEvent.ConnectionDropped:           // 38
            case MWanEvent.ConnectionLost:              // 39
            case MWanEvent.ConnectionKilled:            // 40
            case MWanEvent.ConnectionDeviceFailed:      // 43
               // connection related events
               // --> suspend running activities like e.g. waiting for
               //     send activity
               return (SyncExecStrategy.Cleanup);

            default:
               return (SyncExecStrategy.Normal);
         }
      }

      // Synchronization between M3 queue and MWan-event-queue,
      // which are handled by different threads.
      private void WanEventSynchronizer(WanEventRaiser raiser, WanEventArgs e)
      {
         // Does not invoke the raiser here. Instead it hands the raiser and event to ObraTo.CS, so
         // WanSyncEventArgs.Execute decides later whether to raise, drop or postpone it.
         CS.OnSyncRequest (this, new WanSyncEventArgs (raiser, e));
      }

      /// <summary>
      /// Instance wrapper, so that it can be assigned as WanEventArgs.TickCountProvider.
      /// </summary>
      private long GetTickCount()
      {
         return TickProvider.GetTickCount();
      }

      /// <summary>
      /// Replaces the wan's Synchronizer delegate and sets the static tick source shared by every
      /// WanEventArgs. Events from that wan are gated only after this call.
      /// </summary>
      internal void InitializeWanEventSynchronization (MWan wan)
      {
         // register synchronization method WanEventSynchronizer
         // for MWan-event queue synchronization
         wan.Synchronizer = WanEventSynchronizer;
         // register helper method GetTickCount for synchronization
         WanEventArgs.TickCountProvider = GetTickCount;
      }

      /// <summary>
      /// Queued by the Resume setter. Because its strategy is Resume, it executes only while
      /// runState is Resume.
      /// </summary>
      private class NormalStateSyncEventArgs : SyncEventArgs
      {
         internal NormalStateSyncEventArgs()
         {
            ExecutionStrategy = SyncExecStrategy.Resume;
         }

         #region ObraTo.ISyncRequestEventArgs Members
         public override void Execute(object requester)
         {
            Synchronizer syncher = (Synchronizer) requester;
            // Writes the field rather than the property, because the setter throws on Normal while
            // in Resume.
            syncher.runState = SyncRunState.Normal;
         }
         #endregion
      }

      private class M3SyncEventArgs : TickCountEventArgs, ObraTo.ISyncRequestEventArgs
      {
         private object sender;
         private SyncEventArgs request;

         internal M3SyncEventArgs (object sender, SyncEventArgs request)
         {
            this.sender = sender;
            this.request = request;
         }

         #region ObraTo.ISyncRequestEventArgs Members
         public void Execute(object requester)
         {
            // The requester must be the Synchronizer, or the cast throws InvalidCastException.
            Synchronizer syncher = (Synchronizer) requester;
            // The action is decided when the request runs, not when it was submitted, so state
            // changes in between are taken into account.
            SyncExecAction action = syncher.DetermineAction (request.ExecutionStrategy);
            switch (action)
            {
               case SyncExecAction.Discard:
                  break;
               case SyncExecAction.Execute:
               case SyncExecAction.Block:
                  // no break
                  request.Execute(sender);
                  break;
               case SyncExecAction.Postpone:
                  // A postponed request goes back into the delay queue with kind Unspecified and
                  // is reconsidered after postponeDelay.
                  syncher.RequestSync (sender, request, postponeDelay);
                  break;
               case SyncExecAction.InternalError:
               default:
                  throw new ApplicationException ("Internal Error");
            }
         }
         #endregion
      }

      /// <summary>
      /// Wraps a WAN event so its strategy comes from the event type rather than from a preset
      /// ExecutionStrategy.
      /// </summary>
      private class WanSyncEventArgs : TickCountEventArgs, ObraTo.ISyncRequestEventArgs
      {
         private WanEventRaiser raiser;
         private WanEventArgs e;

         internal WanSyncEventArgs (WanEventRaiser raiser, WanEventArgs e)
         {
            this.raiser = raiser;
            this.e = e;
         }
         #region ObraTo.ISyncRequestEventArgs Members
         /// <summary>
         /// Carries a postponed WAN event through the delay queue under the strategy chosen when it
         /// was postponed. When it fires, it re-enters WanEventSynchronizer, which wraps the event
         /// again and works out its strategy afresh.
         /// </summary>
         private class WanEventSyncEventArgs : SyncEventArgs
         {
            private WanEventRaiser raiser;
            private WanEventArgs e;

            internal WanEventSyncEventArgs
               (WanEventRaiser raiser, WanEventArgs e, SyncExecStrategy strategy)
            {
               this.raiser = raiser;
               this.e = e;
               this.ExecutionStrategy = strategy;
            }

            #region ObraTo.ISyncRequestEventArgs Members
            public override void Execute (object requester)
            {
               Synchronizer syncher = (Synchronizer) requester;
               syncher.WanEventSynchronizer (this.raiser, this.e);
            }
            #endregion
         }

         public void Execute (object requester)
         {
            Synchronizer syncher = (Synchronizer) requester;

            // determine strategy for synchronization
            SyncExecStrategy strategy = DetermineStrategy (e.WanEvent);
            // execute strategy
            SyncExecAction action = syncher.DetermineAction (strategy);

            // Only Execute and Block invoke the raiser; Discard drops the event without logging.
            switch (action)
            {
               case SyncExecAction.Discard:
                  break;
               case SyncExecAction.Execute:
               case SyncExecAction.Block:
                  // no break
                  raiser (e);
                  break;
               case SyncExecAction.Postpone:
                  // postpone: request is resubmitted (current thread = Wan's)
                  WanEventSyncEventArgs newEventArgs
                     = new WanEventSyncEventArgs (raiser, e, strategy);
                  // The postponed wrapper is queued with the synchronizer itself as sender. When
                  // the timer forwards it, it is checked against the same strategy.
                  syncher.RequestSync(syncher, newEventArgs, postponeDelay);
                  break;
               case SyncExecAction.InternalError:
               default:
                  throw new ApplicationException("Internal Error");
            }
         }
         #endregion
      }

      /// <summary>
      /// A value type, so the list holds copies. Entries are only added or removed, never changed
      /// in place.
      /// </summary>
      private struct DelayedSyncRequest
      {
         internal object sender;
         internal SyncEventArgs request;
         /// <summary>
         /// Absolute tick from TickProvider, compared with the timestamp taken at the start of each
         /// timer scan.
         /// </summary>
         internal long startAfter;
         /// <summary>
         /// Read only by CancelSyncRequest to pick the entries to remove.
         /// </summary>
         internal SyncDelayKind kind;
      }
   }
}
