/*
 * Handles the InteractiveAuthenticationNeeded event. When the user dialogs'
 * InteractiveAuthentRequired check returns true, it signals InteractiveAuthenticationCompleted to
 * the module interface and stops. Otherwise it abandons the attempt: it enters and then steps down
 * the ABC suspend mode, removes the connecting progress bar, disconnects the preferred radio
 * service and clears its pending call.
 */
using Galrotro.Contracts.Model;
using Galrotro.Contracts.Common;
using Galrotro.Data;
using Galrotro.LogEngine;
using Galrotro.BusinessLogic;

namespace QUALALIA.ApplicationHost.Impl
{
    class InteractiveAuthenticationNeededEventHandler : Module3EventHandler
    {
        public InteractiveAuthenticationNeededEventHandler(ServiceManager serviceManager)
            : base(EventType.InteractiveAuthenticationNeeded, serviceManager)
        {
        }

        public override void HandleEvent(EventData eventData, Tracer tracer)
        {
            if (this.ServiceManager.Userdialogs.InteractiveAuthentRequired())
            {
                ((IMobileConnectionServices)this.ServiceManager.Module3Interface).Signal(OpCode.InteractiveAuthenticationCompleted, 0L);
                return;
            }

            BusinessLogic.AbcSuspendMode = true;
            BusinessLogic.StepDownAbcSuspendMode();

            //in order to remove waiting dialog
            this.ServiceManager.Progressbar.RemoveProgressbar(ProgressbarType.Connecting);

            int preferred = this.ServiceManager.PreferredServiceIndex;
            // The cast requires the preferred service to be a RadioService.
            RadioService rs = (RadioService)this.ServiceManager[preferred];
            rs.Do_Disconnect();
            rs.ConnectCallPending = false;
        }
    }
}
