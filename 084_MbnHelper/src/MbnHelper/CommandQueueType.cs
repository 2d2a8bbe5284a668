/*
 * Pairs a phonebook command with its entries so the static command queue can hold pending
 * requests.
 */
using System.Collections.Generic;

namespace MbnHelper
{
    class CommandQueueType
    {
        internal MbimPbCommands Command { get; set; }
        internal List<PbEntry> Param { get; set; }
        internal CommandQueueType(MbimPbCommands command, List<PbEntry> param)
        {
            Command = command;
            Param = param;
        }
    }
}
