/*
 * Serializes L0 routing table commands to a line-based text form and parses that form back.
 * ConvertToString has EncodeCommandLine turn each command into one line of six semicolon-separated
 * fields (type letter, destination, mask, next hop, interface index, metric) and joins the lines
 * with newlines. ConvertFromString splits the text on Environment.NewLine and hands each line to
 * ParseCommandLine, which rebuilds a MibIpforwardrow wrapped in a RoutingTableCommand. Bad content
 * is reported by logging and returning false, while null arguments throw. One shared instance
 * comes from GetObject, and all logging goes through a single static logger.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Text;
using Galrotro.Base.Contracts;
using Galrotro.Base.Interfaces;
using IRoutingTableCommandHandler = Galrotro.Base.Interfaces.IRoutingTableCommandHandler;
using Galrotro.LogEngine;

namespace Galrotro.Base.Internals.RoutingTableCommandHandler
{
    /// <summary>
    /// Implementation of <see cref="IRoutingTableCommandHandler"/> as a singleton.
    /// </summary>
    internal class RoutingTableCommandHandler: IRoutingTableCommandHandler
    {
        /// <summary>
        /// Field separator for both encoding and parsing. The parser expects exactly six fields, so
        /// no field value may contain this character.
        /// </summary>
        private const char Semicolon        = ';';

        /// <summary>
        /// One-letter codes for the command types. EncodeCommandLine and ParseCommandLine must map
        /// the same letters, or a round trip fails.
        /// </summary>
        private const char CreateEntryChar  = 'C';
        private const char DeleteEntryChar  = 'D';
        private const char ModifyEntryChar  = 'M';
        
        /// <summary>
        /// Default logger.
        /// </summary>
        private static readonly Logger logger = LoggerProvider.GetKnownLogger(KnownLoggerType.Internal_Port, "ROUTING");

        /// <summary>
        /// Guards the lazy creation of the shared instance. The instance stays null until the first
        /// GetObject call.
        /// </summary>
        private static readonly object singletonLock = new object();
        private static RoutingTableCommandHandler singleton = null;

        /// <summary>
        /// Returns a (nonzero) reference of this class to the caller.
        /// </summary>
        /// <returns>A (nonzero) reference to this class.</returns>
        public static RoutingTableCommandHandler GetObject()
        {
            // Holding the lock across the null check and the construction means concurrent first
            // callers all receive the same instance.
            lock (singletonLock)
            {
                if (singleton == null)
                {
                    singleton = new RoutingTableCommandHandler(); 
                }
                return singleton;
            }
        }

        /// <summary>
        /// Converts a list of L0 routing table commands (<see cref="IL0RoutingTableCommand"/>) into series of ASCII characters.
        /// </summary>
        /// <param name="commands">A list of commands to convert.</param>
        /// <param name="serialized">Serialized list of commands.</param>
        /// <returns>True if the conversion was done successfully. False if the conversion was NOT done successfully.</returns>
        public bool ConvertToString(IEnumerable<IL0RoutingTableCommand> commands, out string serialized)
        {
            // Stays null on every false return, so callers never see partial output.
            serialized = null;

            if (commands == null)
            {
                // A null sequence throws before the try block, so it reaches the caller instead of
                // being logged and turned into false.
                throw new ArgumentNullException("commands");
            }

            try
            {
                var stringBuilder = new StringBuilder(64);
                var validFound    = false;

                // Stops at the first command that fails to encode and discards everything built so
                // far.
                foreach (var command in commands)
                {
                    string encoded;
                    var encodeCommandResult = EncodeCommandLine(command, out encoded);
                    if (!encodeCommandResult)
                    {
                        return false;
                    }

                    // AppendLine ends each line with Environment.NewLine, the separator
                    // ConvertFromString splits on. The trailing newline after the last line
                    // becomes an empty entry that the parser drops. For example, two commands give
                    // "C;...<newline>D;...<newline>".
                    stringBuilder.AppendLine(encoded);
                    validFound = true;
                }

                // An empty sequence counts as failure, so a true result always carries at least
                // one line.
                if (!validFound)
                {
                    LogMessage(TraceLevel.Warning, "There are NO routing table commands");

                    return false;
                }

                serialized = stringBuilder.ToString();

                LogMessage(TraceLevel.Verbose, "Correct routing command: {0}", serialized);

                return true;
            }
            catch (Exception ex)
            {
                // Exceptions from enumerating the sequence or from an overriding EncodeCommandLine
                // are logged and reported as false.
                LogException(ex);

                return false;
            }
        }

        /// <summary>
        /// Converts the string with series of ASCII characters into a list of L0 routing table commands.
        /// </summary>
        /// <param name="serialized">Serialized list of commands.</param>
        /// <param name="commands">A list of commands received from serialized string.</param>
        /// <returns>True if the conversion was done successfully. False if the conversion was NOT done successfully.</returns>
        public bool ConvertFromString(string serialized, IList<IL0RoutingTableCommand> commands)
        {
            if (serialized == null)
            {
                // Null arguments throw before the try block, unlike malformed text, which returns
                // false.
                throw new ArgumentNullException("serialized");
            }

            if (commands == null)
            {
                throw new ArgumentNullException("commands");
            }
            
            try
            {
                // Once this Clear succeeds, every later false return leaves the list empty rather
                // than holding its earlier contents.
                commands.Clear();

                // RemoveEmptyEntries skips blank lines, including the one after the final newline.
                // Lines separated by a newline sequence different from Environment.NewLine stay
                // joined. The joined line then splits into more than six fields and is rejected.
                var lines = serialized.Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
                int linesCount = lines.Length;

                // Text that is empty or made only of newlines yields no lines and is treated as
                // failure.
                if (linesCount < 1)
                {
                    return false;
                }

                // Lines are first collected here, so the caller's list is filled only when every
                // line parses: all or nothing.
                var parsedCommands = new List<IL0RoutingTableCommand>();

                for (int lineNumber = 0; lineNumber < linesCount; lineNumber++)
                {
                    IL0RoutingTableCommand parsedCommand = null;
                    
                    var parseNextCommandResult = ParseCommandLine(lines[lineNumber], out parsedCommand);
                    
                    if (!parseNextCommandResult)
                    {
                        return false;
                    }

                    parsedCommands.Add(parsedCommand);
                }

                foreach (var command in parsedCommands)
                {
                    commands.Add(command);
                }

                LogMessage(TraceLevel.Verbose, "Correct routing command: {0}", serialized);

                return true;
            }
            catch (Exception ex)
            {
                LogException(ex);

                return false;
            }
        }
        
        /// <summary>
        /// Converts one entire command into ASCII signs.
        /// </summary>
        /// <param name="command">The command to convert.</param>
        /// <param name="encoded">Encoded command in ASCII signs – it's a various conversion than UTF7.</param>
        /// <returns>True if the conversion was done successfully. False if the conversion was NOT done successfully.</returns>
        protected virtual bool EncodeCommandLine(IL0RoutingTableCommand command, out string encoded)
        {
            // Left null on every failure path.
            encoded = null;

            if (command == null)
            {
                LogMessage(TraceLevel.Warning, "Routing command is null");

                return false;
            }

            char commandType;
            // An enum value outside the three known types is rejected rather than encoded with an
            // arbitrary letter.
            switch (command.Type)
            {
                case L0RoutingTableCommandType.CreateEntry:
                    commandType = CreateEntryChar;
                    break;
                case L0RoutingTableCommandType.DeleteEntry:
                    commandType = DeleteEntryChar;
                    break;
                case L0RoutingTableCommandType.ModifyEntry:
                    commandType = ModifyEntryChar;
                    break;
                default:
                    LogMessage(TraceLevel.Warning, "Routing command type is wrong");

                    return false;
            }

            if (command.IpNetworkRoute == null)
            {
                LogMessage(TraceLevel.Warning, "Routing command IP network route is null");

                return false;
            }

            if (command.IpNetworkRoute.ForwardDest == null)
            {
                LogMessage(TraceLevel.Warning, "Routing command destination is null");

                return false;
            }

            if (command.IpNetworkRoute.ForwardMask == null)
            {
                LogMessage(TraceLevel.Warning, "Routing command mask is null");

                return false;
            }

            if (command.IpNetworkRoute.ForwardNextHop == null)
            {
                LogMessage(TraceLevel.Warning, "Routing command next hop is null");

                return false;
            }

            // Negative interface index or metric is rejected. ParseCommandLine applies the same
            // bound, so anything encoded here parses back.
            if (command.IpNetworkRoute.ForwardIfIndex < 0)
            {
                LogMessage(TraceLevel.Warning, "Routing command IF index is less than 0");

                return false;
            }

            if (command.IpNetworkRoute.ForwardMetric1 < 0)
            {
                LogMessage(TraceLevel.Warning, "Routing command metric is less than 0");

                return false;
            }
            
            var separator = Semicolon.ToString();
            
            encoded = String.Format("{0}{1}{2}{1}{3}{1}{4}{1}{5}{1}{6}", commandType.ToString(), separator, command.IpNetworkRoute.ForwardDest.ToString(), command.IpNetworkRoute.ForwardMask.ToString(), command.IpNetworkRoute.ForwardNextHop.ToString(), command.IpNetworkRoute.ForwardIfIndex.ToString(), command.IpNetworkRoute.ForwardMetric1.ToString());
            
            return true;
        }

        /// <summary>
        /// Converts a one command encoded with ASCII (<see cref="EncodeCommandLine"/>) into the L0 routing table command (<see cref="IL0RoutingTableCommand"/>).
        /// </summary>
        /// <param name="parsed">Parsed command encoded with ASCII.</param>
        /// <param name="command">The command parsed from the encoded string.</param>
        /// <returns>True if the parse and conversion was done successfully. False if the parse and conversion was NOT done correctly.</returns>
        protected virtual bool ParseCommandLine(string parsed, out IL0RoutingTableCommand command)
        {
            command = null;

            if (parsed == null)
            {
                LogMessage(TraceLevel.Warning, "Routing command is null");

                return false;
            }

            // Split keeps empty fields, so a line like "C;;..." still has six parts but then fails
            // address parsing.
            var parts = parsed.Split(Semicolon);

            // Exactly six fields are required, matching the format EncodeCommandLine writes.
            if (parts.Length != 6)
            {
                LogMessage(TraceLevel.Warning, "Command line has wrong number of parts ({0})", parts.Length.ToString());

                return false;
            }

            char charType;
            IPAddress inetForwardDest = null;
            IPAddress inetForwardMask = null;
            IPAddress inetForwardNextHop = null;
            long inetForwardIfIndex = 0;
            long inetForwardMetric1 = 0;

            // The chain stops at the first field that fails. Char.TryParse accepts only a
            // one-character string, and Int64.TryParse accepts a leading sign, so negative numbers
            // get this far and are caught below.
            var partsParsed = Char.TryParse(parts[0], out charType)
                && IPAddress.TryParse(parts[1], out inetForwardDest)
                && IPAddress.TryParse(parts[2], out inetForwardMask)
                && IPAddress.TryParse(parts[3], out inetForwardNextHop)
                && Int64.TryParse(parts[4], out inetForwardIfIndex)
                && Int64.TryParse(parts[5], out inetForwardMetric1);

            // Mirrors the non-negative checks in EncodeCommandLine.
            if (!partsParsed || inetForwardIfIndex < 0 || inetForwardMetric1 < 0)
            {
                LogMessage(TraceLevel.Warning, "One of the command parts is wrong");

                return false;
            }

            L0RoutingTableCommandType cmdType;
            // The comparison is case-sensitive, so lowercase letters fall to the default branch
            // and are rejected.
            switch (charType)
            {
                case CreateEntryChar:
                    cmdType = L0RoutingTableCommandType.CreateEntry;
                    break;
                case DeleteEntryChar:
                    cmdType = L0RoutingTableCommandType.DeleteEntry;
                    break;
                case ModifyEntryChar:
                    cmdType = L0RoutingTableCommandType.ModifyEntry;
                    break;
                default:
                    LogMessage(TraceLevel.Warning, "Command type is wrong ({0})", charType.ToString());

                    return false;
            }

            // The route is built only after all six fields and the type have been validated.
            var route = new MibIpforwardrow(inetForwardDest, inetForwardMask, inetForwardNextHop, inetForwardIfIndex, inetForwardMetric1);

            command = new RoutingTableCommand(cmdType, route);

            return true;
        }

        #region Loggers

        /// <summary>
        /// Passes the text without format arguments.
        /// </summary>
        internal static void LogMessage(TraceLevel level, string lyric)
        {
            logger.Log(level, lyric);
        }

        /// <summary>
        /// The args are handed to the logger together with the message text.
        /// </summary>
        internal static void LogMessage(TraceLevel level, string lyric, params object[] args)
        {
            logger.Log(level, lyric, args);
        }

        /// <summary>
        /// Exceptions are always logged at Error level.
        /// </summary>
        internal static void LogException(Exception ex)
        {
            logger.Log(TraceLevel.Error, ex);
        }

        #endregion

        /// <summary>
        /// Protected so outside code must go through GetObject, though a subclass can still
        /// construct further instances. Creation is logged once per instance.
        /// </summary>
        protected RoutingTableCommandHandler()
        {
            LogMessage(TraceLevel.Info, "module created");
        }
    }
}
