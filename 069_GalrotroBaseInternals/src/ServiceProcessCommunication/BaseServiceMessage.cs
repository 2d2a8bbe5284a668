using System;
using System.Collections.Generic;
using Galrotro.LogEngine;

namespace Galrotro.Base.Internals.ServiceProcessCommunication
{
    /// <summary>
    /// Represents a generic ESO service notification.
    /// </summary>
    internal abstract class BaseServiceMessage
    {
        /// <summary>
        /// Unlike process messages, service notifications carry no process id prefix:
        /// "HEADER:value;HEADER:value".
        /// </summary>
        private const char Semicolon = ';';
        private const char Colon = ':';
        private const string DeviceManagerNotificationHeader = "DMSN";
        private const string ConflictManagerNotificationHeader = "CMSN";
        private const string RoutingManagerNotificationHeader = "RMSN";

        #region Methods

        /// <summary>
        /// Prepares a collection of messages for export.
        /// </summary>
        /// <param name="messages">The list of messages to export.</param>
        /// <param name="exported">When this method returns, contains the exported string value if the method succeeded, or null if the method failed.</param>
        /// <returns>True in case of success; false otherwise.</returns>
        public static bool Export(List<BaseServiceMessage> messages, out string exported)
        {
            // A null or empty list fails; messages that fail to export are skipped, and success
            // means at least one was exported.
            exported = null;

            if (messages == null || messages.Count < 1)
            {
                return false;
            }

            var first = true;
            var success = false;

            foreach (var message in messages)
            {
                string currentExported;
                var currentSuccess = message.Export(out currentExported);
                if (!currentSuccess)
                {
                    continue;
                }

                success = true;

                if (first)
                {
                    exported = currentExported;
                    first = false;
                }
                else
                {
                    exported = string.Format("{0}{1}{2}", exported, Semicolon.ToString(), currentExported);
                }
            }

            return success;
        }

        /// <summary>
        /// Parses a string value containing a serie of ESO service notifications.
        /// </summary>
        /// <param name="imported">The string value to parse.</param>
        /// <param name="messages">When this method returns, contains the list of parsed notifications if the method succeeded, or null if the method failed.</param>
        /// <returns>True in case of success; false otherwise.</returns>
        public static bool Import(string imported, out List<BaseServiceMessage> messages)
        {
            messages = null;
            if (imported == null)
            {
                return false;
            }

            var value = imported;
            // Every segment, including the first, is treated as a message, since there is no
            // leading id.
            var splits = value.Split( new[] { Semicolon } );
            var first = true;
            var success = false;

            foreach (var currentSplit in splits)
            {
                var currentSplits = currentSplit.Split( new[] { Colon } );
                if (currentSplits.Length != 2)
                {
                    // Segments without exactly one colon are skipped instead of failing the whole
                    // import.
                    continue;
                }

                var currentHeader = currentSplits[0];
                BaseServiceMessage currentMessage;
                switch (currentHeader)
                {
                    case DeviceManagerNotificationHeader:
                        currentMessage = new DeviceManagerServiceNotification(DeviceManagerServiceNotification.NotificationType.Unknown, null);
                        break;

                    case ConflictManagerNotificationHeader:
                        currentMessage = new ConflictManagerServiceNotification(ConflictManagerServiceNotification.NotificationType.Unknown);
                        break;

                    case RoutingManagerNotificationHeader:
                        currentMessage = new RoutingManagerServiceNotification(RoutingManagerServiceNotification.NotificationType.Unknown, null);
                        break;

                    default:
                        // An unrecognized header is skipped, not treated as an error.
                        continue;
                }

                var currentValue = currentSplits[1];
                var currentImported = currentMessage.ImportValue(currentValue);

                if (!currentImported)
                {
                    continue;
                }

                success = true;

                // try initialization for return if not initialized before
                if (first)
                {
                    messages = new List<BaseServiceMessage>();
                    first = false;
                }

                messages.Add(currentMessage);
            }

            return success;
        }

        /// <summary>
        /// Prepares this process notification for export.
        /// </summary>
        /// <param name="exported">When this method returns, contains the exported string value if the method succeeded, or null if the method failed.</param>
        /// <returns>True in case of success; false otherwise.</returns>
        public bool Export(out string exported)
        {
            exported = null;
            string body;
            var success = ExportValue(out body);
            if (!success)
            {
                return false;
            }

            string header;
            // The header depends on the runtime type. A new notification subclass needs a branch
            // here and a case in Import.
            if (this is DeviceManagerServiceNotification)
            {
                header = DeviceManagerNotificationHeader;
            }
            else if (this is ConflictManagerServiceNotification)
            {
                header = ConflictManagerNotificationHeader;
            }
            else if (this is RoutingManagerServiceNotification)
            {
                header = RoutingManagerNotificationHeader;
            }
            else
            {
                return false;
            }

            exported = string.Format("{0}{1}{2}", header, Colon.ToString(), body);
            return true;
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Prepares the notification-specific part of this process message for export.
        /// </summary>
        /// <param name="exported">When this method returns, contains the exported string value if the method succeeded, or null if the method failed.</param>
        /// <returns>True in case of success; false otherwise.</returns>
        protected abstract bool ExportValue(out string exported);

        /// <summary>
        /// Prepares the notification-specific part of this process message for import. 
        /// </summary>
        /// <param name="imported">The string value to parse.</param>
        /// <returns>True in case of success; false otherwise.</returns>
        protected abstract bool ImportValue(string imported);

        #endregion
    }
}
