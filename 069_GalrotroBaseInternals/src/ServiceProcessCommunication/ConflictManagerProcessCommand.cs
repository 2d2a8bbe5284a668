using System;
using System.Collections.Generic;
using Galrotro.LogEngine;

namespace Galrotro.Base.Internals.ServiceProcessCommunication
{
    /// <summary>
    /// Represents an ESO ConflictManager process command.
    /// </summary>
    internal class ConflictManagerProcessCommand : BaseProcessMessage
    {
        #region Constants
        /// <summary>
        /// The value format is the command code, optionally followed by ",id,id...". Ids are
        /// allowed only for D and I.
        /// </summary>
        private const char Comma = ',';
        private const string Start = "S";
        private const string StopWithReactivation = "PYR";
        private const string StopWithoutReactivation = "PNR";
        private const string DeactivateConflicts = "D";
        private const string IgnoreConflicts = "I";
        private const string TrackConflicts = "T";

        #endregion

        #region Enums

        public enum CommandType
        {
            Unknown,
            Start,
            StopWithReactivation,
            StopWithoutReactivation,
            DeactivateConflicts,
            IgnoreConflicts,
            TrackConflicts
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the command type.
        /// </summary>
        public CommandType Type
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets a list of Ids linked to the command. (Can only be different to null if the CommandType is one among DeactivateConflicts or IgnoreConflicts)
        /// </summary>
        public List<short> Ids
        {
            get;
            private set;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Considers the message-specific part of this process command for export.
        /// </summary>
        /// <param name="exported">When this method returns, contains the exported string value if the method succeeded, or null if the method failed.</param>
        /// <returns>
        /// True in case of success; false otherwise.
        /// </returns>
        protected override bool ExportValue(out string exported)
        {
            var idsAreDefined = true;
            if (Ids == null || Ids.Count < 1)
            {
                idsAreDefined = false;
            }

            var commandNeedsIds = false;
            switch (Type)
            {
                case CommandType.Start:
                    exported = Start;
                    break;

                case CommandType.StopWithReactivation:
                    exported = StopWithReactivation;
                    break;

                case CommandType.StopWithoutReactivation:
                    exported = StopWithoutReactivation;
                    break;

                case CommandType.DeactivateConflicts:
                    {
                        commandNeedsIds = true;
                        exported = DeactivateConflicts;

                        break;
                    }

                case CommandType.IgnoreConflicts:
                    {
                        commandNeedsIds = true;
                        exported = IgnoreConflicts;

                        break;
                    }

                case CommandType.TrackConflicts:
                    exported = TrackConflicts;
                    break;

                default:
                    exported = null;
                    return false;
            }

            // Ids on a command that does not take them make the export fail, rather than being
            // dropped silently.
            if (idsAreDefined && !commandNeedsIds)
            {
                exported = null;
                return false;
            }

            if (!idsAreDefined)
            {
                return true;
            }

            foreach (var id in Ids)
            {
                // Each id is appended with a leading comma. For example, D with ids 3 and 7 gives
                // "D,3,7".
                exported = string.Format("{0}{1}{2}", exported, Comma.ToString(), id.ToString());
            }

            return true;
        }

        /// <summary>
        /// Prepares the message-specific part of this process command for import. 
        /// </summary>
        /// <param name="imported">The string value to parse.</param>
        /// <returns>True in case of success; false otherwise.</returns>
        protected override bool ImportValue(string imported)
        {
            Ids = null;

            var value = imported;
            var splits = value.Split(new[] { Comma });

            var count = splits.Length;
            // String.Split always returns at least one element, so this branch is never taken. An
            // empty value instead reaches the default case and fails.
            if (count < 1)
            {
                Type = CommandType.Unknown;
                return false;
            }

            var idsAreDefined = false;
            if (count > 1)
            {
                idsAreDefined = true;
            }

            var commandNeedsIds = false;

            var commandStringValue = splits[0];
            switch (commandStringValue)
            {
                case Start:
                    Type = CommandType.Start;
                    break;

                case StopWithReactivation:
                    Type = CommandType.StopWithReactivation;
                    break;

                case StopWithoutReactivation:
                    Type = CommandType.StopWithoutReactivation;
                    break;

                case DeactivateConflicts:
                    commandNeedsIds = true;
                    Type = CommandType.DeactivateConflicts;
                    break;

                case IgnoreConflicts:
                    commandNeedsIds = true;
                    Type = CommandType.IgnoreConflicts;
                    break;

                case TrackConflicts:
                    Type = CommandType.TrackConflicts;
                    break;

                default:
                    Type = CommandType.Unknown;
                    return false;
            }

            // Ids on a command that does not take them fail the import and reset Type to Unknown.
            if (idsAreDefined && !commandNeedsIds)
            {
                Type = CommandType.Unknown;
                return false;
            }

            if (!idsAreDefined)
            {
                return true;
            }

            Ids = new List<short>(count - 1);
            for (var i = 1; i < count; i++)
            {
                short id;
                // Every id must parse as Int16. A single bad or out-of-range entry, including the
                // empty entry from a trailing comma, fails the whole command and clears Ids.
                var entryImported = Int16.TryParse(splits[i], out id);
                if (!entryImported)
                {
                    Type = CommandType.Unknown;
                    Ids = null;
                    return false;
                }

                Ids.Add(id);
            }

            return true;
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="T:Galrotro.Base.Internals.ServiceProcessCommunication.ConflictManagerProcessCommand"/> class.
        /// </summary>
        /// <param name="commandType">The command type.</param>
        /// <param name="conflictIds">The conflictIds linked to the command (can be null or filled with only one element in cas of non linked to a conflict).</param>
        public ConflictManagerProcessCommand(CommandType commandType, List<short> conflictIds = null)
        {
            // Ids are stored as given and not validated until export.
            Type = commandType;
            Ids = conflictIds;
        }

        #endregion
    }
}
