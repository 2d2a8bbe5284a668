/*
 * Tracks one cached GPS state that two notification methods overwrite. Device-state reports set
 * not present, off, or a provisional no-fix state. Fix-quality reports choose between fix and no
 * fix. The most recent call wins, so a later ON device report turns a known fix back into no fix.
 */
using Galrotro.Positioning;

namespace RalnoRen
{
    internal enum GPSSystemState
    {

          EGpsUninitialized = 0,
          EGpsDeviceNotPresent = 1,
          EGpsDeviceOff = 2,
          EGpsDeviceHasFix = 3,
          EGpsDeviceHasNoFix = 4,

    }

    /// <summary>
    /// Represents an GPS caching class that hold pertinent GPS state
    /// </summary>
    public class GPSStateCache
    {

        /// <summary>
        /// Starts as EGpsUninitialized, the zero value, until the first notification arrives.
        /// </summary>
        private GPSSystemState state;
        internal GPSSystemState State { get { return state; } set { state = value; } }


        internal void NotifyGpsDeviceState(GpsDeviceState gpsDeviceState)
        {

            // Device states not listed here leave the cached state unchanged.
            switch (gpsDeviceState)
            {
                case (GpsDeviceState.GPS_NOT_PRESENT):
                    this.state = GPSSystemState.EGpsDeviceNotPresent;
                    break;
                case (GpsDeviceState.GPS_OFF):
                    this.state = GPSSystemState.EGpsDeviceOff;
                    break;
                case (GpsDeviceState.GPS_ON):
                    this.state = GPSSystemState.EGpsDeviceHasNoFix;
                    break;

            }
        }


        internal void NotifyGpsFixQuality(FIX_QUALITY fixQuality)
        {
            if (fixQuality == FIX_QUALITY.NONZERO)
            {
                this.state = GPSSystemState.EGpsDeviceHasFix;
            }
            else
            {
                this.state = GPSSystemState.EGpsDeviceHasNoFix;
            }
        }
    }
}
