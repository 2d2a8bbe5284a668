/*
 * Contract for showing a progress bar tagged with a bar type, a service type and a text, and for
 * removing it by type, by service, by both or with no filter. ShowingBar and ServiceType report
 * what is shown, and ProgressObserver can be swapped in to watch for timeouts.
 */
using System;
using Galrotro.Core.Contracts;
using Galrotro.Data;
using Galrotro.Gui.Interfaces.Common;

namespace Galrotro.Gui.Interfaces.Adapter
{
    public interface IProgressbarAdapter
    {
        event Action<ProgressbarType> ProgressBarWindowCanceled;
        ProgressbarType ShowingBar { get; }
        ServiceType ServiceType  { get; }
        IProgressObserver ProgressObserver { get; set; }
        void ShowProgressbar(ProgressbarType type, ServiceType serviceType, string text);
        void RemoveProgressbar();
        void RemoveProgressbar(ProgressbarType type, ServiceType serviceType);
        void RemoveProgressbar(ServiceType serviceType);
        void RemoveProgressbar(ProgressbarType type);
    }
}
