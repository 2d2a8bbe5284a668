namespace Galrotro.View.Status
{
    using Galrotro.Contracts.Common;
    using Galrotro.Contracts.Model;
    using Galrotro.Data;
    using Galrotro.View.Shared;

    /// <summary>
    /// Represents a <see cref="StatusView"/> dial up update strategy.</summary>
    public class StatusViewDialUpUpdateStrategy : SpecialConnectionStateLinkUpdateStrategyBase, ILinkUpdateStrategy
    {
        /// <summary>
        /// Gets the mode that corresponds to this update strategy.
        /// </summary>
        public ServiceType Mode
        {
            get  { return ServiceType.DialUp; }
        }

        /// <summary>
        /// Indicates that the implementer should update its status with the supplied connection.
        /// </summary>
        /// <param name="connection">A conforming connection object.</param>
        public void UpdateFrom(IMainConnection connection)
        {
            // Reset runs first, so a service that is not dial-up leaves the link in its reset
            // state.
            Reset();
            var dialUp = connection.Service as IDialUpService;
            if (dialUp != null)
            {
                Visible = true;
                SpecialState = SpecialState.Bold;
                // For example, name "X" with 3 available networks gives "X (3)", shown bold.
                Text = string.Format("{0} ({1})", connection.ConnectionName, dialUp.AvailableNetworks);
            }
        }

    }
}
