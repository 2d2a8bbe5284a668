/*
 * Declares starting and stopping progress bars from any thread, keyed by progress bar type or
 * service type. Special starts cover enabling, viewing networks and WLAN connecting. A cancel
 * event reports the type, and an observer can be attached.
 */
using System;
using Galrotro.Base.Contracts;
using Galrotro.Core.Contracts;
using Galrotro.Gui.Interfaces.Common;

namespace Galrotro.Gui.Interfaces.Model
{
  public interface IProgressBarLogicModel
  {
    event Action<ProgressbarType> ProgressBarWindowCanceled;
    void StartProgressBarInAnyThread(ProgressbarType progressBarType, String text);

    /// <summary>
    /// Call that method after call 'StartProgressBarInAnyThread'.
    /// </summary>
    void StopProgressBarInAnyThread(ProgressbarType progressBarType);

    void StartEnablingOrDisablingProgressBarInAnyThread(Boolean enabling);

    void StartViewingAvailableNetworksProgressBarInAnyThread();

    /// <summary>
    /// Stops by service type, the counterpart of the Start overload that takes a ServiceType and
    /// network name.
    /// </summary>
    void StopProgressBarInAnyThread(Data.ServiceType serviceType);
    void StartProgressBarInAnyThread(ProgressbarType progressBarType, Data.ServiceType serviceType, string networkName);
    void SetProgressObserver(IProgressObserver observer);
    void StopConnectingWlanProgressBarInAnyThread(); 
  }
}
