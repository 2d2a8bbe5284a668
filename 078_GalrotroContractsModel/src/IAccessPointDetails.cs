namespace Galrotro.Contracts.Model
{
  /// <summary>
  /// Defines the additional UMTS settings required when creating and
  /// editing a UMTS connection profile.
  /// </summary>
  public interface IAccessPointDetails
  {
    #region Methods

    /// <summary>
    /// Gets or sets the name of the access point.
    /// </summary>
    string AccessPointName { get; set; }

    /// <summary>
    /// Gets or sets whether to the PS-GPRS 'Authentication' should be used.
    /// </summary>
    bool UseAuthentication { get; set; }

    /// <summary>
    /// Gets or sets the username.
    /// </summary>
    string Username { get; set; }

    /// <summary>
    /// Gets or sets the password.
    /// </summary>
    string Password { get; set; }

    /// <summary>
    /// Forces a Windows logon.
    /// </summary>
    bool RequestAuthenticationDetails { get; set; }
    /// <summary>
    /// Enables/disables ipV6.
    /// </summary>
    bool EnableIpv6 { get; set; }
    #endregion
  }
}
