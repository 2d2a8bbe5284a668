/*
 * Declares read-write string settings for a VPN client: registry keys, install folder, executable,
 * connect, disconnect and status parameters, and global and per-user profile locations.
 */
namespace Galrotro.Base.Contracts
{
    public interface IVpnClientSettings
    {
        string ClientName { get; set; }
        string BaseRegistryKey { get; set; }
        string ProfileRegistryKey { get; set; }
        string InstallFolder { get; set; }
        string Executable { get; set; }
        string ConnectParameter { get; set; }
        string ConnectParameter1 { get; set; }
        string ConnectParameter2 { get; set; }
        string DisconnectParameter { get; set; }
        string DisconnectParameter1 { get; set; }
        string StatusParameter { get; set; }
        string GlobalProfiles { get; set; }
        string UserProfiles { get; set; }
    }
}
