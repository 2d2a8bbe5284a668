/*
 * Names six connection states; Unknown is the enum's default zero value.
 */
namespace Galrotro.Core.Contracts
{
    public enum ConnectionStatus
    {
        Unknown,
        Available,
        Established,
        Connecting,
        Disconnecting,
        Invalid
    }
}
