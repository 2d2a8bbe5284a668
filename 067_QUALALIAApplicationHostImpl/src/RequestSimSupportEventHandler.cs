/*
 * Reacts to the UI request for SIM support by having the service manager's user dialogs show the
 * SIM support view. The event data and tracer are not used.
 */
using Galrotro.Data;
using Galrotro.LogEngine;

namespace QUALALIA.ApplicationHost.Impl
{
    class RequestSimSupportEventHandler : Module3EventHandler
    {
        public RequestSimSupportEventHandler(ServiceManager serviceManager)
            : base(EventType.UI_RequestSimSupport, serviceManager)
        {
        }

        public override void HandleEvent(EventData eventData, Tracer tracer)
        {
            this.ServiceManager.Userdialogs.ShowSimSupport();
        }
    }
}
