/*
 * Base class for event handlers that share a service manager; the event type passed in is not
 * stored, and subclasses implement HandleEvent.
 */
using Galrotro.Data;
using Galrotro.LogEngine;

namespace QUALALIA.ApplicationHost.Impl
{
	internal abstract class Module3EventHandler
	{
		public ServiceManager ServiceManager { get; private set; }

		protected Module3EventHandler(EventType handledEventType, ServiceManager serviceManager)
		{
		    ServiceManager = serviceManager;
		}

		public abstract void HandleEvent(EventData eventData, Tracer tracer);
	}
}
