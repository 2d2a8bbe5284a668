/*
 * Gives callers an object for delegate invocation that the static helper offers only as static
 * methods. GetObject builds the one instance on first use. Each SyncInvoke and AsyncInvoke
 * overload passes its delegate and arguments unchanged to the matching static overload. The
 * instance holds no state of its own, so a call does the same whichever caller holds the instance.
 */
using System;
using Galrotro.Base.Contracts;

namespace Galrotro.Base.Internals.DelegateHandler
{
    /// <summary>
    /// The shared IL0DelegateHandler. It hands every call to the static
    /// Galrotro.Base.Contracts.DelegateHandler, so each subscriber is called on its own and one that
    /// throws does not stop the rest.
    /// </summary>
    internal class DelegateHandler : IL0DelegateHandler
    {
        /// <summary>
        /// Stays null until the first GetObject call and is set only there, under singletonLock.
        /// </summary>
        private static DelegateHandler singleton = null;
        private static readonly object singletonLock = new object();

        /// <summary>
        /// Lazy creation under a lock, so concurrent first calls still share one instance. The
        /// private constructor keeps this the only way to get one.
        /// </summary>
        internal static DelegateHandler GetObject()
        {
            lock (singletonLock)
            {
                // The null check sits inside the lock; checking before taking it could let two
                // threads each create an instance.
                if (singleton == null)
                {
                    singleton = new DelegateHandler();
                }

                return singleton;
            }
        }

        public void SyncInvoke<TEventArgs>(EventHandler<TEventArgs> del, object sender, TEventArgs args) where TEventArgs : EventArgs
        {
            // The Contracts prefix is needed because inside this class an unqualified
            // DelegateHandler names this class, not the static one.
            Contracts.DelegateHandler.SyncInvoke(del, sender, args);
        }

        public void SyncInvoke(EventHandler del, object sender, EventArgs args)
        {
            Contracts.DelegateHandler.SyncInvoke(del, sender, args);
        }

        public void SyncInvoke(Action del)
        {
            Contracts.DelegateHandler.SyncInvoke(del);
        }

        public void SyncInvoke<T>(Action<T> del, T obj)
        {
            Contracts.DelegateHandler.SyncInvoke(del, obj);
        }

        public void SyncInvoke<T1, T2>(Action<T1, T2> del, T1 obj1, T2 obj2)
        {
            Contracts.DelegateHandler.SyncInvoke(del, obj1, obj2);
        }

        public void SyncInvoke<T1, T2, T3>(Action<T1, T2, T3> del, T1 obj1, T2 obj2, T3 obj3)
        {
            Contracts.DelegateHandler.SyncInvoke(del, obj1, obj2, obj3);
        }

        /// <summary>
        /// The async overloads mirror the sync ones argument for argument and differ only in which
        /// static method they call.
        /// </summary>
        public void AsyncInvoke<TEventArgs>(EventHandler<TEventArgs> del, object sender, TEventArgs args) where TEventArgs : EventArgs
        {
            Contracts.DelegateHandler.AsyncInvoke(del, sender, args);
        }

        public void AsyncInvoke(EventHandler del, object sender, EventArgs args)
        {
            Contracts.DelegateHandler.AsyncInvoke(del, sender, args);
        }

        public void AsyncInvoke(Action del)
        {
            Contracts.DelegateHandler.AsyncInvoke(del);
        }

        public void AsyncInvoke<T>(Action<T> del, T obj)
        {
            Contracts.DelegateHandler.AsyncInvoke(del, obj);
        }

        public void AsyncInvoke<T1, T2>(Action<T1, T2> del, T1 obj1, T2 obj2)
        {
            Contracts.DelegateHandler.AsyncInvoke(del, obj1, obj2);
        }

        public void AsyncInvoke<T1, T2, T3>(Action<T1, T2, T3> del, T1 obj1, T2 obj2, T3 obj3)
        {
            Contracts.DelegateHandler.AsyncInvoke(del, obj1, obj2, obj3);
        }

        /// <summary>
        /// Nothing is set up here, since every method forwards to the static helper and uses no
        /// fields.
        /// </summary>
        private DelegateHandler()
        {
        }
    }
}
