using System;
using System.Collections.Generic;
using Galrotro.Api;

namespace Galrotro.Data
{
    /// <summary>
    /// T must derive from CallbackEventArgs.
    /// </summary>
    public class CallbackHandler<T> where T:CallbackEventArgs //restict Parameter to combine logging via base calls
    {
	    private List<Guid> handlerRefs = null;
        private List<Callback> requestHandlerRefs = null;
        private object callbackListLock = null;

        #region Callback class
		/// <summary>
		/// Pairs a handler delegate with a caller label.
		/// </summary>
		private class Callback
		{
            // Private contructor to forces use of overloaded constructo
            private Callback()
            {
            }
            
            // Overloaded constructor
            public Callback(EventHandler<T> method, string caller)
			{
				this.method = method;
                this.caller = caller;
			}

			EventHandler<T> method;

			public void Fire(object sender, T eventArgs)
			{
                // Invokes the stored delegate directly; a null delegate throws
                // NullReferenceException.
                this.method(sender, eventArgs);
			}

            string caller = null;

            public string Caller
            {
                get
                {
                    return caller;
                }
            }
		}
        #endregion

        #region Callback List
        /// <summary>
        /// Callback list with its own lock, separate from the locks of the outer class.
        /// </summary>
        private class CallbackList
        {
            public CallbackList()
            {
                this.callbackList = new List<Callback>();
                this.callbackListLock = new object();
            }

            // List of callbacks
            private List<Callback> callbackList = null;

            // Lock for synchronizing list access
            private object callbackListLock = null;
            /// <summary>
            /// Add a callback to the queue 
            /// </summary>
            /// <param name="callback">Delegate containing the callback</param>
            public void Add(Callback callback)
            {
                System.Threading.Monitor.Enter(this.callbackListLock);
                this.callbackList.Add(callback);
                System.Threading.Monitor.Exit(this.callbackListLock);
            }
            /// <summary>
            /// Raise all events in the list
            /// </summary>
            public void Fire(object sender, T eventArgs)
            {
                // Handlers run on a snapshot taken under the lock, so a handler may add callbacks
                // without deadlocking or changing the list during enumeration. An exception in one
                // handler stops the handlers after it.
                List<Callback> tempCopyList = new List<Callback>();

                System.Threading.Monitor.Enter(this.callbackListLock);
                tempCopyList.AddRange(this.callbackList);
                System.Threading.Monitor.Exit(this.callbackListLock);
                   
                foreach (Callback callback in tempCopyList)
                {
                    callback.Fire(sender, eventArgs);
                }
            }
        }
        #endregion

        /// <summary>
        /// A list of one or more methods that are called 
        /// when a broadcast notification occurs.
        /// </summary>
        public event EventHandler<T> BroadcastNotification;


        public event EventHandler<T> ReplyNotification;

		/// <summary>
		/// Constructor
		/// </summary>
        public CallbackHandler()
        {
            // broadcastListLock is not created here; it is created on the first
            // AddBroadcastHandler.
            this.callbackListLock = new object();
            this.handlerRefs = new List<Guid>();
            this.requestHandlerRefs = new List<Callback>();
        }

        private CallbackList notificationList = null;

        // Lock for synchronizing list access
        private object broadcastListLock = null;

		/// <summary>
		/// Add a callback handler for asynchronous notifications
		/// </summary>
        /// <param name="id">ID of the caller wanting to receive notifications</param>
        /// <param name="caller">Identifies where this was called from.</param>
        /// <param name="eventHandler">Name of delegate which handles the events</param>
        public void AddBroadcastHandler(Guid id, string caller, EventHandler<T> eventHandler)
		{

            // Guid.Empty is rejected; any other id is accepted but not stored.
            if (id == Guid.Empty)
            {
                throw new Exception("Invalid handler");
            }

            if (this.broadcastListLock == null)
            {
                this.broadcastListLock = new object();
            }

			System.Threading.Monitor.Enter(this.broadcastListLock);
			// Add to the broadcast handler list
			if (this.notificationList == null)
			{
                // Create the notification list if not set.
				this.notificationList = new CallbackList(); 
			}				

			// Add callback handle to notification list
            this.notificationList.Add(new Callback(eventHandler, caller));
			System.Threading.Monitor.Exit(this.broadcastListLock);
		}

