using System;

namespace MbnHelper
{
    /// <summary>
    /// Supports asynchronous invocation of any multicast delegate.
    /// </summary>
    internal static class MbnDelegateHandler
    {

        #region Definations

        /// <summary>
        /// Wraps Delegate.DynamicInvoke in a delegate type so it can be queued with BeginInvoke.
        /// </summary>
        private delegate void DynamicInvokeDelegate(Delegate del, object[] args);

        #endregion

        #region Public Methods

        /// <summary>
        /// Asynchronous Invoke a delegate
        /// </summary>
        /// <param name="del">Delegate to asynchronous invoke</param>
        /// <param name="sender">Generic Supporter</param>
        /// <param name="args">Event arguments</param>
        internal static void AsyncInvoke(EventHandler del, object sender, EventArgs args)
        {
            UnsafeAsyncInvoke(del, new object[] { sender, args });
        }

        /// <summary>
        /// Asynchronous Invoke a delegate
        /// </summary>
        /// <typeparam name="T">Generic delegate argument</typeparam>
        /// <param name="del">Delegate to asynchronous invoke</param>
        /// <param name="obj">Generic Supporter</param>
        internal static void AsyncInvoke<T>(Action<T> del, T obj)
        {
            UnsafeAsyncInvoke(del, new object[] { obj });
        }

        #endregion

        #region Private methods
        
        private static void DynamicInvoke(Delegate del, params object[] args)
        {
            del.DynamicInvoke(args);
        }

        /// <summary>
        /// Each subscriber in a multicast delegate is queued on its own, so one slow or throwing
        /// handler does not hold up the others and calls can run in any order.
        /// </summary>
        private static void UnsafeAsyncInvoke(Delegate del, params object[] args)
        {
            // No subscribers means nothing to do.
            if (del == null) return;
            DynamicInvokeDelegate dynamicInvokeDelegate = new DynamicInvokeDelegate(DynamicInvoke);
            Delegate[] delegateList = del.GetInvocationList();
            foreach(Delegate eventHandle in delegateList)
            {
                // No callback or EndInvoke is used, so the caller never waits and exceptions
                // thrown by a handler are not seen here.
                dynamicInvokeDelegate.BeginInvoke(eventHandle, args, null, null);
            }
        }

        #endregion
    }
}
