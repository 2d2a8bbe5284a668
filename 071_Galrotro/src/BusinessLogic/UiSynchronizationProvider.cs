/*
 * Marshals callbacks onto the thread that owns the UI synchronization context, and tracks whether
 * the GUI is visible. The single process-wide instance comes from GetObject.
 * InitializeSynchronizationContext must be called on the UI thread to capture its context and
 * thread id, and it builds one executor for blocking Send and one for asynchronous Post. A call is
 * marshalled only when a context exists, the caller is on another thread and, if the check is
 * requested, the GUI is visible. In every other case the callback runs inline on the caller's
 * thread. A false-to-true change of IsGuiVisible raises GuiIsDisplayed through the injected
 * delegate handler.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;

using Galrotro.Base.Contracts;
using Galrotro.Core.Contracts;
using Galrotro.LogEngine;

namespace Galrotro.BusinessLogic
{
    internal sealed class UiSynchronizationProvider : IUiSynchronizationProvider
    {
        private const string ModuleName = "UiSynchronizationProvider";

        private static readonly object objectLock = new object();
        private static UiSynchronizationProvider instance = null;

        private SynchronizationContext synchronizationContext;
        private int synchronizationThreadId;

        private SendOrPostExecutor sendExecutor;
        private SendOrPostExecutor postExecutor;
        
        private readonly Logger logger;
        private readonly IL0DelegateHandler delegateHandler;
        
        private bool isGuiVisible;
        private MisaliaAction guiIsDisplayed;

        /// <summary>
        /// Private so that GetObject is the only way to create the instance; a null handler is
        /// rejected here, but only on the first GetObject call.
        /// </summary>
        private UiSynchronizationProvider(IL0DelegateHandler delegateHandler)
        {
            if (delegateHandler == null)
            {
                throw new ArgumentNullException("delegateHandler");
            }
            this.delegateHandler = delegateHandler;
            logger = LoggerProvider.GetKnownLogger(KnownLoggerType.UI_SYNCHRONIZATION);
        }

        /// <summary>
        /// Lazy singleton guarded by a lock, so concurrent first calls create one instance; later
        /// calls ignore their delegateHandler argument and return the existing instance.
        /// </summary>
        internal static UiSynchronizationProvider GetObject(IL0DelegateHandler delegateHandler)
        {
            lock (objectLock)
            {
                if (instance == null)
                {
                    instance = new UiSynchronizationProvider(delegateHandler);
                }

                return instance;
            }
        }

        /// <summary>
        /// True only when a context has been captured and the current managed thread differs from
        /// the one that captured it; with no context (before initialization or after disabling) it
        /// returns false.
        /// </summary>
        private bool HasToSynchronize()
        {
            bool hasToSynchronize = false;
            if (synchronizationContext != null)
            {
                hasToSynchronize = (Thread.CurrentThread.ManagedThreadId != synchronizationThreadId);
            }
            return hasToSynchronize;
        }

        private bool ThreadHasMessageLoop
        {
            get
            {
                bool hasMessageLoop = Application.MessageLoop;
                return hasMessageLoop;
            }
        }

        #region IUiSynchronizationProvider implementation

        /// <summary>
        /// Add and remove use a compare-and-swap loop instead of a lock: combine against the last
        /// seen delegate, publish it only if the field still holds that value, otherwise retry with
        /// the newer value.
        /// </summary>
        public event MisaliaAction GuiIsDisplayed
        {
            add
            {
                MisaliaAction head = guiIsDisplayed;
                MisaliaAction assumed;
                do
                {
                    assumed = head;
                    MisaliaAction current = (MisaliaAction)Delegate.Combine(assumed, value);
                    // CompareExchange returns the value it found; if another thread changed the
                    // field meanwhile, head differs from assumed and the loop recombines with the
                    // new list.
                    head = Interlocked.CompareExchange(ref this.guiIsDisplayed, current, assumed);
                }
                while (head != assumed);
            }
            remove
            {
                MisaliaAction head = guiIsDisplayed;
                MisaliaAction assumed;
                do
                {
                    assumed = head;
                    MisaliaAction current = (MisaliaAction)Delegate.Remove(assumed, value);
                    head = Interlocked.CompareExchange(ref guiIsDisplayed, current, assumed);
                }
                while (head != assumed);
            }
        }

        public bool IsGuiVisible
        {
            get
            {
                return isGuiVisible;
            }
            // Raises GuiIsDisplayed only on a false-to-true transition; setting true twice, or
            // setting false, only stores the value.
            set
            {
                bool becomesVisible = !isGuiVisible && value;
                isGuiVisible = value;

                if (!becomesVisible)
                {
                    return;
                }

                logger.Log(TraceLevel.Info, "{0}: IsGuiVisible false->true", ModuleName);

                // The event is dispatched through the delegate handler's AsyncInvoke, so
                // subscribers do not run inside this setter.
                delegateHandler.AsyncInvoke(guiIsDisplayed);
            }
        }

        public void InitializeSynchronizationContext()
        {
            // Must run on the UI thread, because both the context and the thread id are taken from
            // the calling thread.
            synchronizationContext = SynchronizationContext.Current;
            if (synchronizationContext == null)
            {
                logger.Log(TraceLevel.Error, "{0}: Synchronisation context NULL!", ModuleName);
            }
            else
            {
                // The executors are created only when a context exists; without one,
                // HasToSynchronize stays false, so Post and Send run callbacks inline and never
                // touch the executors.
                synchronizationThreadId = Thread.CurrentThread.ManagedThreadId;
                sendExecutor = new SendOrPostExecutor("Send", logger, synchronizationContext.Send);
                postExecutor = new SendOrPostExecutor("Post", logger, synchronizationContext.Post);
            }
            logger.Log(TraceLevel.Info, "{0}: Synchronisation context initialized. HasMessageLoop:{1};Id:{2}", ModuleName, ThreadHasMessageLoop, synchronizationThreadId);

            // Goes through the property, but false never raises GuiIsDisplayed; it resets
            // visibility so the next true raises the event again.
            IsGuiVisible = false;
        }

        /// <summary>
        /// Clearing the context makes every later Post and Send run inline on the caller's thread,
        /// until InitializeSynchronizationContext is called again.
        /// </summary>
        public void DisableSynchronizationContext()
        {
            synchronizationContext = null;

            logger.Log(TraceLevel.Info, "{0}: Synchronisation context disabled.", ModuleName);

            // Writes the field directly, so no event or log entry comes from the setter.
            isGuiVisible = false;
        }

        public void Post(SendOrPostCallback callback)
        {
            Post(callback, true);
        }
        
        /// <summary>
        /// When checkGuiVisible is true and the GUI is hidden, the callback still runs, but inline
        /// on the calling thread. Exceptions thrown inside the try, including those from an inline
        /// callback, are logged and not rethrown.
        /// </summary>
        public void Post(SendOrPostCallback callback, bool checkGuiVisible)
        {
            try
            {
                if (IsInvokedNotSynchronized("Post", callback, checkGuiVisible))
                {
                    return;
                }
                // isGuiVisible is passed by value, so the executor decides on the visibility seen
                // at this moment.
                postExecutor.Execute(callback, checkGuiVisible, isGuiVisible);
            }
            catch (Exception exp)
            {
                logger.Log(TraceLevel.Error, exp);
            }
        }

        public void Send(SendOrPostCallback callback)
        {
            Send(callback, true);
        }

        /// <summary>
        /// Same flow as Post, but the marshalled path uses the context's Send, which blocks the
        /// caller until the UI thread has run the callback.
        /// </summary>
        public void Send(SendOrPostCallback callback, bool checkGuiVisible)
        {
            try
            {
                if(IsInvokedNotSynchronized("Send", callback, checkGuiVisible))
                {
                    return;
                }
                sendExecutor.Execute(callback, checkGuiVisible, isGuiVisible);
            }
            catch (Exception exp)
            {
                logger.Log(TraceLevel.Error, exp);
            }
        }

        #endregion

        /// <summary>
        /// Returns true after running the callback directly with a null state when no marshalling
        /// is needed; logInsert and checkGuiVisible are not used here.
        /// </summary>
        private bool IsInvokedNotSynchronized(string logInsert, SendOrPostCallback callback, bool checkGuiVisible)
        {
            if(HasToSynchronize())
            {
                return false;
            }
            callback(null);
            return true;
        }

        /// <summary>
        /// Wraps either SynchronizationContext.Send or Post behind one Execute method, with
        /// logInsert naming which one for the log.
        /// </summary>
        private class SendOrPostExecutor
        {
            private string logInsert;
            private MisaliaAction<SendOrPostCallback, object> synchronizeAction;
            private readonly Logger logger;

            internal SendOrPostExecutor(string logInsert, Logger logger, MisaliaAction<SendOrPostCallback, object> synchronizeAction)
            {
                this.logger = logger;

                this.logInsert = logInsert;
                this.synchronizeAction = synchronizeAction;
            }

            internal void Execute(SendOrPostCallback callback, bool checkGuiVisible, bool isGuiVisible)
            {
                // A hidden GUI with the check requested runs the callback inline instead of
                // marshalling it, and logs that it did so.
                if(checkGuiVisible && !isGuiVisible)
                {
                    logger.Log(TraceLevel.Info, "{0}: {1} skipped, GUI not visible, Invoke.", ModuleName, logInsert);
                    callback(null);
                    return;
                }
                synchronizeAction(callback, null);
            }
        }
    }
}
