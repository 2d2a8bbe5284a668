/*
 * Runs callbacks on the thread that owns a captured SynchronizationContext, which
 * InitializeSynchronizationContext must capture on the UI thread first. That call stores the
 * context and thread id, and it builds two executors around the context's Send and Post. Each Send
 * or Post runs the callback inline when no context is set or the caller is already on that thread.
 * Otherwise the executor runs the callback inline while the GUI is marked hidden and visibility
 * checking is requested, or it hands the callback to the context. One instance per process is
 * created under a lock, and exceptions on either path are logged and swallowed.
 */
using System;
using System.Diagnostics;
using System.Threading;
using Galrotro.Base.Contracts;
using Galrotro.Core.Contracts;
using Galrotro.LogEngine;

namespace Galrotro.BusinessLogic
{
    internal sealed class UiSynchronizationProvider : IUiSynchronizationProvider
    {
        private const string ModuleName = "UiSynchronizationProvider";
        /// <summary>
        /// InitializeSynchronizationContext sets the context and thread id together. While the
        /// context is null, every Send and Post runs the callback inline on the caller's thread.
        /// </summary>
        private SynchronizationContext synchronizationContext;
        private int synchronizationThreadId;
        /// <summary>
        /// The executors are built only when a context was captured. They are reached only after
        /// HasToSynchronize has found a non-null context, so they are never used while still unset.
        /// </summary>
        private SendOrPostExecutor sendExecutor;
        private SendOrPostExecutor postExecutor;
        private readonly Logger logger;
        private static readonly object objectLock = new object();
        private readonly IL0DelegateHandler delegateHandler;
        private bool isGuiVisible;
        private static UiSynchronizationProvider instance = null;

        private UiSynchronizationProvider(IL0DelegateHandler delegateHandler)
        {
            if (delegateHandler == null)
            {
                throw new ArgumentNullException("delegateHandler");
            }

            this.delegateHandler = delegateHandler;
            this.logger = LoggerProvider.GetKnownLogger(KnownLoggerType.MobileBroadBand);
        }

        /// <summary>
        /// The handler only matters on the first call, and later calls return the existing instance
        /// and ignore the argument. A null handler on that first call throws and leaves no
        /// instance.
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

        public event Action GuiIsDisplayed = null;

        public bool IsGuiVisible
        {
            get { return this.isGuiVisible; }
            set
            {
                // This is true only for a false-to-true change. Setting true while already true,
                // or any set to false, updates the field without raising GuiIsDisplayed.
                bool invokeAguardClient = !this.isGuiVisible && value;
                this.isGuiVisible = value;
                if (!invokeAguardClient)
                {
                    return;
                }

                this.logger.Log(TraceLevel.Info, "{0}: IsGuiVisible false->true", ModuleName);
                // The event is handed to the delegate handler's AsyncInvoke rather than invoked
                // directly from the setter.
                this.delegateHandler.AsyncInvoke(GuiIsDisplayed);
            }
        }

        /// <summary>
        /// Call this on the UI thread. It captures that thread's current context and id, which
        /// later decide whether a caller needs marshalling.
        /// </summary>
        public void InitializeSynchronizationContext()
        {
            this.synchronizationContext = SynchronizationContext.Current;
            if (this.synchronizationContext == null)
            {
                this.logger.Log(TraceLevel.Error, "{0}: Synchronisation context NULL!", ModuleName);
            }
            else
            {
                this.synchronizationThreadId = Thread.CurrentThread.ManagedThreadId;
                this.sendExecutor = new SendOrPostExecutor("Send", this.logger, this.synchronizationContext.Send);
                this.postExecutor = new SendOrPostExecutor("Post", this.logger, this.synchronizationContext.Post);
            }

            // This is logged even when no context was found. The id shown then is whatever was
            // stored before, or zero if it was never set.
            this.logger.Log(TraceLevel.Info, "{0}: Synchronisation context initialized. HasMessageLoop:{1};Id:{2}", ModuleName, this.ThreadHasMessageLoop, this.synchronizationThreadId);
            // Setting false through the property never raises GuiIsDisplayed, so the GUI starts
            // out hidden and the next set to true will raise it.
            this.IsGuiVisible = false;
        }

