/*
 * Handles the device-info-check-ready event by having the service manager update device
 * dependencies; the event data and tracer are not used.
 */
using Galrotro.Data;
using Galrotro.LogEngine;

namespace QUALALIA.ApplicationHost.Impl
{
	internal class DeviveInfoCheckReadyEventHandler : Module3EventHandler
	{
        public DeviveInfoCheckReadyEventHandler(ServiceManager serviceManager)
            : base(EventType.DeviceInfoCheckReady, serviceManager)
        {
        }

        public override void HandleEvent(EventData eventData, Tracer tracer)
        {
            ServiceManager.UpdateDeviceDependencies();
        }
	}
}
