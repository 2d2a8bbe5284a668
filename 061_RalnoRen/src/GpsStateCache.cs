/*
 * Keeps the most recent GPS device state, translated into the system-state enum, so that it can be
 * read later through State. Before any notification the field holds its enum default.
 */
using Galrotro.MisaliaApi.Contracts;

namespace RalnoRen
{
    public class GpsStateCache
    {
        GpsSystemState _state;
        internal GpsSystemState State { get { return _state; } }

        /// <summary>
        /// Each known device state maps one-to-one onto a system state. An unrecognised value falls
        /// to the default branch and leaves the previous state unchanged.
        /// </summary>
        internal void NotifyGpsDeviceState(GpsDeviceState gpsDeviceState)
        {
            switch (gpsDeviceState)
            {
                case GpsDeviceState.GpsDeviceNotPresent: 
                    _state = GpsSystemState.EGpsDeviceNotPresent; 
                    break;

                case GpsDeviceState.GpsDeviceOff: 
                    _state = GpsSystemState.EGpsDeviceOff; 
                    break;

                case GpsDeviceState.GpsDeviceHasNoFix:
                    _state = GpsSystemState.EGpsDeviceHasNoFix;
                    break;

                case GpsDeviceState.GpsDeviceHasFix:
                    _state = GpsSystemState.EGpsDeviceHasFix;
                    break;

                case GpsDeviceState.GpsDeviceNotResponding: 
                    _state = GpsSystemState.EGpsDeviceNotResponding; 
                    break;

                default:
                    break;
            }
        }
    }
}
