/*
 * Starts an asynchronous internet check whose boolean result arrives through an event.
 */
using System;

namespace Galrotro.Gui.Interfaces.Model
{
  public interface IEnhancedInternetDetection
  {
    event Action<bool> InternetAvailabilityCheckResult;
    void AsynchCheckForAccessToTheInternet(bool displayMessage);
    void InitServiceCheck();
  }
}
