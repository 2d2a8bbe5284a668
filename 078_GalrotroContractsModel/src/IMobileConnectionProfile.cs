using System;
using Galrotro.Contracts.Common;

namespace Galrotro.Contracts.Model
{
  /// <summary>
  /// Represents an mobile WAN connection.
  /// </summary>
  public interface IMobileConnectionProfile : IConnectionProfile
  {
    #region Properties

    /// <summary>
    /// Gets or sets the network preference.
    /// </summary>
    NetworkPreferenceOptions NetworkPreferenceOptions { get; set; }

    /// <summary>
    /// Gets the access point settings.
    /// </summary>
    IAccessPointDetails AccessPoint { get; }

    /// <summary>
    /// Gets the DNS settings.
    /// </summary>
    INetworkDetails Dns { get; }

    /// <summary>
    /// Gets the DNS settings for IPv6.
    /// Obsolete. This property is supported until SKU Mocha.
    /// </summary>
    INetworkDetails DnsForIpV6 { get; }

    /// <summary>
    /// Gets the WINS settings.
    /// </summary>
    INetworkDetails Wins { get; }

    /// <summary>
    /// Gets the security settings.
    /// </summary>
    ISecuritySettings SecuritySettings { get; }

    /// <summary>
    /// Manual IP address settings of the profile.
    /// </summary>
    IIpAddressSettings IpAddressSettings { get; }
    
    /// <summary>
    /// Whether this profile is the one in use.
    /// </summary>
    bool IsActive { get; }

    #endregion
  }
}
