/*
 * Outcome of the device settings dialog: a success flag and two UltraCard SIM flags.
 */
namespace Galrotro.Gui.Interfaces.Common
{
    public interface IDeviceSettingsResult
    {
        bool Success { get; set; }
        bool UltraCardSimNotificationIsNeeded { get; set; }
        bool UltraCardSimShouldBeMaster { get; set; }
    }
}
