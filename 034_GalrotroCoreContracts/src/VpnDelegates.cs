#region using


#endregion

namespace Galrotro.Core.Contracts
{
    /// <summary>
    /// Event handler delegate
    /// </summary>
    public delegate void VpnInstallationEvent(object sender, VpnInstallationArgs args);

    /// <summary>
    /// Vpn message arguments event handler
    /// </summary>
    public delegate void VpnMessageEvent(object sender, VpnMessageArgs args);
}
