using System.Drawing;

namespace Galrotro.Gui.Interfaces.Common
{
    /// <summary>
    /// A WLAN network row as shown in the network list.
    /// </summary>
    public interface IGuiWlanNetwork
    {

        /// <summary>
        /// Network name (wifi ssid) from information on network object.
        /// </summary>
        string Name { get; }


        /// <summary>
        /// Network mode "Infrastructure" or "AdHoc".
        /// </summary>
        string Mode { get; }


        /// <summary>
        /// Network type from enum.
        /// </summary>
        Bitmap NetworkTypeIcon { get; }


        /// <summary>
        /// Network type tool tip.
        /// </summary>
        string NetworkTypeToolTip { get; }


        /// <summary>
        /// Network security
        /// </summary>
        Bitmap NetworkSecurityIcon { get; }


        /// <summary>
        /// Network security tool tip.
        /// </summary>
        string NetworkSecurityToolTip { get; }


        /// <summary>
        /// Preferred network icon.
        /// <seealso cref="M3IWlanGui.NetTypeStrings.IsPreferred" />
        /// </summary>
        Bitmap NetworkPreferredIcon { get; }


        /// <summary>
        /// Preferred network tool tip.
        /// </summary>
        string NetworkPreferredToolTip { get; }


        /// <summary>
        /// Network signal strength icon.
        /// <seealso cref="M3IWlanGui.NetTypeStrings.GetSignalStrengthIcon"/>
        /// </summary>
        Bitmap NetworkSignalStrengthIcon { get; }

        /// <summary>
        /// Network signal strength tool tip.
        /// </summary>
        string NetworkSignalStrengthToolTip { get; }


        /// <summary>
        /// Network button text.
        /// </summary>
        string ButtonText { get; }
    }
}
