/*
 * Shows the main connection's downlink speed as a value and a unit beside an arrow image. It is
 * visible only while the connection's display flags include the downlink.
 */
namespace Galrotro.Gui.View.Status
{
    using System;
    using Galrotro.Gui.Interfaces.Common;
    using Galrotro.Gui.Interfaces.Model;
    using Galrotro.Resources;
    using Galrotro.View.Shared;
    using Strings = Galrotro.Resources.Strings;

    internal sealed class DownlinkUIElement : UpDownLinkUIElement
    {
        internal override void Update(IMainConnection connection)
        {
            // Hidden unless the connection asks for the downlink status; hidden elements skip all
            // update work.
            this.Visible = (connection.StatusToDisplay & ConnectionStatusDisplay.Downlink) != 0;
            if (!this.Visible)
            {
                return;
            }

            base.Update(connection);
        }

        protected override void ExtractRate(IMainConnection mainConnection)
        {
            // The speed text is split at spaces, so "12.5 Mbps" gives Rate "12.5" and Unit "Mbps";
            // any third token is ignored.
            var rateAndUnit = mainConnection.DownlinkSpeed.Split(' ');
            if (rateAndUnit.Length > 1)
            {
                this.Rate = rateAndUnit[0];
                this.Unit = rateAndUnit[1];
            }
            else
            {
                // A single token such as "0" empties both parts, which counts as a change and
                // forces a repaint if they held text before.
                this.Rate = string.Empty;
                this.Unit = string.Empty;
            }
        }

        internal DownlinkUIElement(UIElement parentElement, IManagedToolTipLogicModel managedToolTip)
            : base(parentElement, managedToolTip, Images.Download_arrow_active, Images.Download_arrow_inactive)
        {
            this.TooltipText = Strings.TooltipDownloadSpeedSymbol;
        }
    }
}
