/*
 * Read-only view of a WLAN profile. It holds the SSID, password, preferred and auto-VPN flags,
 * plus the character, connection mode, connection type and encryption type. SecurityType is typed
 * as L2WlanAuthenticationType.
 */
using Galrotro.Core.Contracts;

namespace Galrotro.Contracts.Common
{
    public interface IWlanProfileViewData
    {
        L2WlanSystemProfileCharacterType CharacterType { get; }
        L2WlanConnectionProfileMode ConnectionMode { get; }
        L2WlanConnectionType ConnectionType { get; }
        L2WlanEncryptionType EncryptionType { get; }
        bool IsAutoVpn { get; }
        bool IsPreferred { get; }
        string Password { get; }
        L2WlanAuthenticationType SecurityType { get; }
        string Ssid { get; }
    }
}
