using System;
using Galrotro.LogEngine;
using System.Threading;

namespace Galrotro.Api {

	/// <summary>
	/// Provides a way for a thread to callback to an application.
	/// </summary>
	public sealed class CallbackHandler : MarshalByRefObject, IDisposable {
		/// <summary>
		/// Static, so every CallbackHandler instance publishes to the same set of listeners.
		/// </summary>
		private static MessageEventHandler _listeners;

		/// <summary>
		/// Adds a listener to event messages.
		/// </summary>
		public static event MessageEventHandler MessageEventHandler {
			add {
				MessageEventHandler head = _listeners;
				MessageEventHandler oldHead;
				do {
					oldHead = head;
					MessageEventHandler newHead = (MessageEventHandler)System.Delegate.Combine(oldHead, value);
					// The add and remove accessors swap in a new combined delegate only if no
					// other thread changed _listeners since it was read; otherwise they retry with
					// the value they found.
					head = Interlocked.CompareExchange(ref _listeners, newHead, oldHead);
				} while (head != oldHead);
			}
			remove {
				MessageEventHandler head = _listeners;
				MessageEventHandler oldHead;
				do {
					oldHead = head;
					MessageEventHandler newHead = (MessageEventHandler)System.Delegate.Remove(oldHead, value);
					head = Interlocked.CompareExchange(ref _listeners, newHead, oldHead);
				} while (head != oldHead);
			}
		}

		public CallbackHandler() {}

		/// <summary>
		/// Cleans up resources initialized by this class.
		/// </summary>
		public void Dispose() {
			using (new Tracer()) {
				GC.SuppressFinalize(this);
			}
		}

		/// <summary>
		/// Queues a message on the CallbackHandler, shipping it off to interested parties.
		/// </summary>
		public void Publish(CallbackEventArgs message) {
			using (Tracer tracer = new Tracer(message)) {
					try	{
						// Only queue the message if someone is listening.
						if( _listeners != null ) {
							// Delivery is asynchronous, so Publish returns before any listener
							// runs.
							ThreadPool.QueueUserWorkItem(
								new WaitCallback(
								delegate { PublishMessage(message); }));
						} else {
							tracer.WriteTraceLine( "No listener!" );
						}
					}
					catch(Exception e) {
						tracer.WriteErrorLine(e);
					}
			}
		}

		public override string ToString() {
			if( _listeners == null ) {
				return "CallbackHandler: no listeners";
			} else {
				return "CallbackHandler: listeners!";
			}
		}

		[System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.LinkDemand, Flags=System.Security.Permissions.SecurityPermissionFlag.Infrastructure)]
		public override System.Object InitializeLifetimeService() {
			// Returning null gives the remoted object no lease, so it never expires.
			return null;
		}

		/// <summary>
		/// Should only be called by a thread pool thread, from <see cref="Publish"/>.
		/// </summary>
		/// <param name="message">The message to publish.</param>
		private void PublishMessage( CallbackEventArgs message ) {
			using (Tracer tracer = new Tracer(message)) {
				try {
					// Runs on a pool thread. _listeners is read again here, so listeners added or
					// removed after Publish queued the work apply. If none are left, the call
					// fails and the exception is logged.
					_listeners( this, message );
				} catch( Exception e ) {
					tracer.WriteErrorLine(e);
				}
			}
		}
	}
}
