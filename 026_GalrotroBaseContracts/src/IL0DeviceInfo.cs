using System.Collections.Generic;

namespace Galrotro.Base.Contracts
{
    /// <summary>
    /// Information about a GSM device and the specialities concerning it
    /// </summary>
    public interface IL0DeviceInfo
    {
        /// <summary>
        /// The manufacturer as a string
        /// </summary>
        string Manufacturer { get; }

        /// <summary>
        /// The reference as a string
        /// </summary>
        string Reference { get; }

        /// <summary>
        /// Additional device specific information based on special preconditions to be tested within the library using this information
        /// </summary>
        IL0DeviceExtraInformation ExtraInformation { get; }

        /// <summary>
        /// Gets a collection of device support options, one of which has to be fulfilled to indicate full support for it
        /// </summary>
        /// <param name="supportOptions">The collection that contains all device support options on return</param>
        void GetSupportOptions(IList<IL0DeviceSupportOption> supportOptions);
    }
}
