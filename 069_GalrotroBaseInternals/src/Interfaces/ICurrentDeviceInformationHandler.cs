using System;
using Galrotro.Base.Contracts;

namespace Galrotro.Base.Interfaces
{
    /// <summary>
    /// Turns the current device information into the text that travels between the service and
    /// the process, and back.
    /// </summary>
    internal interface ICurrentDeviceInformationHandler
    {
        /// <summary>
        /// Builds the device information from its serialized form.
        /// </summary>
        /// <param name="serialized">XML document as string</param>
        /// <param name="deviceInformation">The device information read, or null on failure</param>
        /// <returns>True if the text could be read</returns>
        bool ConvertFromString(string serialized, out IL0CurrentDeviceInformation deviceInformation);

        /// <summary>
        /// Writes the device information as text.
        /// </summary>
        /// <param name="deviceInformation">The device information to write</param>
        /// <param name="serialized">XML document as string, or null on failure</param>
        /// <returns>True if the text could be written</returns>
        bool ConvertToString(IL0CurrentDeviceInformation deviceInformation, out string serialized);
    }
}
