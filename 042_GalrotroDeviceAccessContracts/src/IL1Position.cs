/*
 * A position fix: latitude, longitude and altitude as doubles, plus the satellite count.
 */
using System;

namespace Galrotro.DeviceAccess.Contracts
{
    public interface IL1Position
    {
        Double Latitude { get; }
        Double Longitude { get; }
        Double Altitude { get; }
        Int32 NumberOfSatellites { get; }
    }
}
