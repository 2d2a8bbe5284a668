using System;
using Galrotro.Gui.Interfaces.Common;

namespace Galrotro.Model.Status
{
    /// <summary>
    /// Processes messaging objects and reports each one through MessagingObjectProcessed.
    /// </summary>
    public interface IMessagingProcessor
    {
        event Action<IMessagingObject> MessagingObjectProcessed;
        void ProcessMessagingObject(IMessagingObject messagingObject);
    }
}
