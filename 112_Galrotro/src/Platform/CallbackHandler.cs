/*
 * Fans CallbackEventArgs messages out to subscribers of a static event, dispatching each one on a
 * thread-pool worker so that Publish returns without waiting for listeners. Because the event is
 * static, every instance shares the same subscriber list. The class derives from
 * MarshalByRefObject and returns a null lifetime service, so a remoting proxy to it is not ended
 * by lease expiry.
 */
using System;
using System.Threading;
using Galrotro.Api;
using Galrotro.LogEngine;

namespace Galrotro.Platform
{
    /// <summary>
    /// CallbackHandler.
    /// </summary>
    [System.CLSCompliant(false)]
    public sealed class CallbackHandler : MarshalByRefObject, IDisposable
    {
        /// <summary>
        /// CallbackHandler
        /// </summary>
        public CallbackHandler()
        {
        }

        /// <summary>
        /// MessageEventHandler.
        /// </summary>
        public static event MessageEventHandler MessageEventHandler;

        /// <summary>
        /// Dispose.
        /// </summary>
        public void Dispose()
        {
            using (new Tracer())
            {
                GC.SuppressFinalize(this);
            }
        }

        /// <summary>
        /// Publish.
        /// </summary>
        /// <param name="message">Message.</param>
        public void Publish(CallbackEventArgs message)
        {
            // Disposed in the finally block; the queued work item creates its own Tracer instead
            // of using this one.
            Tracer myLogger = new Tracer(message);
            try
            {
                // Without listeners the message is dropped and only traced; nothing is queued.
                if (MessageEventHandler != null)
                {
                    // Because the work is queued, listener exceptions and delays never reach the
                    // caller, and successive messages may be delivered in any order.
                    ThreadPool.QueueUserWorkItem((param) =>
                    {
                        this.PublishMessage(message);
                    });
                }
                else
                {
                    myLogger.WriteTraceLine("No listener!");
                }
            }
            catch (Exception e)
            {
                myLogger.WriteErrorLine(e);
            }
            finally
            {
                if (myLogger != null)
                {
                    myLogger.Dispose();
                }
            }
        }

        /// <summary>
        /// ToString.
        /// </summary>
        /// <returns>String.</returns>
        public override string ToString()
        {
            if (MessageEventHandler == null)
            {
                return "CallbackHandler: no listeners";
            }
            else
            {
                return "CallbackHandler: listeners!";
            }
        }

        /// <summary>
        /// InitializeLifetimeService.
        /// </summary>
        /// <returns>Object.</returns>
        [System.Security.SecurityCritical]
        public override object InitializeLifetimeService()
        {
            // Returning null gives the object an infinite lease under .NET Remoting.
            return null;
        }

        /// <summary>
        /// PublishMessage.
        /// </summary>
        /// <param name="message">Message.</param>
        private void PublishMessage(CallbackEventArgs message)
        {
            using (Tracer myLogger = new Tracer(message))
            {
                try
                {
                    // Invokes the subscribers in turn; an exception from one stops the remaining
                    // ones and is only logged.
                    MessageEventHandler(this, message);
                }
                catch (Exception e)
                {
                    myLogger.WriteErrorLine(e);
                }
            }
        }
    }
}
