namespace Galrotro.Core.Contracts
{
	using System;

	using Galrotro.Data;

	/// <summary>
	/// Settings of one mobile broadband connection profile. IsCustom and IsActive have no setter,
	/// so callers cannot change them through this contract; they reflect state held by the
	/// implementation. Most string fields pair with a bool flag, such as UseManualDns with
	/// PrimaryDns and SecondaryDns, or UseManualIpAddressV6 with IpAddressV6, and the flag decides
	/// whether the string is meant to be used.
	/// </summary>
	public interface ICoreMobileProfile
	{
		/// <summary>
		/// APN
		/// </summary>
		string Apn { get; set; }
		/// <summary>
		/// Use Authentication
		/// </summary>
		bool UseAuthentication { get; set; }
		/// <summary>
		/// User Name
		/// </summary>
		string User { get; set; }
		/// <summary>
		/// User Password
		/// </summary>
		string Password { get; set; }
		/// <summary>
		/// Request Password
		/// </summary>
		bool RequestAuthenticationDetails { get; set; }
		/// <summary>
		/// Primary DNS
		/// </summary>
		string PrimaryDns { get; set; }
		/// <summary>
		/// Secondary-DNS
		/// </summary>
		string SecondaryDns { get; set; }
		/// <summary>
		/// Primary DNS V6
		/// </summary>
		string PrimaryDnsV6 { get; set; }
		/// <summary>
		/// Secondary DNS V6
		/// </summary>
		string SecondaryDnsV6 { get; set; }
		/// <summary>
		/// Use Manual Wins
		/// </summary>
		bool UseManualWins { get; set; }
		/// <summary>
		/// Primary Wins
		/// </summary>
		string PrimaryWins { get; set; }
		/// <summary>
		/// Secondary Wins
		/// </summary>
		string SecondaryWins { get; set; }
		/// <summary>
		/// Use Manual DNS
		/// </summary>
		bool UseManualDns { get; set; }
		/// <summary>
		/// Use Manual DNS V6
		/// </summary>
		bool UseManualDnsV6 { get; set; }
		/// <summary>
		/// Is Custom Profile
		/// </summary>
		bool IsCustom { get; }
		/// <summary>
		/// Connection Security
		/// </summary>
		Security Security { get; set; }
		/// <summary>
		/// Use Manual IP Address
		/// </summary>
		bool UseManualIpAddress { get; set; }
		/// <summary>
		/// IP-Address
		/// </summary>
		string IpAddress { get; set; }
		/// <summary>
		/// Use Manual IP Address V6
		/// </summary>
		bool UseManualIpAddressV6 { get; set; }
		/// <summary>
		/// IP-Address V6
		/// </summary>
		string IpAddressV6 { get; set; }
		/// <summary>
		/// Enable IPV6
		/// </summary>
		bool EnableIpv6 { get; set; }
		/// <summary>
		/// Is this the Active Profile
		/// </summary>
		bool IsActive { get; }
		/// <summary>
		/// Name of the Profile
		/// </summary>
		string Name { get; set; }
		/// <summary>
		/// Place this profile on VPN automatically
		/// </summary>
		bool AutoVPN { get; set; }
		/// <summary>
		/// Sort Order
		/// </summary>
		int SortOrder { get; set; }
		/// <summary>
		/// Connection Behaviour
		/// </summary>
		ConnectionBehaviour ConnectionBehaviour { get; set; }
		/// <summary>
		/// Allowed Network Type
		/// </summary>
		Allowed NetRestriction { get; set; }
		
		
		/// <summary>
		/// Returns another profile with the same settings. Edit the returned object rather than the
		/// original when changes may still be discarded. The contract does not say whether IsActive
		/// or IsCustom carry over to the result.
		/// </summary>
		ICoreMobileProfile Copy();
	}
}
