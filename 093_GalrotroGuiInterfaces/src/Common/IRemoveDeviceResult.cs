/*
 * Outcome of removing a device, held in a single success flag.
 */
namespace Galrotro.Gui.Interfaces.Common
{
    public interface IRemoveDeviceResult
    {
        bool Success { get; set; }
    }
}
