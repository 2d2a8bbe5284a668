using Galrotro.Core.Contracts;

namespace Galrotro.Core.Internals.Vpn
{
    internal delegate void RegistryChangedEventHandler(object sender, RegistryChangedArgs args);

    internal delegate void VpnWrapperEvent(object sender, VpnMessageArgs args);

    /// <summary>
    /// Values are explicit, so each client keeps its number even if members are reordered. Other
    /// stands for any unlisted client, and None, the highest value, means no client is installed.
    /// Microsoft is 0, which is also the value of an unset field.
    /// </summary>
    internal enum VpnClients
    {
        /// <summary>
        /// Microsoft/Agile/StrongSwan
        /// </summary>
        Microsoft = 0,
        /// <summary>
        /// Cisco AnyConnect
        /// </summary>
        AnyConnect = 1,
        /// <summary>
        /// F5 Networks
        /// </summary>
        F5Networks = 2,
        /// <summary>
        /// NCP
        /// </summary>
        NCP = 3,
        /// <summary>
        /// Nortel
        /// </summary>
        Nortel = 4,
        /// <summary>
        /// Sonic Wall
        /// </summary>
        SonicWall = 5,
        /// <summary>
        /// Fortinet
        /// </summary>
        Fortinet = 6,
        /// <summary>
        /// Checkpoint
        /// </summary>
        Checkpoint = 7,
        /// <summary>
        /// Cisco (also newer cisco clients like the cisco secure desktop)
        /// </summary>
        Cisco = 8,
        /// <summary>
        /// Reserved for every other client, not listed in this list
        /// </summary>
        Other = 9,
        /// <summary>
        /// There is no VPN client installed
        /// </summary>
        None = 10
    }
}
