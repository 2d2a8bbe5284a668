/*
 * Turns a service into a main connection object typed by its kind of service, so the status model
 * can build one connection per service without checking the type itself. Callers get null for any
 * service type that is not mapped and must skip it.
 */
using Galrotro.Base.Contracts;
using Galrotro.Core.Contracts;
using Galrotro.Data;
using Galrotro.Gui.Interfaces.Adapter;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Gui.Interfaces.Model;

namespace Galrotro.Model.Status
{
    internal class MainConnectionFactory
    {
        internal IMainConnection Create( 
            IService service, 
            IServiceManager serviceManager, 
            IVpnHandler vpn, 
            IL2MobileCore mobileCore,
            IL2CoreGuiSeparation coreGuiSeparation, 
            ISynchronizationLogicModel synchronization)
        {
            IMainConnection connection = null;
            // Umts and Gsm share the radio-typed wrapper, Wifi gets the wlan-typed one and
            // Ethernet the plain service type. Any other value, Unknown included, falls to default
            // and returns null.
            switch (service.ServiceType)
            {
                case ServiceType.Umts:
                case ServiceType.Gsm:
                    // The explicit cast throws InvalidCastException if a service reporting Umts or
                    // Gsm does not implement the radio interface, and the same holds for Wifi and
                    // the wlan interface.
                    connection = new MainConnection<IRadioService>(
                        (IRadioService) service, 
                        serviceManager, 
                        vpn, 
                        synchronization, 
                        mobileCore,
                        coreGuiSeparation);
                    break;
                case ServiceType.Wifi:
                    connection = new MainConnection<IWlanService>(
                        (IWlanService) service, 
                        serviceManager, 
                        vpn, 
                        synchronization, 
                        mobileCore,
                        coreGuiSeparation);
                    break;
                case ServiceType.Ethernet:
                    connection = new MainConnection<IService>(
                        service,
                        serviceManager, 
                        vpn, 
                        synchronization, 
                        mobileCore,
                        coreGuiSeparation);
                    break;
                default: 
                    break;
            }
            return connection;
        }
    }
}
