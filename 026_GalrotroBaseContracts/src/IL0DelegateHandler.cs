using System;


namespace Galrotro.Base.Contracts
{
	/// <summary>
	/// An object offering thread independent notifications
	/// </summary>
	public interface IL0DelegateHandler
	{
		/// <summary>
		/// Notify with delegate, wait until finished
		/// </summary>
		/// <typeparam name="TEventArgs">EventArgs class</typeparam>
		/// <param name="del">The method delegate to call</param>
		/// <param name="sender">The object who sends the message</param>
		/// <param name="args">The arguments</param>
		void SyncInvoke<TEventArgs>(EventHandler<TEventArgs> del, object sender, TEventArgs args) where TEventArgs : EventArgs;

		/// <summary>
		/// Notify with delegate, wait until finished
		/// </summary>
		/// <param name="del">The method delegate to call</param>
		/// <param name="sender">The object who sends the message</param>
		/// <param name="args">The arguments</param>
		void SyncInvoke(EventHandler del, object sender, EventArgs args);

        /// <summary>
        /// Notify a delegate- like an EventHandler but without any parameter
        /// </summary>
        /// <param name="del">The method delegate to call</param>
        void SyncInvoke(Action del);

        /// <summary>
        /// Notify a delegate- like an EventHandler with one parameter
        /// </summary>
        /// <param name="del">The method delegate to call</param>
        /// <param name="obj">The parameter to be sent</param>
        void SyncInvoke<T>(Action<T> del, T obj);

        /// <summary>
        /// Notify a delegate- like an EventHandler with two parameters
        /// </summary>
        /// <param name="del">The method delegate to call</param>
        /// <param name="obj1">The first parameter to be sent</param>
        /// <param name="obj2">The second parameter to be sent</param>
        void SyncInvoke<T1, T2>(Action<T1, T2> del, T1 obj1, T2 obj2);

        /// <summary>
        /// Notify a delegate- like an EventHandler with three parameters
        /// </summary>
        /// <param name="del">The method delegate to call</param>
        /// <param name="obj1">The first parameter to be sent</param>
        /// <param name="obj2">The second parameter to be sent</param>
        /// <param name="obj3">The third parameter to be sent</param>
        void SyncInvoke<T1, T2, T3>(Action<T1, T2, T3> del, T1 obj1, T2 obj2, T3 obj3);

		/// <summary>
		/// Notify with delegate - no waiting
		/// </summary>
		/// <typeparam name="TEventArgs">EventArgs class</typeparam>
		/// <param name="del">The method delegate to call</param>
		/// <param name="sender">The object who sends the message</param>
		/// <param name="args">The arguments</param>
		void AsyncInvoke<TEventArgs>(EventHandler<TEventArgs> del, object sender, TEventArgs args) where TEventArgs : EventArgs;

		/// <summary>
		/// Notify with delegate - no waiting
		/// </summary>
		/// <param name="del">The method delegate to call</param>
		/// <param name="sender">The object who sends the message</param>
		/// <param name="args">The arguments</param>
		void AsyncInvoke(EventHandler del, object sender, EventArgs args);

        /// <summary>
        /// Notify a delegate- like an EventHandler but without any parameter
        /// </summary>
        /// <param name="del">The method delegate to call</param>
        void AsyncInvoke(Action del);

        /// <summary>
        /// Notify a delegate- like an EventHandler with one parameter
        /// </summary>
        /// <param name="del">The method delegate to call</param>
        /// <param name="obj">The parameter to be sent</param>
        void AsyncInvoke<T>(Action<T> del, T obj);

        /// <summary>
        /// Notify a delegate- like an EventHandler with two parameters
        /// </summary>
        /// <param name="del">The method delegate to call</param>
        /// <param name="obj1">The first parameter to be sent</param>
        /// <param name="obj2">The second parameter to be sent</param>
        void AsyncInvoke<T1, T2>(Action<T1, T2> del, T1 obj1, T2 obj2);

        /// <summary>
        /// Notify a delegate- like an EventHandler with three parameters
        /// </summary>
        /// <param name="del">The method delegate to call</param>
        /// <param name="obj1">The first parameter to be sent</param>
        /// <param name="obj2">The second parameter to be sent</param>
        /// <param name="obj3">The third parameter to be sent</param>
        void AsyncInvoke<T1, T2, T3>(Action<T1, T2, T3> del, T1 obj1, T2 obj2, T3 obj3);
	}
}
