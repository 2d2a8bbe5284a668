/*
 * Passes on the networks to show, keeping the given sequence reference, plus a new result object
 * whose SelectedNetwork starts null.
 */
using System.Collections.Generic;

using Galrotro.Gui.Interfaces.Common;

namespace Galrotro.Gui.Model.Wlan
{
    internal class ViewAvailableWlansArguments : IViewAvailableWlansArguments
    {
        public IEnumerable<IGuiWlanNetwork> WlanNetworks { get; private set; }
        public IViewAvailableWlansResult Result { get; private set; }

        internal ViewAvailableWlansArguments(IEnumerable<IGuiWlanNetwork> wlanNetworks)
        {
            WlanNetworks = wlanNetworks;
            Result = new ViewAvailableWlansResult();
        }
    }
}
