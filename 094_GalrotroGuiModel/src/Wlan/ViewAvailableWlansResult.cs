/*
 * Holds the chosen network, which is null until SelectedNetwork is set.
 */
using Galrotro.Gui.Interfaces.Common;

namespace Galrotro.Gui.Model.Wlan
{
    internal class ViewAvailableWlansResult : IViewAvailableWlansResult
    {
        public IGuiWlanNetwork SelectedNetwork { get; set; }
    }
}
