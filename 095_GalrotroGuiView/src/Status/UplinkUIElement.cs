/*
 * Shows the upload speed only when the connection's display flags include UpStream, taking the
 * rate and unit from the speed text.
 */
namespace Galrotro.Gui.View.Status
{
    using Galrotro.Gui.Interfaces.Common;
    using Galrotro.Gui.Interfaces.Model;
    using Galrotro.Resources;
    using Galrotro.View.Shared;

    internal sealed class UplinkUIElement : UpDownLinkUIElement
    {
        internal override void Update(IMainConnection connection)
        {
            this.Visible = (connection.StatusToDisplay & ConnectionStatusDisplay.UpStream) != ConnectionStatusDisplay.None;

            // A hidden element skips the base update entirely.
            if (!this.Visible)
            {
                return;
            }

            base.Update(connection);
        }

        protected override void ExtractRate(IMainConnection mainConnection)
        {
            // The speed text is split on spaces. Example: "1.2 Mbit/s" gives rate "1.2" and unit
            // "Mbit/s". Text with no space clears both.
            var links = mainConnection.UplinkSpeed.Split(' ');

            if (links.Length > 1)
            {
                Rate = links[0];
                Unit = links[1];
            }
            else
            {
                Rate = string.Empty;
                Unit = string.Empty;
            }
        }

        internal UplinkUIElement(UIElement parentElement, IManagedToolTipLogicModel managedToolTip)
            : base(parentElement, managedToolTip, Images.Upload_arrow_active, Images.Upload_arrow_inactive)
        {
            TooltipText = Strings.TooltipUploadSpeedSymbol;
        }
    }
}
