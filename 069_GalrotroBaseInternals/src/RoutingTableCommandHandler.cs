/*
 * Stores routing-table commands in a text file, one command per line. Reading them back consumes
 * the file, which is deleted right after it is read. A line has six semicolon-separated fields: a
 * one-letter operation code, destination, mask and next hop as address text, then interface index
 * and metric. EncodeCommandLine and ParseCommandLine are the two halves of this format. Both are
 * virtual, so a subclass that overrides one has to keep the other matching. Saving and loading are
 * all-or-nothing: one bad command or line fails the whole call. Like
 * ConflictingApplicationHandler, the class is used through one lazily created instance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

using Galrotro.Base.Contracts;

namespace Galrotro.Base.Internals
{
    internal class RoutingTableCommandHandler : IRoutingTableCommandHandler
    {
        #region Private Constants

        /// <summary>
        /// ParseCommandLine expects exactly five of these per line, so six fields.
        /// </summary>
        private const char Semicolon = ';';

        /// <summary>
        /// The parser matches these letters case-sensitively, so "c" is rejected.
        /// </summary>
        private const char CreateEntryChar = 'C';

        private const char DeleteEntryChar = 'D';

        private const char ModifyEntryChar = 'M';

        #endregion

        #region Properties - Singleton

        /// <summary>
        /// The lock makes the null check and the creation happen as one step, so concurrent first
        /// calls still share one instance.
        /// </summary>
        public static RoutingTableCommandHandler GetObject()
        {
            lock (singletonLock)
            {
                if (singleton == null)
                {
                    singleton = new RoutingTableCommandHandler();
                }

                return singleton;
            }
        }

        #endregion

        #region Methods - Singleton

        private static readonly object singletonLock;

        private static RoutingTableCommandHandler singleton;

        static RoutingTableCommandHandler()
        {
            singletonLock = new object();
            singleton = null;
        }

        #endregion

        #region Methods - IRoutingTableCommandHandler Members

        /// <summary>
        /// Every command is encoded before the file is touched, so a bad command or an empty
        /// sequence leaves any existing file as it was. AppendLine ends each line, including the
        /// last, with a line break.
        /// </summary>
        public bool CreateFileAndSaveCommands(string filename, IEnumerable<IRoutingTableCommand> commands)
        {
            if (filename == null)
            {
                throw new System.ArgumentNullException("filename");
            }

            if (commands == null)
            {
                throw new System.ArgumentNullException("commands");
            }

            string commandLine;
            bool commandLineEncoded;

            try
            {
                var stringBuilder = new StringBuilder();
                var commandsContained = false;

                foreach (var command in commands)
                {
                    commandLineEncoded = this.EncodeCommandLine(command, out commandLine);
                    if (commandLineEncoded == false)
                    {
                        // EncodeCommandLine has already logged the reason, so this returns without
                        // writing anything.
                        return false;
                    }

                    stringBuilder.AppendLine(commandLine);
                    commandsContained = true;
                }

                if (commandsContained == false)
                {
                    BaseLogger.LogMessage(
                            System.Diagnostics.TraceLevel.Warning, 
                            "There are NO routing table commands");
                    return false;
                }

                // WriteAllText replaces any existing file. A failure here is logged by the catch
                // block below.
                File.WriteAllText(filename, stringBuilder.ToString());
                return true;
            }
            catch (Exception ex)
            {
                BaseLogger.LogException(ex);
                return false;
            }
        }

        /// <summary>
        /// The file is deleted right after it is read and before any line is parsed. A file with a
        /// bad line is therefore used up even though the call returns false. Exceptions return
        /// false without being logged. Commands is cleared first and filled only after every line
        /// has parsed, so the caller never sees a partial list.
        /// </summary>
        public bool LoadCommandsAndDeleteFile(string filename, IList<IRoutingTableCommand> commands)
        {
            if (filename == null)
            {
                throw new System.ArgumentNullException("filename");
            }

            if (commands == null)
            {
                throw new System.ArgumentNullException("commands");
            }

            try
            {
                commands.Clear();

                if (File.Exists(filename) == false)
                {
                    return false;
                }

                var lines = File.ReadAllLines(filename);
                File.Delete(filename);

                var linesNumber = lines.Length;
                if (linesNumber < 1)
                {
                    return false;
                }

                // Removes only one trailing empty line. For example, the lines ["C;...", ""] give
                // linesNumber 1. An empty line anywhere else splits into a single field and fails
                // parsing.
                if (lines[linesNumber - 1].Equals(string.Empty))
                {
                    linesNumber--;
                    if (linesNumber < 1)
                    {
                        return false;
                    }
                }

                // Parsed commands wait here, so nothing reaches the caller's list unless all lines
                // succeed.
                var cache = new List<IRoutingTableCommand>();

                for (var i = 0; i < linesNumber; i++)
                {
                    IRoutingTableCommand command = null;

                    var commandLineParsed = this.ParseCommandLine(lines[i], out command);
                    if (commandLineParsed == false)
                    {
                        return false;
                    }

                    cache.Add(command);
                }

                foreach (var command in cache)
                {
                    commands.Add(command);
                }

                return true;
            }
            catch
            {
                return false;
            }
        }

        #endregion

        #region Methods - Protected

        protected virtual bool EncodeCommandLine(IRoutingTableCommand command, out string encoded)
        {
            encoded = null;

            if (command == null)
            {
                BaseLogger.LogMessage(
                        System.Diagnostics.TraceLevel.Warning, 
                        "Routing command is null");
                return false;
            }

            char commandChar;

            switch (command.Type)
            {
                case RoutingTableCommandType.CreateEntry:
                    commandChar = CreateEntryChar;
                    break;
                case RoutingTableCommandType.DeleteEntry:
                    commandChar = DeleteEntryChar;
                    break;
                case RoutingTableCommandType.ModifyEntry:
                    commandChar = ModifyEntryChar;
                    break;
                default:
                    BaseLogger.LogMessage(
                            System.Diagnostics.TraceLevel.Warning, 
                            "Routing command type is wrong");
                    return false;
            }

            if (command.IpNetworkRoute == null)
            {
                BaseLogger.LogMessage(
                        System.Diagnostics.TraceLevel.Warning, 
                        "Routing command IP network route is null");
                return false;
            }

            if (command.IpNetworkRoute.ForwardDest == null)
            {
                BaseLogger.LogMessage(
                        System.Diagnostics.TraceLevel.Warning, 
                        "Routing command destination is null");
                return false;
            }

            if (command.IpNetworkRoute.ForwardMask == null)
            {
                BaseLogger.LogMessage(
                        System.Diagnostics.TraceLevel.Warning, 
                        "Routing command mask is null");
                return false;
            }

            if (command.IpNetworkRoute.ForwardNextHop == null)
            {
                BaseLogger.LogMessage(
                        System.Diagnostics.TraceLevel.Warning, 
                        "Routing command next hop is null");
                return false;
            }

            if (command.IpNetworkRoute.ForwardIfIndex < 0)
            {
                BaseLogger.LogMessage(
                        System.Diagnostics.TraceLevel.Warning, 
                        "Routing command IF index is less than 0");
                return false;
            }

            if (command.IpNetworkRoute.ForwardMetric1 < 0)
            {
                BaseLogger.LogMessage(
                        System.Diagnostics.TraceLevel.Warning, 
                        "Routing command metric is less than 0");
                return false;
            }

            char semicolonChar = Semicolon;

            // The field order here has to match the indexes ParseCommandLine reads: code,
            // destination, mask, next hop, index, metric.
            encoded = string.Format(
                    "{0}{1}{2}{3}{4}{5}{6}{7}{8}{9}{10}", 
                    commandChar, 
                    semicolonChar, 
                    command.IpNetworkRoute.ForwardDest, 
                    semicolonChar, 
                    command.IpNetworkRoute.ForwardMask, 
                    semicolonChar, 
                    command.IpNetworkRoute.ForwardNextHop, 
                    semicolonChar, 
                    command.IpNetworkRoute.ForwardIfIndex, 
                    semicolonChar, 
                    command.IpNetworkRoute.ForwardMetric1);
            return true;
        }

        /// <summary>
        /// Reverses EncodeCommandLine. Null input, or any field count other than six, fails at
        /// once. command stays null on every false result.
        /// </summary>
        protected virtual bool ParseCommandLine(string parsed, out IRoutingTableCommand command)
        {
            command = null;

            if (parsed == null)
            {
                return false;
            }

            var parsedString = parsed;

            var strings = parsedString.Split(Semicolon);
            if (strings.Length != 6)
            {
                return false;
            }

            char commandChar;
            System.Net.IPAddress forwardDest = null;
            System.Net.IPAddress forwardMask = null;
            System.Net.IPAddress forwardNextHop = null;
            long forwardIfIndex = 0;
            long forwardMetric1 = 0;

            // The && chain stops at the first field that fails. char.TryParse accepts only a
            // string of exactly one character, so "CC" or an empty code fails.
            var parsedOk = char.TryParse(strings[0], out commandChar)
                    && System.Net.IPAddress.TryParse(strings[1], out forwardDest)
                    && System.Net.IPAddress.TryParse(strings[2], out forwardMask)
                    && System.Net.IPAddress.TryParse(strings[3], out forwardNextHop)
                    && long.TryParse(strings[4], out forwardIfIndex)
                    && long.TryParse(strings[5], out forwardMetric1);
            // Negative index or metric values are rejected here as they are in encoding, so a line
            // that parses could also have been written.
            if (parsedOk == false || forwardIfIndex < 0 || forwardMetric1 < 0)
            {
                return false;
            }

            RoutingTableCommandType commandType;

            // A code that is not known is detected only after all other fields have parsed, and it
            // also returns false.
            switch (commandChar)
            {
                case CreateEntryChar:
                    commandType = RoutingTableCommandType.CreateEntry;
                    break;
                case DeleteEntryChar:
                    commandType = RoutingTableCommandType.DeleteEntry;
                    break;
                case ModifyEntryChar:
                    commandType = RoutingTableCommandType.ModifyEntry;
                    break;
                default:
                    return false;
            }

            var mibIpForwardRow = new MibIpforwardrow(forwardDest, forwardMask, forwardNextHop, forwardIfIndex, forwardMetric1);
            command = new RoutingTableCommand(commandType, mibIpForwardRow);
            return true;
        }

        #endregion

        #region Constructors

        /// <summary>
        /// The constructor is protected, so outside this class and its subclasses an instance can
        /// come only from GetObject.
        /// </summary>
        protected RoutingTableCommandHandler()
        {
        }

        #endregion
    }
}
