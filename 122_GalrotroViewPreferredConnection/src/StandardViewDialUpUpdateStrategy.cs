/*
 * Acts as the link update strategy for fixed dial-up mode. Each update first resets the inherited
 * state. The available-networks count is then shown only when the connection's service is an
 * IDialUpService; otherwise the reset state remains.
 */
using Galrotro.Contracts.Common;
using Galrotro.Contracts.Model;
using Galrotro.Data;
using Galrotro.View.Shared;

namespace Galrotro.View.PreferredConnection
{
	public class StandardViewDialUpUpdateStrategy : SpecialConnectionStateLinkUpdateStrategyBase, ILinkUpdateStrategy
	{
		public ServiceType Mode => ServiceType.FIXDIALUP;

		public void UpdateFrom(IMainConnection connection)
		{
			Reset();

			var dialUpService = connection.Service as IDialUpService;
			if (dialUpService != null)
			{
				Visible = true;

				SpecialState = SpecialState.AvailableNetworks;
				Text = $"{dialUpService.AvailableNetworks}";
			}
		}
	}
}
