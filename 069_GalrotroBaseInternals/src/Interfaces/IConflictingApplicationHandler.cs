using System;
using System.Collections.Generic;
using Galrotro.Base.Contracts;

namespace Galrotro.Base.Interfaces
{
    /// <summary>
    /// Turns a block of conflicting applications into the text that travels from the service to
    /// the process, and reads the applications back from it.
    /// </summary>
    internal interface IConflictingApplicationHandler
    {
        /// <summary>
        /// Writes the block as text.
        /// </summary>
        /// <param name="applicationBlock">The block to write</param>
        /// <param name="serialized">The block as text, or null on failure</param>
        /// <returns>True if the text could be written</returns>
        bool ConvertToString(IL0ConflictingApplicationBlock applicationBlock, out string serialized);

        /// <summary>
        /// Reads the applications of a block from its text form into the list the caller passes in.
        /// </summary>
        /// <param name="serialized">The block as text</param>
        /// <param name="applications">Receives the applications read</param>
        /// <returns>True if the text could be read</returns>
        bool ConvertFromString(string serialized, IList<IL0ConflictingApplicationInfo> applications);
    }
}
