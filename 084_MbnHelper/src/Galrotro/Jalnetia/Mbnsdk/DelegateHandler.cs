/*
 * Raises delegates on background threads so that the caller never runs subscriber code itself.
 * Each typed AsyncInvoke overload passes its arguments as an object array to UnsafeAsyncInvoke.
 * UnsafeAsyncInvoke splits a multicast delegate into its invocation list and starts one
 * asynchronous DynamicInvoke per subscriber. DynamicInvoke catches and logs any exception, so one
 * failing subscriber does not stop the others and no exception reaches the raiser. No ordering
 * among subscribers is enforced.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using Galrotro.Jalnetia.Contracts;

namespace Galrotro.Jalnetia.Mbnsdk
{
    /// <summary>
    /// Invokes delegates in an internal delegate to ensure all delegates are called even if
    /// an exception is thrown in one of the invoked delegates. Also ensures that the thread
    /// that calls the delegate is different from the thread that raises the delegate - this
    /// is equivalent to calling RaiseEvent Asynchronously but without having to call
    /// BeginInvoke on the entire delegate chain.
    /// </summary>
    static class DelegateHandler
    {
        #region Private Delegates

        /// <summary>
        /// Matches DynamicInvoke's signature, so a delegate of this type can be created over that
        /// method and started with BeginInvoke.
        /// </summary>
        private delegate void DynamicInvokeDelegate(Delegate del, object[] args);
        #endregion Private Delegates


        #region Internal Methods

        internal static void AsyncInvoke(EventHandler del, object sender, EventArgs args)
        {
            // Debug.Assert checks only in debug builds; in other builds a null delegate reaches
            // UnsafeAsyncInvoke, which logs it and returns.
            Debug.Assert(del != null, "EventHandler delegate is null!");
            UnsafeAsyncInvoke(del, sender, args);
        }

        internal static void AsyncInvoke<T>(Action<T> del, T obj)
        {
            Debug.Assert(del != null, "Action<T> delegate is null!");
            UnsafeAsyncInvoke(del, obj);
        }

        internal static void AsyncInvoke(JalnetiaActionWithResult del, IJalnetiaRequestResult obj)
        {
            Debug.Assert(del != null, "JalnetiaActionWithResult delegate is null!");
            // Only this overload wraps the dispatch in a try/catch, logging anything thrown while
            // queuing the calls instead of passing it to the caller.
            try
            {
                UnsafeAsyncInvoke(del, obj);
            }
            catch (Exception e)
            {
                JalnetiaLogger.Log(System.Diagnostics.TraceLevel.Error,
                                "AsyncInvoke: " + del.ToString() + " / " + obj.ToString() + " /// " + e.ToString());
            }
        }
        internal static void AsyncInvoke<T>(JalnetiaActionWithResult<T> del, T obj1, IJalnetiaRequestResult obj2)
        {
            Debug.Assert(del != null, "JalnetiaActionWithResult<T> delegate is null!");
            UnsafeAsyncInvoke(del, obj1, obj2);
        }

        internal static void AsyncInvoke<T>(JalnetiaActionWithTicks<T> del, T obj1, long obj2)
        {
            Debug.Assert(del != null, "JalnetiaActionWithTicks<T> delegate is null!");
            UnsafeAsyncInvoke(del, obj1, obj2);
        }

        internal static void AsyncInvoke<T1, T2>(JalnetiaActionWithTicks<T1, T2> del, T1 obj1, T2 obj2, long obj3)
        {
            Debug.Assert(del != null, "JalnetiaActionWithTicks<T1, T2> delegate is null!");
            UnsafeAsyncInvoke(del, obj1, obj2, obj3);
        }
        #endregion Internal Methods


        #region Private Methods

        private static void DynamicInvoke(Delegate del, params object[] args)
        {
            try
            {
                del.DynamicInvoke(args);
            }
            catch (Exception e)
            {
                JalnetiaLogger.Log(System.Diagnostics.TraceLevel.Error,
                                "DynamicInvoke: " + del.ToString() + " / " + args.ToString() + " /// " + e.ToString());
            }
        }

        /// <summary>
        /// For example, AsyncInvoke(handler, sender, e) arrives here with args = { sender, e }, and
        /// every subscriber receives that same array.
        /// </summary>
        private static void UnsafeAsyncInvoke(Delegate del, params object[] args)
        {
            if (del == null)
            {
                JalnetiaLogger.Log(System.Diagnostics.TraceLevel.Error,
                                "Delegate was null");
                return;
            }

            DynamicInvokeDelegate dynamicDelDel = new DynamicInvokeDelegate(DynamicInvoke);
            // GetInvocationList yields one entry per subscriber, so each subscriber gets its own
            // BeginInvoke and its own exception handling in DynamicInvoke.
            Delegate[] eventHandlers = del.GetInvocationList();

            foreach (Delegate eventHandler in eventHandlers)
            {
                dynamicDelDel.BeginInvoke(eventHandler, args, null, null);
            }
        }
        #endregion Private Methods
    }
}
