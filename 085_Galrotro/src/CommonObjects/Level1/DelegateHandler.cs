/*
 * Raises events without blocking the caller. Each typed AsyncInvoke overload packs its arguments
 * into an object array for UnsafeAsyncInvoke. That method splits the delegate into its subscribers
 * and queues each one through BeginInvoke, so every subscriber runs separately on another thread.
 */
namespace CommonObjects.Level1
{
    using System;
    using CommonObjects.Level0;
    using Galrotro.Jalnetia.Contracts;

    internal static class DelegateHandler
    {
        #region Private Delegates

        private delegate void DynamicInvokeDelegate(Delegate del, params object[] args);

        #endregion Private Delegates

        #region Public Methods

        public static void AsyncInvoke<T>(Action<T> del, T obj)
        {
            UnsafeAsyncInvoke(del, obj);
        }

        public static void AsyncInvoke(JalnetiaActionWithResult del, IJalnetiaRequestResult result)
        {
            UnsafeAsyncInvoke(del, result);
        }

        public static void AsyncInvoke<T>(JalnetiaActionWithResult<T> del, T obj, IJalnetiaRequestResult result)
        {
            UnsafeAsyncInvoke(del, obj, result);
        }

        public static void AsyncInvoke<T>(JalnetiaActionWithTicks<T> del, T obj, long ticks)
        {
            UnsafeAsyncInvoke(del, obj, ticks);
        }

        public static void AsyncInvoke<T1, T2>(JalnetiaActionWithTicks<T1, T2> del, T1 obj1, T2 obj2, long ticks)
        {
            UnsafeAsyncInvoke(del, obj1, obj2, ticks);
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// DynamicInvoke hands subscriber exceptions back wrapped, and they are only logged here,
        /// so one failing subscriber cannot stop the others.
        /// </summary>
        private static void DynamicInvoke(Delegate del, params object[] args)
        {
            try
            {
                del.DynamicInvoke(args);
            }
            catch (Exception e)
            {
                Logger.LogException(e);
            }
        }

        /// <summary>
        /// A null delegate means there are no subscribers, so nothing is queued. All subscribers
        /// share one args array and are queued independently, so no order between them is kept.
        /// </summary>
        private static void UnsafeAsyncInvoke(Delegate del, params object[] args)
        {
            if (del == null)
            {
                return;
            }

            var dynamicInvokeDelegate = new DynamicInvokeDelegate(DynamicInvoke);
            foreach (var @delegate in del.GetInvocationList())
            {
                dynamicInvokeDelegate.BeginInvoke(@delegate, args, null, null);
            }
        }

        #endregion Private Methods
    }
}
