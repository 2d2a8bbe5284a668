using Galrotro.Data;

namespace Galrotro.DeviceAccess.Contracts
{
  /// <summary>
  /// Network description.
  /// </summary>
  public interface IL1NetworkDescription
  {
    /// <summary>
    /// Returns the name of the network.
    /// </summary>
    string Name { get; }

    /// <summary>
    /// Returns the radio access technology.
    /// </summary>
    ConnectionType RadioAccessTechnology { get; }

    /// <summary>
    /// Returns the carrier ID.
    /// </summary>
    string CarrierId { get; }

    /// <summary>
    /// Returns the network status.
    /// </summary>
    NetworkStatus Status { get; }
  }
}
