using System;
using System.Linq;
using Galrotro.Base.Contracts;
using Galrotro.Data;

namespace Galrotro.Core.Contracts
{
    /// <summary>
    /// Distributes errors and other messages from shortcut contracts to GUI.
    /// The user G level link reports messages to the service; the service distributes the messages
    /// to registered user G level assemblies via this delegate like interface.
    /// </summary>
    public interface IMessageDistributor
    {
        /// <summary>
        /// multicast delegate to be instantiated by message distributor contract
        /// </summary>
        event System.Action<Exception> ReportError;

        /// <summary>
        /// multicast delegate to be instantiated by message distributor contract
        /// </summary>
        event System.Action<MessageID, string> ReportErrorMessage;

        /// <summary>
        /// only L2 level must let GUI handle the error. We do not support error handling on OS level
        /// </summary>
        void DistributeError(Exception exception);

        /// <summary>
        /// for any number of purposes a message content my be distributed via some module to another.
        /// Galrotro.Core.Contracts has no functional relation to any modules. Therefor generic MessageIDs must
        /// be defined in that file which is globally relevant.
        /// Communication over message IDs should always be in English language. String insert content (like "insert"
        /// argument here in the method) may be in local language.
        /// </summary>
        void DistributeReportError(MessageID messageId, string insert);
    }
} // Galrotro.Core.Contracts
