/*
 * Shows upload speed. It is hidden unless the connection's StatusToDisplay includes the Uplink
 * flag. When visible, the base update runs, and ExtractRate splits the connection's UplinkSpeed
 * string into the base class's Rate and Unit.
 */
using Galrotro.Contracts.Model;
using Galrotro.Resources;
using Galrotro.View.Shared;

namespace Galrotro.View.Status
{
    internal sealed class UplinkUIElement : UpDownLinkUIElement
    {
        public UplinkUIElement(UIElement parentElement) :
            base(parentElement, Images.Upload_arrow_active, Images.Upload_arrow_inactive)
        {
            TooltipText = Strings.TooltipUploadSpeedSymbol;
        }

        public override void Update(IMainConnection connection)
        {
            Visible = (connection.StatusToDisplay & ConnectionStatusComponentsToDisplay.Uplink) != 0;

            // While hidden, the base update is skipped, so the last rate and unit remain until the
            // element is shown again.
            if (!Visible)
            {
                return;
            }

            base.Update(connection);
        }

        protected override void ExtractRate(IMainConnection mainConnection)
        {
            string transfer = mainConnection.UplinkSpeed;
            string[] split = transfer.Split(' ');

            // A speed like "12.5 kB/s" gives Rate "12.5" and Unit "kB/s". A string without a space
            // clears both, and any parts after the second are dropped.
            if (split.Length > 1)
            {
                Rate = split[0];
                Unit = split[1];
            }
            else
            {
                Rate = string.Empty;
                Unit = string.Empty;
            }
        }
    }
}
