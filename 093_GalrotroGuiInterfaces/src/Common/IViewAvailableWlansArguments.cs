/*
 * Offers WLAN networks to choose from, and a result object whose settable SelectedNetwork returns
 * the choice.
 */
using System.Collections.Generic;
using Galrotro.Data;

namespace Galrotro.Gui.Interfaces.Common
{
  public interface IViewAvailableWlansResult
  {
    IGuiWlanNetwork SelectedNetwork { get; set; }
  }

  public interface IViewAvailableWlansArguments
  {
    IEnumerable<IGuiWlanNetwork> WlanNetworks { get; }
    IViewAvailableWlansResult Result { get; }
  }
}
