/*
 * Keeps one process-wide notifier, created lazily under a lock by GetObject.
 * OnShutdownOrSystemShutdown relays a shutdown to subscribers of ShutdownOrSystemShutdown through
 * the delegate handler's AsyncInvoke. Subscribing and unsubscribing take no lock; compare-exchange
 * loops update the backing delegate field instead.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Galrotro.BusinessLogic.Main;
using Galrotro.Core.Contracts;
using Galrotro.Base.Contracts;
using Galrotro.Base.Factory;
using Galrotro.LogEngine;
using System.Diagnostics;


namespace Galrotro.BusinessLogic
{
    class ShutdownNotifier : IL2ShutdownNotifier
    {
        private static ShutdownNotifier singleton = null;
        private static readonly object singletonLock = new object();

        private readonly Logger logger;
        private readonly IL0DelegateHandler delegateHandler;

        private EventHandler ba = null;
        public void OnShutdownOrSystemShutdown()
        {
            logger.Log(TraceLevel.Info, "ShutdownNotifier.OnShutdownOrSystemShutdown");
            // The current value of ba is passed to AsyncInvoke, so handlers added after this point
            // are not included in this call.
            delegateHandler.AsyncInvoke(ba, this, EventArgs.Empty);
        }
        internal event EventHandler ShutdownOrSystemShutdown
        {
            add
            {
                EventHandler a, b;
                // Each pass builds a new combined delegate from a snapshot. The swap happens only
                // if ba still equals that snapshot; if another thread changed ba in between, the
                // loop retries with the fresh value.
                do {
                    a = ba;
                    b = (EventHandler)Delegate.Combine(a, value);
                } while (a != Interlocked.CompareExchange<EventHandler>(ref ba, b, a));
            }
            remove
            {
                EventHandler a, b;
                do {
                    a = ba;
                    b = (EventHandler)Delegate.Remove(a, value);
                } while (a != Interlocked.CompareExchange<EventHandler>(ref ba, b, a));
            }
        }
        
        internal static ShutdownNotifier GetObject()
        {
            lock (singletonLock)
            {
                // The check sits inside the lock, so concurrent callers never create two
                // instances.
                if (singleton == null)
                {
                    singleton = new ShutdownNotifier();
                }

                return singleton;
            }
        }

        private ShutdownNotifier()
        {
            logger = LoggerProvider.GetKnownLogger(KnownLoggerType.BLL);
            delegateHandler = BaseFactory.GetInstanceOf<IL0DelegateHandler>();
        }
    }
}
