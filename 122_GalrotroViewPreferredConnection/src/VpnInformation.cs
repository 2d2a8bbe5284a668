/*
 * A label with an image for the VPN status of the main connection. Any connection not in the
 * Connected state is treated as NA. The private Update maps each indicator value to visibility,
 * text and image: NA and Disabled hide the label, while Fail, Pass and NotRequired show the same
 * text with different images.
 */
using System.Windows.Forms;
using Galrotro.Contracts.Model;
using Galrotro.Data;
using Galrotro.Resources;
using Galrotro.View.Shared;
using D = Galrotro.Resources.Images;

namespace Galrotro.View.PreferredConnection
{
    /// <summary>
    /// Vpn information label with image.
    /// </summary>
    public class VpnInformation : LabelledImage
    {
        public VpnInformation(Control parent) : base(parent)
        {
            // Goes through the NA branch, so the label starts hidden with no image and empty text.
            Update(VpnIndicator.NA);
        }

        /// <summary>
        /// mainConnection must not be null, because State is read without a check, unlike the time
        /// and volume labels.
        /// </summary>
        public void Update(IMainConnection mainConnection)
        {
            if (mainConnection.State != State.Connected)
            {
                Update(VpnIndicator.NA);
                return;
            }
            // Reached only for a Connected connection, so its own VPNIndicator decides the
            // display.
            Update(mainConnection.VPNIndicator);
        }

        /// <summary>
        /// An indicator value not listed in the switch leaves visibility, text and image as they
        /// were.
        /// </summary>
        private void Update(VpnIndicator indicator)
        {
            switch (indicator)
            {
                case VpnIndicator.NA:
                    case VpnIndicator.Disabled:
                    Visible = false;
                    Image = null;
                    Text = string.Empty;
                    break;

                case VpnIndicator.Fail:
                    Visible = true;
                    Text = Strings.ConnectionIndLabel;
                    Image = D.VPN_connection_lost_18x18;
                    break;

                case VpnIndicator.Pass:
                    Visible = true;
                    Text = Strings.ConnectionIndLabel;
 
                    Image = D.VPN_connected_18x18;
                    break;

                case VpnIndicator.NotRequired:
                    Visible = true;
                    Text = Strings.ConnectionIndLabel;
                    Image = D.VPN_not_required_18x18;
                    break;
            }
        }
    }
}
