using Galrotro.Data;

namespace Galrotro.Base.Contracts
{
    /// <summary>
    /// Additional device specific information based on special preconditions to be tested within the library using this information
    /// </summary>
    public interface IL0DeviceExtraInformation
    {
        /// <summary>
        /// The 'real' Galrotro branded model name
        /// </summary>
        string ModelName { get; }

        /// <summary>
        /// The web ui specific information
        /// </summary>
        IL0DeviceExtraInformationWebUi WebUi { get; }

        /// <summary>
        /// The special handling of ports
        /// </summary>
        ImsiSwitchType ImsiSwitch { get; }

        /// <summary>
        /// Is device embedded (notebook/tablet)?
        /// </summary>
        bool Embedded { get; }

        /// <summary>
        /// Is the device known?
        /// </summary>
        bool Unknown { get; }
    }
}
