using System;
using System.Collections.Generic;
using Galrotro.Base.Contracts;

namespace Galrotro.Base.Interfaces
{
    /// <summary>
    /// Turns routing table commands into the text that travels between the process and the
    /// service, and back.
    /// </summary>
    internal interface IRoutingTableCommandHandler
    {
        /// <summary>
        /// Writes the commands as text.
        /// </summary>
        /// <param name="commands">The commands to write</param>
        /// <param name="serialized">The commands as text, or null on failure</param>
        /// <returns>True if the text could be written</returns>
        bool ConvertToString(IEnumerable<IL0RoutingTableCommand> commands, out string serialized);

        /// <summary>
        /// Reads the commands from their text form into the list the caller passes in.
        /// </summary>
        /// <param name="serialized">The commands as text</param>
        /// <param name="commands">Receives the commands read</param>
        /// <returns>True if the text could be read</returns>
        bool ConvertFromString(string serialized, IList<IL0RoutingTableCommand> commands);
    }
}
