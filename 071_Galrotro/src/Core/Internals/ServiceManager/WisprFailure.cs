/*
 * A WISPr result describing a failure: the failure type, plus an optional HTTP response code,
 * message body and exception, formatted for logging.
 */
using System;
using System.Text;

using Galrotro.Core.Contracts;

namespace Galrotro.Core.Internals.ServiceManager
{
    // ------------------------------------------
    internal class WisprFailure : WisprResult
    { 
        public WisprFailureType type;
        public string messageBody = String.Empty;
        /// <summary>
        /// -1 means no response code was recorded, and ToString omits it.
        /// </summary>
        public int responseCode = -1;
        /// <summary>
        /// Optional; when set, its full text is appended on its own line by ToString.
        /// </summary>
        public Exception exception;

        // -----------------------------------------------------
        public override string ToString()
        {
            // The type is always printed; the response code is printed only when it is not -1, the
            // message body only when it is not empty, and the exception only when it is set.
            StringBuilder sb = new StringBuilder(128);
            sb.Append("WisprFailure => WisprFailureTyp = ").Append(type).Append(";");
            if (responseCode != -1)
            {
                sb.Append(" responseCode = ").Append(responseCode.ToString());
            }
            if (!String.IsNullOrEmpty(messageBody))
            {
                sb.Append("messageBody = ").Append(messageBody).AppendLine(";");
            }
            if (exception != null)
            {
                sb.AppendLine(exception.ToString());
            }
            return sb.ToString();
        }
    }
}
