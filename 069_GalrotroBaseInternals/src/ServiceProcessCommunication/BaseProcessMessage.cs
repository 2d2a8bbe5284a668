using System;
using System.Collections.Generic;
using Galrotro.LogEngine;

namespace Galrotro.Base.Internals.ServiceProcessCommunication
{
    /// <summary>
    /// Represents a generic ESO process message.
    /// </summary>
    internal abstract class BaseProcessMessage
    {
        /// <summary>
        /// The wire format is "processId;HEADER:value;HEADER:value". Semicolons separate messages
        /// and a colon separates the header from its value, so neither character may appear inside
        /// a value.
        /// </summary>
        private const char Semicolon = ';';
        private const char Colon = ':';
        private const string GeneralNotificationHeader = "GPN";
        private const string DeviceManagerCommandHeader = "DMPC";
        private const string ConflictManagerCommandHeader = "CMPC";
        private const string RoutingManagerCommandHeader = "RMPC";

        #region Methods

        /// <summary>
        /// Prepares a collection of messages for export.
        /// </summary>
        /// <param name="processId">The ID of the process which sends this collection of messages.</param>
        /// <param name="messages">The list of messages to export.</param>
        /// <param name="exported">When this method returns, contains the processed string value if the method succeeded, or null if the method failed.</param>
        /// <returns>True in case of success; false otherwise.</returns>
        public static bool Export(int processId, List<BaseProcessMessage> messages, out string exported)
        {
            exported = null;

            // A null or empty list fails with a null result. Messages that fail to export are
            // skipped, and the result succeeds if at least one exported.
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
                    // The process id prefix is written only once, before the first message that
                    // exports successfully.
                    exported = string.Format("{0}{1}{2}", processId.ToString(), Semicolon.ToString(), currentExported);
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
        /// Parses a string value containing a collection of ESO process messages.
        /// </summary>
        /// <param name="imported">The string value to parse.</param>
        /// <param name="processId">When this method returns, contains the ID of the process which sent the messages if the method succeeded, or 0 if the method failed.</param>
        /// <param name="messages">When this method returns, contains the list of parsed messages if the method succeeded, or null if the method failed.</param>
        /// <returns>True in case of success; false otherwise.</returns>
        public static bool Import(string imported, out int processId, out List<BaseProcessMessage> messages)
        {
            processId = 0;
            messages = null;

            if (imported == null)
            {
                return false;
            }

            var value = imported;
            var splits = value.Split( new[] { Semicolon } );
            var count = splits.Length;
            // At least a process id and one message segment are required; a bare id with no
            // messages fails.
            if (count < 2)
            {
                return false;
            }

            var processIdValue = splits[0];
            int parsedProcessId;
            var processIdImported = int.TryParse(processIdValue, out parsedProcessId);
            if (!processIdImported)
            {
                return false;
            }

            var first = true;
            var success = false;
            for (var i = 1; i < count; i++)
            {
                var currentSplit = splits[i];
                var currentSplits = currentSplit.Split( new[] { Colon } );
                // A segment with no colon, or with more than one, is silently skipped rather than
                // failing the whole import.
                if (currentSplits.Length != 2)
                {
                    continue;
                }

                var currentHeader = currentSplits[0];
                BaseProcessMessage message;
                switch (currentHeader)
                {
                    case GeneralNotificationHeader:
                        // A placeholder instance of the matching type is built with Unknown, and
                        // ImportValue then fills in its real fields.
                        message = new GeneralProcessNotification(GeneralProcessNotification.NotificationType.Unknown, null, null);
                        break;

                    case DeviceManagerCommandHeader:
                        message = new DeviceManagerProcessCommand(DeviceManagerProcessCommand.CommandType.Unknown, null);
                        break;

                    case ConflictManagerCommandHeader:
                        message = new ConflictManagerProcessCommand(ConflictManagerProcessCommand.CommandType.Unknown, null);
                        break;

                    case RoutingManagerCommandHeader:
                        message = new RoutingManagerProcessCommand(RoutingManagerProcessCommand.CommandType.Unknown, null);
                        break;

                    default:
                        // Unknown headers are skipped, so newer message kinds are ignored by older
                        // readers.
                        continue;
                }

                var currentValue = currentSplits[1];
                var currentImported = message.ImportValue(currentValue);

                if (!currentImported)
                {
                    continue;
                }

                success = true;

                // try initialization for return if not initialized before
                if (first)
                {
                    processId = parsedProcessId;
                    messages = new List<BaseProcessMessage>();
                    first = false;
                }

                messages.Add(message);
            }

            return success;
        }

        /// <summary>
        /// Converts this process message to a string value to send it to ESO process. 
        /// </summary>
        /// <param name="processId">The ID of the process which sends this message.</param>
        /// <param name="exported">When this method returns, contains the processed string value if the method succeeded, or null if the method failed.</param>
        /// <returns>True in case of success; false otherwise.</returns>
        public bool Export(int processId, out string exported)
        {
            exported = null;
            string body;
            var success = Export(out body);
            if (!success)
            {
                return false;
            }

            // Same format as the list export with a single message: "processId;HEADER:value".
            exported = string.Format("{0}{1}{2}", processId.ToString(), Semicolon.ToString(), body);
            return true;
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Prepares the message-specific part of this process message for export.
        /// </summary>
        /// <param name="exported">When this method returns, contains the exported string value if the method succeeded, or null if the method failed.</param>
        /// <returns>True in case of success; false otherwise.</returns>
        protected abstract bool ExportValue(out string exported);

        /// <summary>
        /// Prepares the message-specific part of this process message for import. 
        /// </summary>
        /// <param name="imported">The string value to parse.</param>
        /// <returns>True in case of success; false otherwise.</returns>
        protected abstract bool ImportValue(string imported);

        #endregion

        #region Private Methods

        /// <summary>
        /// Prepares this process message for export.
        /// </summary>
        /// <param name="exported">When this method returns, contains the exported string value if the method succeeded, or null if the method failed.</param>
        /// <returns>True in case of success; false otherwise.</returns>
        private bool Export(out string exported)
        {
            exported = null;
            string valueExported;
            var success = ExportValue(out valueExported);
            if (!success)
            {
                return false;
            }

            string header;
            // The header is chosen by runtime type. A new subclass needs a branch here and a
            // matching case in Import, or its export fails.
            if (this is GeneralProcessNotification)
            {
                header = GeneralNotificationHeader;
            }
            else if (this is DeviceManagerProcessCommand)
            {
                header = DeviceManagerCommandHeader;
            }
            else if (this is ConflictManagerProcessCommand)
            {
                header = ConflictManagerCommandHeader;
            }
            else if (this is RoutingManagerProcessCommand)
            {
                header = RoutingManagerCommandHeader;
            }
            else
            {
                return false;
            }

            exported = string.Format("{0}{1}{2}", header, Colon.ToString(), valueExported);
            return true;
        }

        #endregion
    }
}
