/*
 * Fills the status link for dial-up connections.
 */
namespace Galrotro.Gui.View.Status
{
    using Galrotro.Data;
    using Galrotro.Gui.Interfaces.Common;
    using Galrotro.View.Shared;

    public class StatusViewDialUpUpdateStrategy : SpecialConnectionStateLinkUpdateStrategyBase, ILinkUpdateStrategy
    {
        public ServiceType Mode
        {
            get
            {
                return ServiceType.DialUp;
            }
        }

        public void UpdateFrom(IMainConnection connection)
        {
            // The link is reset first, so a connection whose service is not a dial-up service
            // leaves it in the reset state.
            Reset();
            var dialUpService = connection.Service as IDialUpService;
            if (dialUpService != null)
            {
                Visible = true;
                SpecialState = SpecialState.Green;
                // Example: name "Home" with 3 available networks gives "Home (3)".
                Text = string.Format("{0} ({1})", connection.ConnectionName, dialUpService.AvailableNetworks);
            }
        }
    }
}
