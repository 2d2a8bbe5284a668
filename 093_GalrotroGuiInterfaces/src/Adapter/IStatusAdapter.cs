/*
 * Status adapter contract: it takes the service manager, selects a service by type, changes
 * web-browser content and raises ShowNotifier.
 */
using System;
using Galrotro.Data;

namespace Galrotro.Gui.Interfaces.Adapter
{
    #region IStatus interface
    public interface IStatusAdapter: IServiceManagerProviderAdapter
    {
        void SetSelectedService(ServiceType mode);
        void DoChangeWebBrowsersContent(string fn);
        event Action ShowNotifier;
    }
    #endregion
}
