using System;

namespace Galrotro.Contracts.Adapter
{
    /// <summary>
    /// Tells the host about VPN client changes.
    /// </summary>
    public interface IVpnAdapter
    {
        event Action<bool> VpnClientChanged;
    }
}
