/*
 * Shows the data volume transferred on a connection. Visibility follows the Usage flag in
 * StatusToDisplay, and null hides it. The text is CurrentDataTransfer, or a not-connected label.
 * The constructor also sets the font, colour and text alignment.
 */
using System.Globalization;
using System.Windows.Forms;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Gui.Interfaces.Model;
using Galrotro.Resources;
using Galrotro.View.Shared;
using Appearance = Galrotro.View.Shared.Appearance;

namespace Galrotro.Gui.View.PreferredConnection
{
  internal sealed class VolumeInformation : LabelledImage
  {
    internal void Update(IMainConnection mainConnection)
    {
      if (mainConnection == null)
      {
        Visible = false;
        return;
      }
      Visible = ((mainConnection.StatusToDisplay & ConnectionStatusDisplay.Usage) != 0);
      Text = mainConnection.IsConnected ? mainConnection.CurrentDataTransfer : Strings.VolumenLabelNotConnected;
    }

    internal VolumeInformation(Control parent, IManagedToolTipLogicModel managedToolTip)
      : base(parent, managedToolTip)
    {
      Update(null);
      IsRightToLeft = CultureInfo.CurrentCulture.TextInfo.IsRightToLeft;
      Font = Appearance.Fonts.Medium;
      ForeColor = Appearance.ForeColor;
      // This reads IsRightToLeft from the line above, so it must come after it. Right-to-left
      // cultures align text MiddleRight, and all others MiddleLeft.
      TextAlign = IsRightToLeft
                    ? System.Drawing.ContentAlignment.MiddleRight
                    : System.Drawing.ContentAlignment.MiddleLeft;
      TooltipText = Strings.TooltipDataTransferredSymbol;
      Image = Images.VolumenConnected;
    }
  }
}