        public void DisableSynchronizationContext()
        {
            this.synchronizationContext = null;
            this.logger.Log(TraceLevel.Info, "{0}: Synchronisation context disabled.", ModuleName);
            // The field is written directly. After this, callbacks run inline until
            // InitializeSynchronizationContext captures a context again.
            this.isGuiVisible = false;
        }

        /// <summary>
        /// By default visibility is checked, so while the GUI is hidden the callback runs inline
        /// instead of being posted.
        /// </summary>
        public void Post(SendOrPostCallback callback)
        {
            this.Post(callback, true);
        }

        public void Post(SendOrPostCallback callback, bool checkGuiVisible)
        {
            try
            {
                if (this.IsInvokedNotSynchronized("Post", callback, checkGuiVisible))
                {
                    return;
                }

                // Visibility is read here on the calling thread and passed by value to the
                // executor.
                this.postExecutor.Execute(callback, checkGuiVisible, this.isGuiVisible);
            }
            catch (Exception ex)
            {
                // Exceptions from an inline callback, or from handing it to the context, are
                // logged and swallowed. For Post, an exception thrown later on the UI thread is
                // not caught here.
                this.logger.Log(TraceLevel.Error, ex);
            }
        }

        public void Send(SendOrPostCallback callback)
        {
            this.Send(callback, true);
        }

        /// <summary>
        /// Through the context's Send, the calling thread waits until the callback has run on the
        /// captured thread, unlike Post.
        /// </summary>
        public void Send(SendOrPostCallback callback, bool checkGuiVisible)
        {
            try
            {
                if (this.IsInvokedNotSynchronized("Send", callback, checkGuiVisible))
                {
                    return;
                }

                this.sendExecutor.Execute(callback, checkGuiVisible, this.isGuiVisible);
            }
            catch (Exception ex)
            {
                this.logger.Log(TraceLevel.Error, ex);
            }
        }

        private bool IsInvokedNotSynchronized(string logInsert, SendOrPostCallback callback, bool checkGuiVisible)
        {
            if (!this.HasToSynchronize())
            {
                // When there is no context or the caller is already on the captured thread, the
                // callback runs at once with null state.
                callback(null);
                return true;
            }

            return false;
        }

        private bool HasToSynchronize()
        {
            bool invoke = false;
            if (this.synchronizationContext != null)
            {
                // Example: if initialized on thread 1, a call from thread 1 gives false and runs
                // inline, while a call from thread 5 gives true and is marshalled.
                invoke = Thread.CurrentThread.ManagedThreadId != this.synchronizationThreadId;
            }

            return invoke;
        }

        private bool ThreadHasMessageLoop
        {
            get
            {
                // This reports whether the current thread runs a Windows Forms message loop, and
                // it is used only in the initialization log.
                bool result = System.Windows.Forms.Application.MessageLoop;
                return result;
            }
        }

        private class SendOrPostExecutor
        {
            private string logInsert;
            private Action<SendOrPostCallback, object> synchronizeAction;
            private readonly Logger logger;

            internal SendOrPostExecutor(string logInsert, Logger logger, Action<SendOrPostCallback, object> synchronizeAction)
            {
                this.logger = logger;
                this.logInsert = logInsert;
                this.synchronizeAction = synchronizeAction;
            }

            /// <summary>
            /// With checkGuiVisible false, the callback always goes to the context. With it true
            /// and the GUI hidden, the callback runs inline on the calling thread instead, still
            /// with null state.
            /// </summary>
            internal void Execute(SendOrPostCallback callback, bool checkGuiVisible, bool isGuiVisible)
            {
                if (checkGuiVisible && !isGuiVisible)
                {
                    this.logger.Log(TraceLevel.Info, "{0}: {1} skipped, GUI not visible, Invoke.", ModuleName, this.logInsert);
                    callback(null);
                    return;
                }

                this.synchronizeAction(callback, null);
            }
        }
    }
}
