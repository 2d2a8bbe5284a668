/*
 * Holds the display text, icons and tooltips for one WLAN network entry, settable only within the
 * assembly, plus the core connection the entry was built from.
 */
using System.Drawing;

using Galrotro.Core.Contracts;
using Galrotro.Gui.Interfaces.Common;

namespace Galrotro.Gui.Model.Wlan
{
    internal class GuiWlanNetwork : IGuiWlanNetwork
    {
        public string Name { get; internal set; }
        public string Mode { get; internal set; }
        public Bitmap NetworkTypeIcon { get; internal set; }
        public string NetworkTypeToolTip { get; internal set; }
        public Bitmap NetworkSecurityIcon { get; internal set; }
        public string NetworkSecurityToolTip { get; internal set; }
        public Bitmap NetworkPreferredIcon { get; internal set; }
        public string NetworkPreferredToolTip { get; internal set; }
        public Bitmap NetworkSignalStrengthIcon { get; internal set; }
        public string NetworkSignalStrengthToolTip { get; internal set; }
        public string ButtonText { get; internal set; }
        /// <summary>
        /// Set only by the constructor, linking the displayed entry back to its core connection.
        /// </summary>
        internal IL2WlanConnection CoreConnection { get; private set; }
        /// <summary>
        /// Defaults to false until assembly code sets it.
        /// </summary>
        internal bool ShouldBeConnected { get; set; }

        internal GuiWlanNetwork(IL2WlanConnection coreConnection)
        {
            CoreConnection = coreConnection;
        }
    }
}
