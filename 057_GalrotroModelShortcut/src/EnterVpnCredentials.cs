using Galrotro.View.SecondaryWindows;

namespace Galrotro.Model.Shortcut
{
    /// <summary>
    /// The credentials prompt of a VPN client (Cisco AnyConnect, Fortinet): the secondary windows'
    /// credentials form (user name, password, save option) as it stands.
    /// </summary>
    internal sealed class EnterVpnCredentials : EnterCredentials
    {
        internal EnterVpnCredentials()
        {
            // Places the buttons below the save option, as the APN credentials form does.
            PositionButtons();
        }
    }
}
