using Galrotro.Diagnostics;
using GpsDeviceState = Galrotro.MisaliaApi.Contracts.GpsDeviceState;

namespace RalnoRen
{
    /// <summary>
    /// The answers to the map's GPS switch: an enabled GPS waits for its fix, one that could not be enabled counts
    /// as not present, a disabled one as present and turned off.
    /// </summary>
    public partial class ApplicationModel
    {
        private void LocationNotifyEnableGps(bool enabled)
        {
            Logger.Log("LocationNotifyEnableGps(" + enabled + ")");
            HandleGpsDeviceStateChange(enabled ? GpsDeviceState.GpsOnNoFix : GpsDeviceState.GpsNotPresent);
        }

        private void LocationNotifyDisableGps(bool disabled)
        {
            Logger.Log("LocationNotifyDisableGps(" + disabled + ")");
            HandleGpsDeviceStateChange(GpsDeviceState.GpsDevicePresentAndTurnedOff);
        }
    }
}
