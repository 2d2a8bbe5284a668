using System;
using Base = Galrotro.Base.Contracts;

namespace Galrotro.DeviceAccess.Jalnetia
{
    /// <summary>
    /// Routes every listener invocation in this layer through one shared Handler, so all events
    /// reach listeners through the same synchronous dispatch.
    /// </summary>
    internal static class DelegateHandlerProvider
    {
        #region Properties

        ///<summary>
        /// Provides methods to execute delegates synchronously.
        ///</summary>
        internal static Galrotro.Base.Contracts.IL0DelegateHandler Handler { get; set; }

        #endregion Properties

        #region functions

        ///<summary>
        /// Invokes the delegates invocation list via Handler.
        ///</summary>
        /// <param name="del">
        /// The delegate (Action) to invoke.
        /// It may not have any parameters but its invocation list may has listeners.
        ///</param> 
        internal static void SyncInvoke(Action del)
        {
            // Handler must be assigned before any event is raised; if it is null, this line throws
            // a NullReferenceException.
            Handler.SyncInvoke(del);
        }

        ///<summary>
        /// Invokes the delegates invocation list via Handler
        /// and uses the delegates parameter to invoke each listener.
        ///</summary>
        /// <param name="del">
        /// The delegate (Action&lt;T&gt;) to invoke.
        /// It has one generic parameter, hover the invocation list may has listeners.
        ///</param>
        /// <param name="obj">
        /// The information which is passed via the delegate parameter to each listener.
        ///</param>
        /// <typeparam name="T">
        /// The type of the information passed (obj) via the delegate parameter to each listener.
        ///</typeparam> 
        internal static void SyncInvoke<T>(Action<T> del, T obj)
        {
            // The single argument is handed to Handler unchanged; how listeners are called and
            // what happens if one throws is decided by Handler.
            Handler.SyncInvoke<T>(del, obj);
        }

        ///<summary>
        /// Invokes the delegates invocation list via Handler
        /// and uses the delegates parameters to invoke each listener.
        ///</summary>
        /// <param name="del">
        /// The delegate (Action&lt;T1, T2&gt;) to invoke.
        /// It has two parameters, hover the invocation list may has listeners.
        ///</param>
        /// <param name="obj1">
        /// The information which is passed via the delegates first parameter to each listener.
        ///</param> 
        /// <param name="obj2">
        /// The information which is passed via the delegates second parameter to each listener.
        ///</param> 
        /// <typeparam name="T1">
        /// The type of the information passed (obj) via the delegates first parameter to each listener.
        ///</typeparam> 
        /// <typeparam name="T2">
        /// The type of the information passed (obj) via the delegates second parameter to each listener.
        ///</typeparam> 
        internal static void SyncInvoke<T1, T2>(Action<T1, T2> del, T1 obj1, T2 obj2)
        {
            // Used by the USSD wrapper with the response string and the request result; the
            // delegate may be null when no listener is attached.
            Handler.SyncInvoke<T1, T2>(del, obj1, obj2);
        }

        ///<summary>
        /// Invokes the delegates invocation list via Handler
        /// and uses the delegates parameters to invoke each listener.
        ///</summary>
        /// <param name="del">
        /// The delegate (Action&lt;T1, T2, T3&gt;) to invoke.
        /// It has three parameters, hover the invocation list may has listeners.
        ///</param>
        /// <param name="obj1">
        /// The information which is passed via the delegates first parameter to each listener.
        ///</param> 
        /// <param name="obj2">
        /// The information which is passed via the delegates second parameter to each listener.
        ///</param> 
        /// <param name="obj3">
        /// The information which is passed via the delegates third parameter to each listener.
        ///</param> 
        /// <typeparam name="T1">
        /// The type of the information passed (obj) via the delegates first parameter to each listener.
        ///</typeparam> 
        /// <typeparam name="T2">
        /// The type of the information passed (obj) via the delegates second parameter to each listener.
        ///</typeparam> 
        /// <typeparam name="T3">
        /// The type of the information passed (obj) via the delegates third parameter to each listener.
        ///</typeparam> 
        internal static void SyncInvoke<T1, T2, T3>(Action<T1, T2, T3> del, T1 obj1, T2 obj2, T3 obj3)
        {
            // Like the two-argument form, the arguments go to Handler in the same order the
            // delegate declares them.
            Handler.SyncInvoke<T1, T2, T3>(del, obj1, obj2, obj3);
        }

        ///<summary>
        /// Invokes the delegates invocation list via Handler without waiting for the listeners.
        ///</summary>
        internal static void AsyncInvoke(Action del)
        {
            Handler.AsyncInvoke(del);
        }

        ///<summary>
        /// Invokes the delegates invocation list via Handler without waiting for the listeners,
        /// passing obj to each listener.
        ///</summary>
        internal static void AsyncInvoke<T>(Action<T> del, T obj)
        {
            Handler.AsyncInvoke<T>(del, obj);
        }

        #endregion functions
    }
}
