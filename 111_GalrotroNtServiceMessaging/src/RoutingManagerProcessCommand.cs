/*
 * Represents the single routing manager command, Perform, written as the text "P" with no
 * parameters. Import accepts only that exact string, so "P,1" or "p" leave Type as Unknown and
 * return false. Export fails for Unknown.
 */
using System;

namespace Galrotro.NtServiceMessaging
{
    /// <summary>
    /// Command for immediate operation of routing manager
    /// </summary>
    public class RoutingManagerProcessCommand : BaseProcessMessage
    {
        /// <summary>
        /// The only valid text for this command; export and import both use it.
        /// </summary>
        private const string perform = "P";

        /// <summary>
        /// Routing manager command type
        /// </summary>
        public CommandType Type { get; private set; }

        /// <summary>
        /// Types of routing manager commands
        /// </summary>
        public enum CommandType
        {
            /// <summary>
            /// Some error
            /// </summary>
            Unknown,

            /// <summary>
            /// Immediately peform all routing related activities
            /// </summary>
            Perform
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
                case CommandType.Perform:
                    exported = perform;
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
                case perform:
                    Type = CommandType.Perform;
                    break;
                default:
                    Type = CommandType.Unknown;
                    return false;
            }

            return true;
        }

        /// <summary>
        /// The type is stored unchecked; passing Unknown gives an object whose export fails.
        /// </summary>
        public RoutingManagerProcessCommand(CommandType commandType)
        {
            Type = commandType;
        }
    }
}
