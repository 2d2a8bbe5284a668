using Galrotro.Data;
using Galrotro.LogEngine;

namespace QUALALIA.ApplicationHost.Impl
{
    /// <summary>
    /// The network has been selected manually or the auto network search has succeeded.
    /// </summary>
    internal class AlreadyOnSelectedNetworkEventHandler : Module3EventHandler
    {
        public AlreadyOnSelectedNetworkEventHandler(ServiceManager serviceManager)
            : base(EventType.AlreadyOnSelectedNetwork, serviceManager)
        {

        }

        /// <summary>
        /// Removes the progress bar that is currently shown
        /// </summary>
        /// <param name="eventData"></param>
        ///  <param name="tracer"></param>
        public override void HandleEvent(EventData eventData, Tracer tracer)
        {
            // Only the bar currently showing is removed, because manual selection or a successful
            // automatic search ends the wait it stood for.
            ServiceManager.Progressbar.RemoveProgressbar(ServiceManager.Progressbar.ShowingBar);
        }
    }
}
