using Galrotro.Contracts.Common;
using Galrotro.Data;

namespace Galrotro.Contracts.Model
{
  /// <summary>
  /// Mobile radio service with roaming and network restriction details.
  /// </summary>
  public interface IMobileService : IRadioService, IService
  {
    /// <summary>
    /// Tells whether user is in his/her home area or not
    /// </summary>
    bool HomeZoneIndicator { get;}

    /// <summary>
    /// True while the device is roaming.
    /// </summary>
    bool Roaming { get;}

     Allowed NetworkRestriction { get;}

    /// <summary>
    /// Verifies the desired connection type is currently connected
    /// </summary>
    ConnectionType RadioAccessTechnology { get; }
  }
}
