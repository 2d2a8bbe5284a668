/*
 * A label with an image that shows connected time. It is hidden for a null connection or when
 * StatusToDisplay lacks the ConnectionTime flag.
 */
using System.Windows.Forms;
using Galrotro.Contracts.Model;
using Galrotro.Resources;
using Galrotro.View.Shared;
using D = Galrotro.Resources.Images;

namespace Galrotro.View.PreferredConnection
{
    /// <summary>
    /// Time information label with image.
    /// </summary>
    sealed class TimeInformation : LabelledImage
    {
        public TimeInformation(Control parent) : base(parent)
        {
            // Update(null) runs before the tooltip and image are set, so the label starts hidden.
            Update(null);

            TooltipText = Strings.TooltipTimeConnectedSymbol;
            Image = D.TimeConnected;
        }

        public void Update(IMainConnection mainConnection)
        {
            if(mainConnection == null)
            {
                Visible = false;
                return;
            }

            Visible = (mainConnection.StatusToDisplay & MainConnectionStatus.ConnectionTime) != 0;
            // Visibility follows only the flag, so while disconnected a visible label shows the
            // not-connected text rather than a time.
            Text = mainConnection.IsConnected ? mainConnection.ConnectionTime.ToString() : Strings.TimeLabelNotConnected;
        }
    }
}
