/*
 * Handles the ReadUpdatedDeviceInfo event by asking the shared service manager to update
 * everything that depends on the device information.
 */
using Galrotro.Data;
using Galrotro.LogEngine;

namespace QUALALIA.ApplicationHost.Impl
{
    internal class DeviceInfoChangedEventHandler : Module3EventHandler
    {
        public DeviceInfoChangedEventHandler(ServiceManager serviceManager)
            : base(EventType.ReadUpdatedDeviceInfo, serviceManager)
        {

        }

        public override void HandleEvent(EventData eventData, Tracer tracer)
        {
            ServiceManager.UpdateDeviceDependencies();
        }
    }
}
