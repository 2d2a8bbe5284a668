/*
 * Outcome of a save: whether the WLAN profile was saved.
 */
namespace Galrotro.Gui.Interfaces.Common
{
    public interface ISaveWlanProfileResult
    {
        bool ProfileIsSaved { get; set; }
    }
}
