using System;
using System.Globalization;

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
            // Parses and formats with the invariant culture, so '.' is the decimal separator;
            // a non-numeric value throws.
            get { return Math.Round(Convert.ToDouble(_latitude, CultureInfo.InvariantCulture), 6).ToString(CultureInfo.InvariantCulture); }
        }

        /// <summary>
        /// Longitude using 6 decimal digits
        /// </summary>
        public string LongitudeTo6DecimalPlaces
        {
            // Same culture handling as the latitude property.
            get { return Math.Round(Convert.ToDouble(_longitude, CultureInfo.InvariantCulture), 6).ToString(CultureInfo.InvariantCulture); }
        }
    }
}
