/*
 * Extends the VPN handler with a setter for its VPN status indicator.
 */
namespace Galrotro.Core.Interfaces
{
	using Galrotro.Core.Contracts;
	using Galrotro.Data;

	internal interface IVpnHandlerEx : IVpnHandler
	{
		void SetVpnStatus(VpnIndicator status);
	}
}
