/*
 * Shows the downlink speed as a rate and unit. The element is hidden whenever the connection's
 * status flags lack Downlink.
 */
using Galrotro.View.Shared;
using Galrotro.Contracts.Model;
using Galrotro.Resources;

namespace Galrotro.View.Status
{
    /// <summary>
    /// Used to display the downlink connection speed
    /// </summary>
    internal sealed class DownlinkUIElement : UpDownLinkUIElement
    {
        /// <summary>
        /// Initializes an instance of the DownlinkUIElement class
        /// </summary>
        /// <param name="parentElement">The parent element</param>
        public DownlinkUIElement(UIElement parentElement)
            : base(parentElement, Images.Download_arrow_active, Images.Download_arrow_inactive)
        {
            TooltipText = Strings.TooltipDownloadSpeedSymbol;
        }

        public override void Update(IMainConnection connection)
        {
            // Visibility is recomputed from the Downlink bit on each update, so the element can
            // reappear later.
            Visible = (connection.StatusToDisplay & ConnectionStatuses.Downlink) != 0;

            if (!Visible)
                return;

            // While hidden, base.Update is not called.
            base.Update(connection);
        }

        protected override void ExtractRate(IMainConnection mainConnection)
        {
            // Splits on single spaces, so "1.5 Mbps" gives Rate "1.5" and Unit "Mbps". Any further
            // parts are ignored.
            string [] rawRate = mainConnection.DownlinkSpeed.Split(' ');
            if (rawRate.Length > 1)
            {
                Rate = rawRate[0];
                Unit = rawRate[1];
            }
            else
            {
                // A value with no space, such as "1.5", clears both Rate and Unit rather than
                // showing a rate without a unit.
                Rate = string.Empty;
                Unit = string.Empty;
            }
        }
    }
}
