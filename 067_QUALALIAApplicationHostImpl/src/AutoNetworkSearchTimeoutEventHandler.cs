/*
 * Handles the network-search timeout event by pausing M3 polling, asking the user whether to pick
 * a network manually, and opening the WWAN network list if they agree.
 */
using Galrotro.CommonDialogs;
using Galrotro.Data;
using Galrotro.LogEngine;

namespace QUALALIA.ApplicationHost.Impl
{
    internal class AutoNetworkSearchTimeoutEventHandler : Module3EventHandler
    {
        public AutoNetworkSearchTimeoutEventHandler( ServiceManager serviceManager )
            : base( EventType.EVENT_SEARCH_TIMEOUT, serviceManager )
        {
        }

        public override void HandleEvent( EventData eventData, Tracer tracer )
        {
            // Polling is suspended while the question and network list are shown, and resumed once
            // the choice has been acted on.
            ServiceManager.SuspendM3Poll();

            if ( DisplayMessages.AskWarningMessage( Galrotro.Resources.Strings.SelectNetworkManually, Galrotro.Resources.Strings.ButtonSelect ) == true )
            {
                ServiceManager.DeviceManager.ViewAvailableNetworks( ServiceType.WWAN );
            }

            ServiceManager.ResumeM3Poll();
        }
    }
}
