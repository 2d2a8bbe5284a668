namespace Galrotro.Contracts.Model
{
  /// <summary>
  /// Defines the DNS and WINS server settings required when creating and
  /// editing a connection profile.
  /// </summary>
  public interface INetworkDetails
  {
    #region Methods

    /// <summary>
    /// Gets or sets a value indicating whether to use dial in the client.
    /// </summary>
    bool UseManual{get;set;}

    /// <summary>
    /// Gets or sets the primary DNS or WINS.
    /// </summary>
    string Primary{get;set;}

    /// <summary>
    /// Gets or sets the secondary DNS or WINS.
    /// </summary>
    string Secondary{get;set;}

    #endregion
  }
}
