using System.Windows.Forms;
using Galrotro.Data;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Gui.Interfaces.Model;
using Galrotro.Resources;
using Galrotro.View.Shared;

namespace Galrotro.Gui.View.PreferredConnection
{
  /// <summary>
  /// VPN label with its state picture; shown only while connected and while the VPN state has a
  /// picture (connected, lost, not required), as in the status view's connection control.
  /// </summary>
  internal sealed class VpnInformation : LabelledImage
  {
    internal void Update(IMainConnection mainConnection)
    {
      var indicator = mainConnection != null && mainConnection.IsConnected ? mainConnection.VPNIndicator : VpnIndicator.NotConnected;
      switch (indicator)
      {
        case VpnIndicator.Connected:
          Image = Images.VPN_connected_18x18;
          break;
        case VpnIndicator.Broken:
          Image = Images.VPN_connection_lost_18x18;
          break;
        case VpnIndicator.NotRequired:
          Image = Images.VPN_not_required_18x18;
          break;
        default:
          Visible = false;
          Image = null;
          Text = string.Empty;
          return;
      }
      Text = Strings.ConnectionIndLabel;
      Visible = true;
    }

    internal VpnInformation(Control parent, IManagedToolTipLogicModel managedToolTip)
      : base(parent, managedToolTip)
    {
      // Starts hidden until a connection is supplied.
      Update(null);
    }
  }
}
