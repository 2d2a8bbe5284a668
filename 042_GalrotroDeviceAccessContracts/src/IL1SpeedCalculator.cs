/*
 * Declares a contract that takes received and transmitted byte counts and returns downlink and
 * uplink speeds through out parameters, exposing two stored byte totals and a reset.
 */
namespace Galrotro.DeviceAccess.Contracts
{
    public interface IL1SpeedCalculator
    {
        long OldDLBytes { get; }
        long OldULBytes { get; }

        void CalculateSpeed(
            long bytesReceived,
            long bytesTransmitted,
            out long  downlinkSpeed,
            out long uplinkSpeed);

        void CalculateEx(
            long bytesReceived,
            long bytesTransmitted,
            out long downlinkSpeed,
            out long uplinkSpeed);

        void ResetMeasurement();
    }
}
