/*
 * Holds a GPS fix with altitude, latitude, longitude and satellite count; the constructor sets
 * accuracy to 1.0 and the type to Gps, and only this assembly can change the values.
 */
using System;
using Galrotro.MisaliaApi.Contracts;

namespace Galrotro.MisaliaApi {
    internal class GpsPositionData : IGpsPositionData {

        internal GpsPositionData() {
            Accuracy = 1.0;
            Type = PositionDataType.Gps;
        }

        /// <summary>
        /// Compares all six properties, the doubles by exact equality, so fixes that differ in any
        /// coordinate digit are unequal.
        /// </summary>
        internal bool Equals(GpsPositionData obj) {
            return Accuracy == obj.Accuracy && Altitude == obj.Altitude && Latitude == obj.Latitude
                && Longitude == obj.Longitude && NumberOfSatellites == obj.NumberOfSatellites
                && Type == obj.Type;
        }

        public double Altitude {
            get;
            internal set;
        }

        public int NumberOfSatellites {
            get;
            internal set;
        }

        public double Latitude {
            get;
            internal set;
        }

        public double Longitude {
            get;
            internal set;
        }

        public double Accuracy {
            get;
            internal set;
        }

        public PositionDataType Type {
            get;
            internal set;
        }
    }
}
