using System;

namespace Galrotro.NtServiceMessaging
{
    /// <summary>
    /// Notification from a client process to the service that the process has started or
    /// terminated
    /// </summary>
    public class GeneralProcessNotification : BaseProcessMessage
    {
        private const string clientProcessStarted = "S";
        private const string clientProcessTerminated = "P";

        /// <summary>
        /// General notification type
        /// </summary>
        public NotificationType Type { get; private set; }

        /// <summary>
        /// Types of general notifications
        /// </summary>
        public enum NotificationType
        {
            /// <summary>
            /// Some error
            /// </summary>
            Unknown,

            /// <summary>
            /// The client process has started
            /// </summary>
            ClientProcessStarted,

            /// <summary>
            /// The client process is terminating
            /// </summary>
            ClientProcessTerminated
        }

        /// <summary>
        /// Export value of this object
        /// </summary>
        /// <param name="exported">exported value</param>
        /// <returns>successfulness of the operation</returns>
        protected override bool ExportValue(out string exported)
        {
            switch (Type)
            {
                case NotificationType.ClientProcessStarted:
                    exported = clientProcessStarted;
                    break;
                case NotificationType.ClientProcessTerminated:
                    exported = clientProcessTerminated;
                    break;
                default:
                    exported = null;
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Import string to this object
        /// </summary>
        /// <param name="imported">imported string</param>
        /// <returns>successfulness of the operation</returns>
        protected override bool ImportValue(string imported)
        {
            switch (imported)
            {
                case clientProcessStarted:
                    Type = NotificationType.ClientProcessStarted;
                    break;
                case clientProcessTerminated:
                    Type = NotificationType.ClientProcessTerminated;
                    break;
                default:
                    Type = NotificationType.Unknown;
                    return false;
            }

            return true;
        }

        public GeneralProcessNotification(NotificationType notificationType)
        {
            Type = notificationType;
        }
    }
}
