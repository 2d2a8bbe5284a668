/*
 * Routing table changes expressed as commands, each a create, delete or modify on one
 * IWin32MibIpforwardrow, plus a handler that saves command sequences to a file and loads them into
 * a list.
 */
using System;
using System.Collections.Generic;

namespace Galrotro.Base.Contracts
{
    public interface IRoutingTableCommand
    {
        RoutingTableCommandType Type { get; }
        IWin32MibIpforwardrow IpNetworkRoute { get; }
    }

    public interface IRoutingTableCommandHandler
    {
        bool CreateFileAndSaveCommands(string filename, IEnumerable<IRoutingTableCommand> commands);
        bool LoadCommandsAndDeleteFile(string filename, IList<IRoutingTableCommand> commands);
    }

    public enum RoutingTableCommandType
    {
        /// <summary>
        /// Unknown is zero, so a command whose type was never set reads as Unknown.
        /// </summary>
        Unknown,

        CreateEntry,
        DeleteEntry,
        ModifyEntry
    }
}
