/*
 * Plain data holder for one VPN client, exposed through IVpnClientSettings. Settings.ReadSettings
 * creates one per Client element, sets ClientName from the name attribute and every other property
 * from a child element's text, using an empty string when that element is missing.
 */
using Galrotro.Base.Contracts;

namespace Galrotro.SettingsManager
{
    class VpnClientSettings : IVpnClientSettings
    {
        public string ClientName { get; set; }
        public string BaseRegistryKey { get; set; }
        public string ProfileRegistryKey { get; set; }
        public string InstallFolder { get; set; }
        public string Executable { get; set; }
        public string ConnectParameter { get; set; }
        public string ConnectParameter1 { get; set; }
        public string ConnectParameter2 { get; set; }
        public string DisconnectParameter { get; set; }
        public string DisconnectParameter1 { get; set; }
        public string StatusParameter { get; set; }
        public string GlobalProfiles { get; set; }
        public string UserProfiles { get; set; }
    }
}
