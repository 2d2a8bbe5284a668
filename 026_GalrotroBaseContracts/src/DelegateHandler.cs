/*
 * Raises events and actions on each subscriber separately. Every public overload passes its
 * arguments, packed as a params object array, to one of two private routines. The synchronous
 * routine calls each target of the invocation list in turn and swallows its exceptions. The
 * asynchronous routine starts each target through BeginInvoke and returns without waiting. A null
 * delegate does nothing in either path.
 */
using System;

namespace Galrotro.Base.Contracts {

    public static class DelegateHandler {
        public static void SyncInvoke<TEventArgs>(EventHandler<TEventArgs> del, object sender, TEventArgs args) where TEventArgs : EventArgs {
            UnsafeSyncInvoke(del, sender, args);
        }

        public static void SyncInvoke(EventHandler del, object sender, EventArgs args) {
            UnsafeSyncInvoke(del, sender, args);
        }

        public static void SyncInvoke<T>(Action<T> del, T obj) {
            UnsafeSyncInvoke(del, obj);
        }

        public static void AsyncInvoke<TEventArgs>(EventHandler<TEventArgs> del, object sender, TEventArgs args) where TEventArgs : EventArgs {
            UnsafeAsyncInvoke(del, sender, args);
        }

        public static void AsyncInvoke(EventHandler del, object sender, EventArgs args) {
            UnsafeAsyncInvoke(del, sender, args);
        }

        public static void AsyncInvoke<T>(Action<T> del, T obj) {
            UnsafeAsyncInvoke(del, obj);
        }

        public static void SyncInvoke(Action del) {
            UnsafeSyncInvoke(del);
        }

        public static void SyncInvoke<T1, T2>(Action<T1, T2> del, T1 obj1, T2 obj2) {
            UnsafeSyncInvoke(del, obj1, obj2);
        }

        public static void SyncInvoke<T1, T2, T3>(Action<T1, T2, T3> del, T1 obj1, T2 obj2, T3 obj3) {
            UnsafeSyncInvoke(del, obj1, obj2, obj3);
        }

        public static void AsyncInvoke(Action del) {
            UnsafeAsyncInvoke(del);
        }

        public static void AsyncInvoke<T1, T2>(Action<T1, T2> del, T1 obj1, T2 obj2) {
            UnsafeAsyncInvoke(del, obj1, obj2);
        }

        public static void AsyncInvoke<T1, T2, T3>(Action<T1, T2, T3> del, T1 obj1, T2 obj2, T3 obj3) {
            UnsafeAsyncInvoke(del, obj1, obj2, obj3);
        }

        static void DynamicInvoke(Delegate del, params object[] args) {
            del.DynamicInvoke(args);
        }

        static void UnsafeSyncInvoke(Delegate del, params object[] args) {
            if(del == null) {
                return;
            }

            // Walking the invocation list instead of invoking del once lets later subscribers
            // still run after an earlier one throws. DynamicInvoke wraps the subscriber's
            // exception, and the empty catch drops it.
            foreach(Delegate rg in del.GetInvocationList()) {
                try {
                    rg.DynamicInvoke(args);
                }
                catch {
                    // ignore the subscriber crashed
                }
            }
        }

        static void UnsafeAsyncInvoke(Delegate del, params object[] args) {
            if(del == null) {
                return;
            }

            // Each target gets its own asynchronous DynamicInvoke call, so subscribers may run
            // concurrently and in no fixed order; no callback or state is passed.
            DynamicInvokeDelegate asyncDelegate = DynamicInvoke;
            foreach(Delegate rg in del.GetInvocationList()) {
                asyncDelegate.BeginInvoke(rg, args, null, null);
            }
        }

        /// <summary>
        /// Matches DynamicInvoke's shape so this delegate type offers BeginInvoke.
        /// </summary>
        delegate void DynamicInvokeDelegate(Delegate del, object[] args);
    }
}
