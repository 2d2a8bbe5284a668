/*
 * Writable outcome of a WLAN profile check: allowed and correct flags, PSK and AES/TKIP
 * permission, and a maximum password length.
 */
namespace Galrotro.Gui.Interfaces.Common
{
    public interface ICheckWlanProfileResult
    {
        bool Allowed { get; set; }

        bool Correct { get; set; }

        bool PskAllowed { get; set; }

        bool AesAndTkipAllowed { get; set; }

        int MaxPasswordLength { get; set; }
    }
}
