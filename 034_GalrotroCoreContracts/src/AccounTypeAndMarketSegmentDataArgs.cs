using System;
namespace Galrotro.Core.Contracts
{
    /// <summary>
    /// EventArgs delegate for the AccountTypeAndMarketsegment Event
    /// </summary>
    public class AccountTypeAndMarketSegmentDataArgs{
        /// <summary>
        /// Data that is forwared to the VF Client for presentation
        /// </summary>
        public IAccountAndMarketSegmentViewData AccountTypeAndMarketsegmentData { get; set; }
        /// <summary>
        /// Flag to say we are still in PM
        /// </summary>
        public bool Setup { get; set; }
        /// <summary>
        /// Setup the stuff needed for PM
        /// </summary>
        public AccountTypeAndMarketSegmentDataArgs() {}
    }
    /// <summary>
    /// Delegate for the ConfigureMarketsegment event
    /// </summary>
    public delegate void ChooseMarketsegment(object sender, AccountTypeAndMarketSegmentDataArgs e);
}
