/*
 * Passes available-network results to the network selection window, but only while the service
 * manager shows a user-requested query in progress; otherwise the event is traced and dropped.
 */
using Galrotro.Core.Contracts;
using Galrotro.Data;
using Galrotro.LogEngine;

namespace QUALALIA.ApplicationHost.Impl
{
	internal class WanNetworkInfoReadyEventHandler : Module3EventHandler
	{
        public WanNetworkInfoReadyEventHandler(ServiceManager serviceManager)
            : base(EventType.NetworkInfoReady, serviceManager)
        {
        }

        public override void HandleEvent(EventData eventData, Tracer tracer)
        {
            // The selection code clears this flag when a query ends, so results that arrive after
            // that are ignored.
            if (!ServiceManager.QueryAvailableNetworkInProgress)
            {
                tracer.WriteTraceLine("WanNetworkInfoReady not handled because user did not require query");
                return;
            }

            ServiceManager.DeviceLogic.ShowViewAvailableMobilesWindow(eventData.Networks);
        }
	}
}
