/*
 * Represents a command to the conflict manager and converts it to and from a short comma-separated
 * text. The text starts with a code for the command type. For the commands that name conflicts,
 * the conflict IDs follow as decimal numbers, so DeactivateConflicts with IDs 3 and 17 becomes
 * "D,3,17". ExportValue and ImportValue override the base class's hooks and share the same code
 * constants, so both directions must change together. A mismatch on import leaves Type as Unknown
 * and Ids as null and returns false.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Galrotro.NtServiceMessaging
{
    /// <summary>
    /// Command for immediate operation of conflict manager
    /// </summary>
    public class ConflictManagerProcessCommand : BaseProcessMessage
    {
        /// <summary>
        /// The list is kept by reference, so later changes by the caller show up in the next
        /// export.
        /// </summary>
        public ConflictManagerProcessCommand(CommandType commandType, List<ushort> conflictIds)
        {
            this.Type = commandType;
            this.Ids = conflictIds;
        }

        /// <summary>
        /// Conflict manager command type
        /// </summary>
        public CommandType Type { get; private set; }

        /// <summary>
        /// List of conflict IDs
        /// </summary>
        /// <remarks>Obligatory for DeactivateConflicts, IgnoreConflicts and TrackConflicts commands</remarks>
        public List<ushort> Ids { get; private set; }

        /// <summary>
        /// Types of conflict manager commands
        /// </summary>
        public enum CommandType
        {
            /// <summary>
            /// Some error
            /// </summary>
            Unknown,

            /// <summary>
            /// Immediately start activity
            /// </summary>
            Start,

            /// <summary>
            /// Immediately stop activity and reactivate all deactivated conflicts
            /// </summary>
            StopWithReactivation,

            /// <summary>
            /// Immediately stop activity and do not reactivate deactivated conflicts
            /// </summary>
            StopWithoutReactivation,

            /// <summary>
            /// Start generation of alert notifications about conflicts
            /// </summary>
            SendNotificationsAboutConflicts,

            /// <summary>
            /// Stop generation of alert notifications about conflicts
            /// </summary>
            DoNotSendNotificationsAboutConflicts,

            /// <summary>
            /// Immediately deactivate specified conflicts
            /// </summary>
            /// <remarks>Conflict IDs are mandatory</remarks>
            DeactivateConflicts,

            /// <summary>
            /// Exclude specified conflicts from routing
            /// </summary>
            /// <remarks>Conflict IDs are mandatory</remarks>
            IgnoreConflicts,

            /// <summary>
            /// Include specified conflicts into routing
            /// </summary>
            /// <remarks>Conflict IDs are mandatory</remarks>
            TrackConflicts
        }

        /// <summary>
        /// Separates the type code from each ID; IDs never contain it because they are written as
        /// plain ushort numbers.
        /// </summary>
        private const char comma = ',';
        /// <summary>
        /// Type codes written first in the text; each must differ from the others because import
        /// decides the type from this field alone.
        /// </summary>
        private const string start = "S";
        private const string stopWithReactivation = "PYR";
        private const string stopWithoutReactivation = "PNR";
        private const string sendNotificationsAboutConflicts = "YN";
        private const string doNotSendNotificationsAboutConflicts = "NN";
        private const string deactivateConflicts = "D";
        private const string ignoreConflicts = "I";
        private const string trackConflicts = "T";

        /// <summary>
        /// Export value of this object
        /// </summary>
        /// <param name="exported">exported value</param>
        /// <returns>successfulness of the operation</returns>
        protected override bool ExportValue(out string exported)
        {
            // A null list and an empty list are treated alike, as no IDs.
            var conflictIdsAreSet = true;
            if (Ids == null || Ids.Count < 1) conflictIdsAreSet = false;

            var conflictIdsMandatory = false;
            // Maps Type to its code; Unknown, or any value outside the enum, yields null and
            // false.
            switch (Type)
            {
                case CommandType.Start:
                    exported = start;
                    break;
                case CommandType.StopWithReactivation:
                    exported = stopWithReactivation;
                    break;
                case CommandType.StopWithoutReactivation:
                    exported = stopWithoutReactivation;
                    break;
                case CommandType.SendNotificationsAboutConflicts:
                    exported = sendNotificationsAboutConflicts;
                    break;
                case CommandType.DoNotSendNotificationsAboutConflicts:
                    exported = doNotSendNotificationsAboutConflicts;
                    break;
                case CommandType.DeactivateConflicts:
                    conflictIdsMandatory = true;
                    exported = deactivateConflicts;
                    break;
                case CommandType.IgnoreConflicts:
                    conflictIdsMandatory = true;
                    exported = ignoreConflicts;
                    break;
                case CommandType.TrackConflicts:
                    conflictIdsMandatory = true;
                    exported = trackConflicts;
                    break;
                default:
                    exported = null;
                    return false;
            }

            // IDs on a command that takes none make the export fail, so Start with IDs [1] is
            // rejected instead of written as "S,1".
            if (conflictIdsAreSet && !conflictIdsMandatory)
            {
                exported = null;
                return false;
            }

            // Each ID is appended after a comma in list order; duplicates are written as they are.
            if (conflictIdsAreSet) {
                foreach (var id in Ids) {
                    exported = String.Format("{0}{1}{2}", exported, comma, id);
                }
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
            // Cleared first, so a failed or ID-less import never keeps IDs from an earlier value.
            this.Ids = null;

            // Splits on every comma: "T,5,9" yields ["T","5","9"], so a count of 3 means two IDs.
            var splittedString = imported.Split(comma);
            var count = splittedString.Length;
            if (count < 1) 
            {
                Type = CommandType.Unknown;
                return false;
            }

            var conflictIdsAreSet = false;
            if (count > 1) conflictIdsAreSet = true;

            var conflictIdsMandatory = false;
            // Codes match exactly and case-sensitively; "s" or " S" gives Unknown.
            switch (splittedString[0])
            {
                case start:
                    Type = CommandType.Start;
                    break;
                case stopWithReactivation:
                    Type = CommandType.StopWithReactivation;
                    break;
                case stopWithoutReactivation:
                    Type = CommandType.StopWithoutReactivation;
                    break;
                case sendNotificationsAboutConflicts:
                    Type = CommandType.SendNotificationsAboutConflicts;
                    break;
                case doNotSendNotificationsAboutConflicts:
                    Type = CommandType.DoNotSendNotificationsAboutConflicts;
                    break;
                case deactivateConflicts:
                    conflictIdsMandatory = true;
                    Type = CommandType.DeactivateConflicts;
                    break;
                case ignoreConflicts:
                    conflictIdsMandatory = true;
                    Type = CommandType.IgnoreConflicts;
                    break;
                case trackConflicts:
                    conflictIdsMandatory = true;
                    Type = CommandType.TrackConflicts;
                    break;
                default:
                    Type = CommandType.Unknown;
                    return false;
            }

            // Rejects extra fields on commands without IDs, e.g. "YN,4" fails.
            if (conflictIdsAreSet && !conflictIdsMandatory)
            {
                Type = CommandType.Unknown;
                return false;
            }

            if (!conflictIdsAreSet)
            {
                return true;
            }

            // Every field after the code must parse as a ushort. An empty field as in "D,3,", a
            // negative number or a value above 65535 fails the whole import and drops the IDs
            // parsed so far.
            Ids = new List<ushort>(count-1);
            for (var i = 1; i < count; i++)
            {
                ushort id;
                var parsed = ushort.TryParse(splittedString[i], out id);
                if (!parsed)
                {
                    Type = CommandType.Unknown;
                    Ids = null;
                    return false;
                }

                Ids.Add(id);
            }
            
            return true;
        }
    }
}
