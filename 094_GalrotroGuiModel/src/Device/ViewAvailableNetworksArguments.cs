/*
 * Carries the converted networks into the available-networks window and brings back the outcome:
 * whether a network was selected, which one, and whether the window was closed while being
 * updated. Owner can be set only within this assembly.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using Galrotro.Gui.Interfaces.Common;

namespace Galrotro.Gui.Model.Device
{
    internal class ViewAvailableNetworksArguments : IViewAvailableNetworksArguments
    {
        public IEnumerable<IGuiMobileNetwork> MobileNetworks { get; private set; }

        public Form Owner { get; internal set; }

        public bool NetworkWasSelected { get; set; }

        public IGuiMobileNetwork SelectedNetwork { get; set; }

        public bool Updated { get; set; }

        internal ViewAvailableNetworksArguments(IEnumerable<IGuiMobileNetwork> mobileNetworks)
        {
            MobileNetworks = mobileNetworks;
        }
    }
}
