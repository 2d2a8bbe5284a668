/*
 * A WLAN profile that exposes the WISPr authentication information it carries.
 */
namespace Galrotro.Core.Interfaces
{
	using Galrotro.Base.Contracts;


	internal interface IWisprWlanConnectionProfile
	{
		IL0OpcoWlanWispr AuthenticationInfo { get; }
	}
}
