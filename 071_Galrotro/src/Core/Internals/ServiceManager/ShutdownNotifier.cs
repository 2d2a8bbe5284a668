/*
 * Relays a shutdown or system-shutdown notice to subscribers of ShutdownOrSystemShutdown through
 * the delegate handler's AsyncInvoke. LinkToObjects must supply a handler before
 * OnShutdownOrSystemShutdown is called, because the field starts null.
 */
using System;
using System.Diagnostics;
using Galrotro.Base.Contracts;
using Galrotro.Core.Contracts;
using Galrotro.LogEngine;

namespace Galrotro.Core.Internals.ServiceManager
{
    internal class ShutdownNotifier : IL2ShutdownNotifier
    {
        private readonly Logger logger;

        internal ShutdownNotifier()
        {
            logger = LoggerProvider.GetKnownLogger(KnownLoggerType.Device);
            delegateHandler = null;
        }

        /// <summary>
        /// Rejects null, so after a successful call the handler is always set.
        /// </summary>
        internal void LinkToObjects(IL0DelegateHandler delegateHandler)
        {
            if (delegateHandler == null)
            {
                throw new ArgumentNullException("delegateHandler");
            }
            this.delegateHandler = delegateHandler;
        }
            
        private IL0DelegateHandler delegateHandler;

        internal event Galrotro.Base.Contracts.Action ShutdownOrSystemShutdown;

        public void OnShutdownOrSystemShutdown()
        {
            logger.Log(TraceLevel.Info, "ShutdownNotifier.OnShutdownOrSystemShutdown");
            delegateHandler.AsyncInvoke(ShutdownOrSystemShutdown);
        }
    }
}
