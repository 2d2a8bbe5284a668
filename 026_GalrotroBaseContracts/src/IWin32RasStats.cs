/*
 * Connection statistics: bytes sent, bytes received and connection duration.
 */
namespace Galrotro.Base.Contracts
{
    public interface IWin32RasStats
    {
        int BytesXmited { get; }
        int BytesRcved { get; }
        int ConnectDuration { get; }
    }
}
