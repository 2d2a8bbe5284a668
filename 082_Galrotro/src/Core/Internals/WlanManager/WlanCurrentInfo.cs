using Galrotro.Core.Contracts;
using Galrotro.DeviceAccess.Contracts;

namespace Galrotro.Core.Internals.WlanManager
{
    /// <summary>
    /// Information object containing WLAN current information.
    /// </summary>
    internal class WlanCurrentInfo : IL2WlanCurrentInfo
    {
        /// <summary>
        /// true to indicate no connected WLAN network; false to opposite.
        /// </summary>
        public bool NoConnection { get; internal set; }

        /// <summary>
        /// true to indicate no active WLAN interface; false to opposite.
        /// </summary>
        public bool NoInterface { get; internal set; }

        /// <summary>
        /// true to indicate requirement to create a profile for connection 
        /// establishment; false to opposite.
        /// </summary>
        public bool NoProfile { get; internal set; }

        /// <summary>
        /// A value indicating whether a WLAN network is connected or not.
        /// </summary>
        public ConnectionStatus Status { get; internal set; }
    }
}
