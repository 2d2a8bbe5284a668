/*
 * Passes errors on to subscribers. Each Distribute method copies its event's current delegate into
 * a local and invokes it only when that local is not null, so a call with no handlers does
 * nothing.
 */
using System;
using Galrotro.Base.Contracts;
using Galrotro.Core.Contracts;
using Galrotro.Data;

namespace Galrotro.BusinessLogic
{
    [CLSCompliant(false)]
    internal sealed class MessageDistributor : IMessageDistributor
    {
        public event Action<Exception> ReportError;
        public event Action<MessageID, string> ReportErrorMessage;

        public void DistributeError(Exception exception)
        {
            // Reading the event into a local first means that an unsubscribe between the null
            // check and the call cannot leave a null delegate to invoke.
            Action<Exception> handler = ReportError;
            if (handler != null)
                handler(exception);
        }

        public void DistributeReportError(MessageID messageId, string insert)
        {
            Action<MessageID, string> handler = ReportErrorMessage;
            if (handler != null)
                handler(messageId, insert);
        }
    }
}
