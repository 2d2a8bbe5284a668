using System;

namespace RalnoRen
{
    /// <summary>
    /// Class used to store the latitude and longitude position of MyLocation
    /// </summary>
    public class MyLocationPositioningData
    {
        private readonly string _latitude;
        private readonly string _longitude;

        public MyLocationPositioningData(string latitude, string longitude)
        {
            _latitude = latitude;
            _longitude = longitude;
        }

        /// <summary>
        /// Latitude
        /// </summary>
        public string Latitude
        {
            get { return _latitude; }
        }

        /// <summary>
        /// Longitude
        /// </summary>
        public string Longitude
        {
            get { return _longitude; }
        }

        /// <summary>
        /// Latitude using 6 decimal digits
        /// </summary>
        public string LatitudeTo6DecimalPlaces
        {
            // Parses with the current culture, so a '.' latitude can misparse where ',' is the
            // decimal separator; a non-numeric value throws.
            get { return Math.Round(Convert.ToDouble(_latitude), 6).ToString(); }
        }

        /// <summary>
        /// Longitude using 6 decimal digits
        /// </summary>
        public string LongitudeTo6DecimalPlaces
        {
            // Same culture dependence as the latitude property.
            get { return Math.Round(Convert.ToDouble(_longitude), 6).ToString(); }
        }
    }
}
