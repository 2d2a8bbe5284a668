/*
 * On the SIM-activation-required event, suspends and then immediately resumes the service
 * manager's M3 polling; the event data is not used.
 */
using Galrotro.Data;
using Galrotro.LogEngine;

namespace QUALALIA.ApplicationHost.Impl
{
    class SimActivationRequiredEventHandler : Module3EventHandler
    {
        public SimActivationRequiredEventHandler(ServiceManager serviceManager)
            : base(EventType.SimActivationRequired, serviceManager)
        {
        }

        public override void HandleEvent(EventData eventData, Tracer tracer)
        {
            ServiceManager.SuspendM3Poll();
            ServiceManager.ResumeM3Poll();
        }
    }
}
