/*
 * Describes one VPN client as plain strings: its registry keys, install folder, executable, the
 * command-line parameters for connect, disconnect and status, and its global and user profile
 * locations. IL0GlobalSettings.GetVpnClient returns one of these by client name.
 */
namespace Galrotro.Base.Contracts
{
    public interface IL0GlobalVpnClient
    {
        string BaseRegistryKey { get; }
        string ProfileRegistryKey { get; }
        string InstallFolder { get; }
        string Executable { get; }
        string ConnectParameter { get; }
        string ConnectParameter1 { get; }
        string ConnectParameter2 { get; }
        string DisconnectParameter { get; }
        string DisconnectParameter1 { get; }
        string StatusParameter { get; }
        string GlobalProfiles { get; }
        string UserProfiles { get; }
    }
}
