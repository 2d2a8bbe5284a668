using System;


using Galrotro.Base.Contracts;

namespace Galrotro.Contracts.Model
{
  /// <summary>
  /// Internet reachability checks; results arrive through InternetAvailabilityCheckResult.
  /// </summary>
  public interface IEnhancedInternetDetection
  {
    event Action<bool> InternetAvailabilityCheckResult;
    // This method launches the detection on separated thread and reports the result (through event above) on that thread when it is over.
    // WARNING:
    // Since processing on different thread is involved, do NOT call this method unless you're going to use event reporting above for
    // useful purposes !
    void AsynchCheckForAccessToTheInternet( bool displayMessage);

    /// <summary>
    /// Host used as the anchor point for the reachability check.
    /// </summary>
    string AnchorPointHostName
    {
      get;
      set;
    }

    /// <summary>
    /// Start the service-specific availability checks.
    /// </summary>
    void CheckGusAvailabilty();
    void CheckInternetAvailabilty();
    void InitServiceCheck();
  }
}
