/*
 * Declares a calculator that turns received and transmitted byte counts into downlink and uplink
 * speeds, returned through out parameters. It exposes old downlink and uplink byte counts and can
 * reset its measurement.
 */
namespace Galrotro.DeviceAccess.Interfaces
{
   internal interface ISpeedCalculator
   {
      void CalculateSpeed(long bytesReceived, long bytesTransmitted, out long downlinkSpeed, out long uplinkSpeed);

      void CalculateEx(long bytesReceived, long bytesTransmitted, out long downlinkSpeed, out long uplinkSpeed);

      void ResetMeasurement();

      long OldDLBytes { get; }
      long OldULBytes { get; }
   }
}
