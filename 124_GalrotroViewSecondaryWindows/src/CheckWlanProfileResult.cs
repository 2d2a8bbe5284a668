/*
 * A plain settable holder for a WLAN profile check outcome: permission and correctness flags, PSK
 * and AES/TKIP permission, and a maximum password length.
 */
namespace Galrotro.View.SecondaryWindows
{
    internal class CheckWlanProfileResult :Galrotro.Gui.Interfaces.Common.ICheckWlanProfileResult
    {
        public bool Allowed { get; set; }

        public bool Correct { get; set; }

        public bool PskAllowed { get; set; }

        public bool AesAndTkipAllowed { get; set; }

        public int MaxPasswordLength { get; set; }

    }
}
