/*
 * Shows how long a connection has been up. Null hides it. Otherwise the TimeConnected flag in
 * StatusToDisplay decides visibility, and the text is the connection time or a not-connected
 * label.
 */
using System.Windows.Forms;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Gui.Interfaces.Model;
using Galrotro.Resources;
using Galrotro.View.Shared;

namespace Galrotro.Gui.View.PreferredConnection
{
  internal sealed class TimeInformation : LabelledImage
  {
    internal void Update(IMainConnection mainConnection)
    {
      if (mainConnection == null)
      {
        Visible = false;
        return;
      }
      Visible = ((mainConnection.StatusToDisplay & ConnectionStatusDisplay.TimeConnected) != 0);
      Text = mainConnection.IsConnected ? mainConnection.ConnectionTime.ToString() : Strings.TimeLabelNotConnected;
    }

    internal TimeInformation(Control parent, IManagedToolTipLogicModel managedToolTip)
      : base(parent, managedToolTip)
    {
      // Calling Update(null) makes the control start hidden until a real connection arrives.
      Update(null);
      TooltipText = Strings.TooltipTimeConnectedSymbol;
      Image = Images.TimeConnected;
    }
  }
}
