using System;
using Galrotro.Base.Contracts;

namespace Galrotro.Base.Interfaces
{
    /// <summary>
    /// Turns the IP settings of a network adapter into the text that travels between the process
    /// and the service, and back.
    /// </summary>
    internal interface INetworkAdapterConfigHandler
    {
        /// <summary>
        /// Writes the adapter settings as text.
        /// </summary>
        /// <param name="configData">The settings to write</param>
        /// <param name="serialized">The settings as text, or null on failure</param>
        /// <returns>True if the text could be written</returns>
        bool ConvertToString(IL0NetworkAdapterConfigData configData, out string serialized);

        /// <summary>
        /// Builds the adapter settings from their text form.
        /// </summary>
        /// <param name="serialized">The settings as text</param>
        /// <param name="configData">The settings read, or null on failure</param>
        /// <returns>True if the text could be read</returns>
        bool ConvertFromString(string serialized, out IL0NetworkAdapterConfigData configData);
    }
}
