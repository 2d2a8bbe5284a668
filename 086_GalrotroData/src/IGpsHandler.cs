/*
 * Contract for switching GPS on or off, running positioning and reading the current position.
 */
using System.Runtime.InteropServices;

namespace Galrotro.Data
{
    [ComVisible(false)]
    public interface IGpsHandler
    {
        void DisableGps(bool force);
        void EnableGps();
        void StartPositioning(bool useGps);
        void StopPositioning();
        GpsPosition GetPositionData();
    }
}
