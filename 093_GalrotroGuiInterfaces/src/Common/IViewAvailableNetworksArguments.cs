/*
 * Gives a selection view the mobile networks and an owner form. Its settable members carry back
 * whether and which network was chosen, and an update flag.
 */
using System.Windows.Forms;
using System.Collections.Generic;
using Galrotro.Data;

namespace Galrotro.Gui.Interfaces.Common
{
  public interface IViewAvailableNetworksArguments
  {
    IEnumerable<IGuiMobileNetwork> MobileNetworks { get; }
    Form Owner { get; }
    bool NetworkWasSelected { get; set; }
    IGuiMobileNetwork SelectedNetwork { get; set; }
    bool Updated { get; set; }
  }
}
