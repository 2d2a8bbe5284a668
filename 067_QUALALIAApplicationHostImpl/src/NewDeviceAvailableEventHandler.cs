/*
 * Reacts to the new-device-available event by telling the service manager a new device exists. The
 * event data and tracer are not used.
 */
using Galrotro.Data;
using Galrotro.LogEngine;


namespace QUALALIA.ApplicationHost.Impl
{
    internal class NewDeviceAvailableEventHandler : Module3EventHandler
    {
        public NewDeviceAvailableEventHandler(ServiceManager serviceManager)
            : base(EventType.BSE_NewDeviceAvaiable, serviceManager)
        {
        }

        public override void HandleEvent(EventData eventData, Tracer tracer)
        {
            this.ServiceManager.NewDeviceAvailable();
        }
    }
}
