/*
 * Wraps a GPS fix as an IL1Position by copying altitude, latitude, longitude and satellite count
 * from an IJalnetiaPosition once, at construction.
 */
namespace Galrotro.DeviceAccess.Jalnetia
{
    using System;
    using global::Galrotro.Jalnetia.Contracts;
    using global::Galrotro.DeviceAccess.Contracts;

    internal class Position : IL1Position
    {
        #region Constructors (1) 

        internal Position(IJalnetiaPosition jalnetiaPosition)
        {
            // A null source is rejected up front, so the copies below never dereference null.
            if (null == jalnetiaPosition)
            {
                throw new ArgumentNullException("jalnetiaPosition");
            }

            // Values are read only once here, so later changes in the source object are not
            // reflected, and the private setters keep this snapshot fixed.
            Altitude = jalnetiaPosition.Altitude;
            Latitude = jalnetiaPosition.Latitude;
            Longitude = jalnetiaPosition.Longitude;
            NumberOfSatellites = jalnetiaPosition.NumberOfSatellites;
        }

        #endregion Constructors 

        #region Properties (4) 

        // <summary>
        // The altitude.
        // </summary>
        public double Altitude { get; private set; }

        // <summary>
        // The latitude.
        // </summary>
        public double Latitude { get; private set; }

        // <summary>
        // The longitude.
        // </summary>
        public double Longitude { get; private set; }

        // <summary>
        // Gets the number of satellites tracking the position.
        // </summary>
        public int NumberOfSatellites { get; private set; }

        #endregion Properties 
    }
}
