namespace Galrotro.Contracts.Model
{
  /// <summary>
  /// Manual IPv4 and IPv6 address settings of a profile.
  /// </summary>
  public interface IIpAddressSettings
  {
    #region Methods

    /// <summary>
    /// Gets or sets a value indicating whether to use dial in the client.
    /// </summary>
    /// <value>
    /// 	<c>true</c> if the manual ip-address will be used; otherwise, <c>false</c>.
    /// </value>
    bool UseManualIpAddress { get; set; }

    /// <summary>
    /// Gets or sets the IP address.
    /// </summary>
    string IpAddress { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether to use the manual IPv6 address.
    /// </summary>
    /// <value>
    /// 	<c>true</c> if the IPv6 address will be used; otherwise, <c>false</c>.
    /// </value>
    bool UseManualIpV6Address { get; set; }

    /// <summary>
    /// Gets or sets the IPv6 address.
    /// </summary>
    string IpV6Address { get; set; }

    #endregion
  }
}
