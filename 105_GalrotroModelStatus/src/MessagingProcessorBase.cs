/*
 * Supplies the MessagingObjectProcessed event used by the messaging processors, which chain by
 * subscribing to one another's event. Derived classes raise it through
 * InvokeMessagingObjectProcessed.
 */
namespace Galrotro.Model.Status
{
    using System;

    using Galrotro.Gui.Interfaces.Common;

    public class MessagingProcessorBase
    {
        private event Action<IMessagingObject> messagingObjectProcessed;

        public event Action<IMessagingObject> MessagingObjectProcessed
        {
            add
            {
                this.messagingObjectProcessed += value;
            }

            remove
            {
                this.messagingObjectProcessed -= value;
            }
        }

        protected void InvokeMessagingObjectProcessed(IMessagingObject message)
        {
            // Copying the delegate first means a handler removed between the null check and the
            // call cannot leave a null to invoke.
            var processed = this.messagingObjectProcessed;
            if (processed != null)
            {
                processed(message);
            }
        }
    }
}
