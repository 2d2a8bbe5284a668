/*
 * Operator settings arranged as a tree. The root holds the conflict manager type and a LAN section
 * and a WLAN section. The WLAN section lists defined networks, and each network carries an
 * authentication object. The WISPr authentication type adds a login and a server certificate.
 * Every property is read-only.
 */
namespace Galrotro.Base.Contracts
{
    public interface IL0OpcoSettings
    {
        L0ConflictManagerType ConflictManagerType { get; }
        IL0OpcoSettingsForLan Lan { get; }
        IL0OpcoSettingsForWlan Wlan { get; }
    }

    public interface IL0OpcoSettingsForLan
    {
        bool IsAllowed { get; }
        string DisplayName { get; }
    }

    public interface IL0OpcoSettingsForWlan
    {
        bool IsAllowed { get; }
        string DisplayName { get; }
        bool AutoVpnForPreferredWlan { get; }
        bool AutoVpnForOtherWlan { get; }

        /// <summary>
        /// The caller supplies the list and the method returns nothing, so results can only reach
        /// the caller through that list.
        /// </summary>
        void GetDefinedNetworks(System.Collections.Generic.IList<IL0OpcoWlanDefinedNetwork> networks);
        /// <summary>
        /// Takes an SSID string and returns the profile content as a string.
        /// </summary>
        string GetDefinedProfileContent(string networkSsid);
    }

    public interface IL0OpcoWlanDefinedNetwork
    {
        string Ssid { get; }
        string FileName { get; }
        bool Preferred { get; }
        bool Locked { get; }
        IL0OpcoWlanAuthentication Authentication { get; }
    }

    public interface IL0OpcoWlanServerCertificate
    {
        string Fingerprint { get; }
        string PublicKey { get; }
    }

    /// <summary>
    /// Because it extends IL0OpcoWlanAuthentication, a WISPr object can stand wherever
    /// IL0OpcoWlanDefinedNetwork.Authentication is expected.
    /// </summary>
    public interface IL0OpcoWlanWispr : IL0OpcoWlanAuthentication
    {
        string Login { get; }
        IL0OpcoWlanServerCertificate ServerCertificate { get; }
    }
}
