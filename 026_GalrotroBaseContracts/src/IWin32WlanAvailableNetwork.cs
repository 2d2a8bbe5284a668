/*
 * One network from CliWlanGetAvailableNetworkList: profile name, SSID, BSS type, whether it can
 * connect, signal quality, security and its algorithms, and whether it is connected or has a
 * profile.
 */
namespace Galrotro.Base.Contracts
{
    public interface IWin32WlanAvailableNetwork
    {
        string ProfileName { get; }
        bool WildcardSsid { get; }
        string Ssid { get; }
        Win32Dot11BssType BssType { get; }
        bool Connectable { get; }
        int SignalQuality { get; }
        bool SecurityEnabled { get; }
        Win32Dot11AuthAlgorithm AuthAlgorithm { get; }
        Win32Dot11CipherAlgorithm CipherAlgorithm { get; }
        bool Connected { get; }
        bool HasProfile { get; }
    }
}
