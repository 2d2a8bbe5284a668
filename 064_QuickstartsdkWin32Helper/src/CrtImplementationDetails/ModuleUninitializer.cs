/*
 * Keeps a process-wide stack of EventHandler callbacks and runs them when the current AppDomain
 * unloads or the process exits. The static constructor creates the shared lock and then the single
 * instance. The instance constructor subscribes one handler to both domain events. AddHandler
 * pushes callbacks under the lock. SingletonDomainUnload holds the same lock while it enumerates
 * the stack, so handlers run from the most recently added to the first one added.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Threading;

namespace CrtImplementationDetails
{
    class ModuleUninitializer : Stack
    {
        [System.Security.SecuritySafeCritical]
        internal void AddHandler(EventHandler handler)
        {
            // Monitor.Enter sets lockTaken only once the lock is actually held, so the finally
            // block exits the monitor only when it was entered.
            var lockTaken = false;

            RuntimeHelpers.PrepareConstrainedRegions();

            try
            {
                RuntimeHelpers.PrepareConstrainedRegions();

                Monitor.Enter(_lock, ref lockTaken);
                // Prepares the handler ahead of time for the constrained region before it is
                // stored, so it is ready to run during unload.
                RuntimeHelpers.PrepareDelegate(handler);
                // Push puts newer handlers on top, which makes them run first at unload.
                Push(handler);
            }
            finally
            {
                if(lockTaken)
                {
                    Monitor.Exit(_lock);
                }
            }
        }
        
        /// <summary>
        /// The single instance, set by the static constructor.
        /// </summary>
        internal static ModuleUninitializer _ModuleUninitializer;

        [System.Security.SecurityCritical]
        static ModuleUninitializer()
        {
            // The lock is assigned before the instance is created, so it exists before any
            // AddHandler call can use it.
            _lock = new Object();
            _ModuleUninitializer = new ModuleUninitializer();
        }

        [System.Security.SecuritySafeCritical]
        private ModuleUninitializer()
        {
            var localvcmodule_cctor = new EventHandler(SingletonDomainUnload);
            // The same delegate is attached to both DomainUnload and ProcessExit, so whichever
            // event is raised runs the stored handlers.
            AppDomain.CurrentDomain.DomainUnload += localvcmodule_cctor;
            AppDomain.CurrentDomain.ProcessExit += localvcmodule_cctor;
        }

        [System.Security.SecurityCritical]
        [PrePrepareMethod]
        private void SingletonDomainUnload(Object source, EventArgs arguments)
        {
            var lockTaken = false;

            RuntimeHelpers.PrepareConstrainedRegions();

            try
            {
                RuntimeHelpers.PrepareConstrainedRegions();

                Monitor.Enter(_lock, ref lockTaken);

                // A Stack enumerator starts at the top, so handlers are invoked in reverse order
                // of registration.
                var enumerator = GetEnumerator();

                try
                {
                    // Each handler receives the source and arguments of the domain event. An
                    // exception from one handler stops the loop, and the finally blocks still
                    // dispose the enumerator and release the lock.
                    while(enumerator.MoveNext())
                    {
                        ((EventHandler)enumerator.Current)(source, arguments);
                    }
                }
                finally
                {
                    if(enumerator is IDisposable)
                    {
                        ((IDisposable)enumerator).Dispose();
                    }
                }
            }
            finally
            {
                if(lockTaken)
                {
                    Monitor.Exit(_lock);
                }
            }
        }

        /// <summary>
        /// Shared by AddHandler and SingletonDomainUnload, so no push can interleave with the
        /// enumeration.
        /// </summary>
        private static Object _lock;
    }
}
