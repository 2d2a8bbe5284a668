/*
 * After Reset, a connection whose Service is an IDialUpService shows the link as visible, in the
 * Searching state, with AvailableNetworks as its text. Any other service keeps the reset state.
 */
using Galrotro.Data;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.View.Shared;

namespace Galrotro.Gui.View.PreferredConnection
{
  public class StandardViewDialUpUpdateStrategy : SpecialConnectionStateLinkUpdateStrategyBase, ILinkUpdateStrategy
  {
    public ServiceType Mode
    {
      get { return ServiceType.DialUp; }
    }

    public void UpdateFrom(IMainConnection connection)
    {
      Reset();

      var dialUpService = connection.Service as IDialUpService;
      if (dialUpService != null)
      {
        Visible = true;
        SpecialState = SpecialState.Searching;
        // string.Format turns a null argument into an empty string.
        Text = string.Format("{0}", dialUpService.AvailableNetworks);
      }
    }
  }
}
