namespace Galrotro.Jalnetia.Contracts
{
    /// <summary>
    /// Position fix; the satellite count leaves out WAAS satellites.
    /// </summary>
    public interface IJalnetiaPosition
    {
        //Properties

        /// <summary>
        /// Latitute
        /// </summary>
        double Latitude { get; }


        /// <summary>
        /// Longitude
        /// </summary>
        double Longitude { get; }


        /// <summary>
        /// Altitude
        /// </summary>
        double Altitude { get; }


        /// <summary>
        /// Number of satellites in use non-WAAS
        /// </summary>
        int NumberOfSatellites { get; }
    }
}
