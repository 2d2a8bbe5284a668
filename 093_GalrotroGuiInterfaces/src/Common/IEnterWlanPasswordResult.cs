/*
 * Outcome of the WLAN password dialog, held in a single success flag.
 */
namespace Galrotro.Gui.Interfaces.Common
{
    public interface IEnterWlanPasswordResult
    {
        bool Success { get; set; }
    }
}
