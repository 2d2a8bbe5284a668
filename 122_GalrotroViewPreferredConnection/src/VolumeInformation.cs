/*
 * A label with an image that shows the data transferred on the main connection. It is hidden for a
 * null connection or when StatusToDisplay lacks the DataTransfer flag, and shows a not-connected
 * text while disconnected. The constructor aligns the text from the current culture's reading
 * direction.
 */
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Windows.Forms;
using Galrotro.Contracts.Model;
using Galrotro.Resources;
using Galrotro.View.Shared;
using D = Galrotro.Resources.Images;

namespace Galrotro.View.PreferredConnection
{
    /// <summary>
    /// Data transfer label with image.
    /// </summary>
    sealed class VolumeInformation : LabelledImage
    {
        public VolumeInformation(Control parent)
            : base(parent)
        {
            // Update(null) runs before the styling below, so the label starts hidden.
            Update(null);

            // Read once at construction, so a later change of the current culture does not realign
            // an existing label.
            IsRightToLeft = CultureInfo.CurrentCulture.TextInfo.IsRightToLeft;
            Font = Appearance.Fonts.Medium;
            ForeColor = Appearance.ForeColor;
            // In a right-to-left culture such as Arabic the text is aligned MiddleRight; otherwise
            // it is aligned MiddleLeft.
            TextAlign = IsRightToLeft ? System.Drawing.ContentAlignment.MiddleRight : System.Drawing.ContentAlignment.MiddleLeft;
            TooltipText = Strings.TooltipDataTransferredSymbol;
            Image = D.VolumenConnected;
        }

        public void Update(IMainConnection mainConnection)
        {
            if (mainConnection == null)
            {
                Visible = false;
                return;
            }

            // The flag test is bitwise, so other status flags set alongside DataTransfer do not
            // affect visibility.
            Visible = (mainConnection.StatusToDisplay & MainConnectionStatus.DataTransfer) != 0;
            Text = mainConnection.IsConnected ? mainConnection.CurrentDataTransfer : Strings.VolumenLabelNotConnected;
        }
    }
}
