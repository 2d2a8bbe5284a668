/*
 * On the resume-automatic-processed event, clears the service manager's SuspendAfterHibernate flag
 * if it is set and traces the change; if it is already clear, nothing happens.
 */
using Galrotro.Data;
using Galrotro.LogEngine;

namespace QUALALIA.ApplicationHost.Impl
{
    class ResumeAutomaticProcessedEventHandler : Module3EventHandler
    {
        public ResumeAutomaticProcessedEventHandler(ServiceManager serviceManager)
			: base(EventType.ResumeAutomaticProcessed, serviceManager)
        {
        }

        public override void HandleEvent(EventData eventData, Tracer tracer)
        {
            if (ServiceManager.SuspendAfterHibernate)
            {
                tracer.WriteTraceLine("SuspendAfterHibernate switched off");
                ServiceManager.SuspendAfterHibernate = false;
            }
        }
    }
}
