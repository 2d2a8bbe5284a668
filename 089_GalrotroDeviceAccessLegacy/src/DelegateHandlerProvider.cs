/*
 * Routes asynchronous and synchronous delegate invocations through one shared handler held in
 * Handler. Each method passes its delegate and arguments to that handler unchanged, so Handler
 * must be assigned before any call.
 */
namespace Galrotro.DeviceAccess.Legacy
    {
    #region using directives

    using System;

    using Galrotro.Base.Contracts;

    #endregion

    internal static class DelegateHandlerProvider
        {
        /// <summary>
        /// Shared by all callers. While it is null, every forwarding method below throws
        /// NullReferenceException.
        /// </summary>
        internal static IL0DelegateHandler Handler { get; set; }

        internal static void AsyncInvoke<TEventArgs>(EventHandler<TEventArgs> del, object sender, TEventArgs args) 
            where TEventArgs : EventArgs
            {
            Handler.AsyncInvoke(del, sender, args);
            }

        internal static void AsyncInvoke(Galrotro.Base.Contracts.Action del)
            {
            Handler.AsyncInvoke(del);
            }

        internal static void AsyncInvoke<T>(System.Action<T> del, T obj)
            {
            Handler.AsyncInvoke(del, obj);
            } 

        internal static void AsyncInvoke<T1, T2, T3>(Galrotro.Base.Contracts.Action<T1, T2, T3> del, T1 obj1, T2 obj2, T3 obj3)
            {
            Handler.AsyncInvoke(del, obj1, obj2, obj3);
            }       

        /// <summary>
        /// Unlike the AsyncInvoke overloads, this forwards to the handler's synchronous path.
        /// </summary>
        internal static void SyncInvoke<T>(System.Action<T> del, T obj)
            {
            Handler.SyncInvoke(del, obj);
            }
        }
    }
