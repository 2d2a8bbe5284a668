/*
 * One stage of the messaging processor chain. Objects without content pass through unchanged;
 * otherwise a new content-only object is forwarded, with the core layer's special variables
 * substituted in its text.
 */
using Galrotro.Core.Contracts;
using Galrotro.Gui.Interfaces.Common;

namespace Galrotro.Model.Status
{
    internal class ReplaceSpecialVarsProcessor : MessagingProcessorBase, IMessagingProcessor
    {
        private readonly IL2CoreGuiSeparation coreGuiSeparation;

        internal ReplaceSpecialVarsProcessor(IL2CoreGuiSeparation coreGuiSeparation)
        {
            this.coreGuiSeparation = coreGuiSeparation;
        }

        public void ProcessMessagingObject(IMessagingObject messagingObject)
        {
            if (!messagingObject.HasContent)
            {
                InvokeMessagingObjectProcessed(messagingObject);
                return;
            }

            string specialAttributesCompletedContent = coreGuiSeparation.UtilitiesReplaceSpecialVars(messagingObject.Content);
            // The new object is built with isUri false, so any Uri on the incoming object is not
            // carried forward.
            var modifiedMessagingObject = new MessagingObject(false, specialAttributesCompletedContent);
            InvokeMessagingObjectProcessed(modifiedMessagingObject);
        }
    }
}
