/*
 * Turns a dial-up connection into the text, visibility and special state of a connection link;
 * UpdateFrom resets the shared state first, then fills it in only when the connection's service is
 * a dial-up service.
 */
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Data;

namespace Galrotro.View.Shared
{
    public class DefaultDialUpUpdateStrategy : SpecialConnectionStateLinkUpdateStrategyBase, ILinkUpdateStrategy
    {

        public ServiceType Mode
        {
            get { return ServiceType.DialUp; }
        }

        public void UpdateFrom(IMainConnection connection)
        {
            // Reset leaves Text alone, so for a service that is not dial-up the link is hidden but
            // keeps its last text.
            this.Reset();

            IDialUpService service = connection.Service as IDialUpService;
            if (service != null)
            {
                this.Visible = true;
                this.SpecialState = SpecialState.AvailableNetworks;

                if (service.AvailableProfiles)
                {
                    if (connection.IsConnected)
                    {
                        // With profiles available and connected, a name of Office and a networks
                        // value N give "Office (N)"; when disconnected, only N is shown.
                        this.Text = string.Format("{0} ({1})", connection.ConnectionName, service.AvailableNetworks);
                    }
                    else
                    {
                        this.Text = string.Format("{0}", service.AvailableNetworks);
                    }
                }
                else
                {
                    this.Text = string.Format("{0}", service.NoAvailableNetworks);
                }
            }
        }
    }
}
