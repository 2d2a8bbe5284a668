/*
 * Shows and removes the Global Wi-Fi progress bar, reports cancellation, and signals through
 * OnGuiEnable whether the GUI is enabled.
 */
using System;
using Galrotro.Platform;
using Galrotro.Base.Contracts;

namespace Galrotro.Contracts.Model
{
  public interface IProgressbarModel
  {
    //important event
    event Action<bool> OnGuiEnable;
    event EventHandler ProgressbarCanceled;

    void ShowGlobalWiFiProgressbar(string message, string header);
    void RemoveGlobalWiFiProgressbar();
  }


}
