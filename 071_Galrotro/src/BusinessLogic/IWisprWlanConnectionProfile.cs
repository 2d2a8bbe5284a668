/*
 * Extends the WLAN connection profile contract with WISPr authentication data.
 */
namespace Galrotro.BusinessLogic
{
	using Galrotro.Core.Contracts;
	using Galrotro.Data;

    internal interface IWisprWlanConnectionProfile : IWlanConnectionProfile
	{
		WISPrData AuthenticationInfo { get; }
	}
}