        /// <summary>
        /// Add a callback handler for thread pool reply notifications.
        /// </summary>
        /// <param name="id">ID of the caller wanting to receive notifications</param>
        /// <param name="caller">Identifies where this was called from.</param>
        /// <param name="eventHandler">Name of delegate which handles the events</param>
        public void AddReplyHandler(Guid id, string caller, EventHandler<T> eventHandler)
        {

            if (id == Guid.Empty)
            {
                throw new Exception("Invalid handler");
            }

            if (this.callbackListLock == null)
            {
                this.callbackListLock = new object();
            }

            System.Threading.Monitor.Enter(this.callbackListLock);
            // Add to the broadcast handler list
            if (this.requestHandlerRefs == null)
            {
                // Recreate the refs list if it was null - this shouldn't ever happen, but
                // could cause a crash if it were to.
                this.requestHandlerRefs = new List<Callback>();
            }

            // Add callback handle to list
            this.requestHandlerRefs.Add(new Callback(eventHandler, caller));
            System.Threading.Monitor.Exit(this.callbackListLock);
        }

        /// <summary>
        /// Remove callback handler by id.
        /// </summary>
        /// <param name="id">Guid created by caller for identification</param>
        public void RemoveBroadcastHandler(Guid id)
        {
            if (id == Guid.Empty)
            {
                throw new Exception("Invalid handler ID");
            }

            // Before any AddBroadcastHandler call the lock is null, and Monitor.Enter(null) throws
            // ArgumentNullException.
            System.Threading.Monitor.Enter(this.broadcastListLock);
            if (this.notificationList != null)
            {
            }
            System.Threading.Monitor.Exit(this.broadcastListLock);
        }

        /// <summary>
        /// Remove callback handler by id.
        /// </summary>
        /// <param name="id">Guid created by caller for identification</param>
        public void RemoveReplyHandler( Guid id )
        {
            if ( id == Guid.Empty )
            {
                throw new Exception( "Invalid handler ID" );
            }

            System.Threading.Monitor.Enter( this.callbackListLock );
            if ( this.handlerRefs != null )
            {
            }
            System.Threading.Monitor.Exit( this.callbackListLock );
        }

		/// <summary>
        /// Raise a notification if this has been previously requested
		/// </summary>
        /// <param name="eventArgs">Variable containing the returned data if required</param>
        public void OnBroadcastNotification(T eventArgs)
		{
			// Fire broadcast handler
            if (this.notificationList != null)
            {                
                // Runs synchronously on the caller's thread. If no broadcast handler was ever
                // added, nothing happens.
                this.notificationList.Fire(this, eventArgs);
            }
		}

        /// <summary>
        /// Raise a reply notification if this has been previously requested.
        /// </summary>
        /// <param name="eventArgs">Variable containing the returned data if required</param>
        public void OnReplyNotification( T eventArgs )
        {
            // Raises the ReplyNotification event, then the handlers added through AddReplyHandler.
            if ( this.ReplyNotification != null )
            {
                this.ReplyNotification( this, eventArgs );
            }

            List<Callback> tempCopyList = new List<Callback>();
            System.Threading.Monitor.Enter( this.callbackListLock );
            if ( this.requestHandlerRefs != null )
            {
                tempCopyList.AddRange( this.requestHandlerRefs );
            }
            System.Threading.Monitor.Exit( this.callbackListLock );

            foreach ( Callback callback in tempCopyList )
            {
                callback.Fire( this, eventArgs );
            }
        }
	}
}
