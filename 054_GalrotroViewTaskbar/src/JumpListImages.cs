/*
 * Fixed integer indices for the jump list entries, numbered 0 to 13 in declaration order with no
 * gaps or repeats.
 */
namespace Galrotro.View.Taskbar
{
    /// <summary>
    /// Corresponding Jumplist items
    /// </summary>
    internal static class JumpListImages
    {
        /// <summary>
        /// Each value is a compile-time constant, so code compiled against it holds the number
        /// itself and two entries sharing a number would be indistinguishable.
        /// </summary>
        internal const int Application = 0;
        internal const int Status = 1;
        internal const int Priorities = 2;
        internal const int Usage = 3;
        internal const int Device = 4;
        internal const int Shortcuts = 5;
        internal const int SMS = 6;
        internal const int ConnectLan = 7;
        internal const int ConnectalvoZo = 8;
        internal const int ConnectWlan = 9;
        internal const int ConnectWebsession = 10;
        internal const int ConnectDialUp = 11;
        internal const int VPN = 12;
        internal const int Prepay = 13;
    }
}
