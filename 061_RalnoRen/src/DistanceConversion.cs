/*
 * Converts distance strings between metres, kilometres and miles, parsing and formatting with the
 * invariant culture so '.' is always the decimal separator. Each method returns an empty string
 * for null, empty or unparsable input instead of throwing. The metre-to-mile path reuses the
 * kilometre-to-mile conversion.
 */
using System;
using System.Globalization;

namespace RalnoRen
{
    /// <summary>
    /// Helper class to support the Metric / Imperial distance conversion
    /// </summary>
    public class DistanceConversion
    {
        /// <summary>
        /// Divides by 1.609344 kilometres per mile and rounds to two places, so "10" gives 6.2137…
        /// and returns "6.21".
        /// </summary>
        internal static string ConvertKmToMiles(string strKm)
        {
            if (string.IsNullOrEmpty(strKm)) return string.Empty;
            try
            {
                var km = Double.Parse(strKm, CultureInfo.InvariantCulture);
                var miles = Math.Round(km / 1.609344, 2);
                var strMiles = miles.ToString(CultureInfo.InvariantCulture.NumberFormat);
                return strMiles;
            }
            catch (Exception)
            {
                return String.Empty;
            }

        }

        internal static string ConvertMToMiles(string strM)
        {
            if (string.IsNullOrEmpty(strM)) return String.Empty;
            try
            {
                //remove any decimal from string before parsing
                if (strM.Contains(".")) strM = strM.Remove(strM.IndexOf("."));

                // The fraction is already cut off here, so "1609.9" becomes 1609 m, then 1.609 km,
                // and finally 0.99979… rounded to "1" mile.
                var m = Convert.ToInt32(strM, CultureInfo.InvariantCulture.NumberFormat);
                var km = m / 1000.0;
                return ConvertKmToMiles(km.ToString(CultureInfo.InvariantCulture.NumberFormat));
            }
            catch (Exception)
            {
                return String.Empty;
            }

        }

        internal static string ConvertMtoKm(string m)
        {
            if (string.IsNullOrEmpty(m))
                return string.Empty;

            try
            {
                var km = Double.Parse(m, CultureInfo.InvariantCulture);
                // Plain division with no rounding, so "1500" gives "1.5".
                km = km / 1000;
                return km.ToString(CultureInfo.InvariantCulture.NumberFormat);
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        internal static string ConvertKmtoM(string km)
        {
            if (string.IsNullOrEmpty(km))
                return string.Empty;

            try
            {
                var m = Double.Parse(km, CultureInfo.InvariantCulture);
                // For example, "2.5" gives "2500".
                m = m * 1000;
                return m.ToString(CultureInfo.InvariantCulture.NumberFormat);
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }
    }
}
