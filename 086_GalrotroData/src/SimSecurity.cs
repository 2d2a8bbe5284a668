using System;
using System.Runtime.InteropServices;

namespace Galrotro.Data
{
    /// <summary>
    /// This enumeration is used to indicate the security state of the used sim card.
    /// </summary>
    [Serializable, ComVisible(false)]
    public enum SimSecurity
    {
        /// <summary>
        /// Initial value of the sim security, the state is unknown.
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// Indicates that the sim has been locked to a home network.
        /// </summary>
        Secure = 1,

        /// <summary>
        /// Indicates that the sim is not locked.
        /// </summary>
        Unsecure = 2,

        // Names the core uses: the PIN is enabled on a secure SIM
        None = Unknown,
        SimSecurityUnknown = Unknown,
        PinEnabled = Secure,
        ON = Secure,
        PinDisabled = Unsecure,
    }
}
