/*
 * Sends event bits to handlers. A fixed table pairs each EventType with a factory, and
 * ProcessEvents tests every entry against the bit set in EventData.EventState. For each match it
 * builds a new handler with the service manager, writes a trace line and passes the handler the
 * event data. When one EventState carries several bits, several handlers run, in table order.
 */
using System;
using System.Collections.Generic;
using Galrotro.Data;
using Galrotro.LogEngine;

namespace QUALALIA.ApplicationHost.Impl
{
    /// <summary>
    /// Hands each modem (M3) event set in the event data to the handler of that event type.
    /// </summary>
    internal class Module3EventProcessor
    {
        /// <summary>
        /// The array fixes the order in which handlers run when several bits are set at once. A
        /// dictionary would not promise that order.
        /// </summary>
        private static readonly KeyValuePair<EventType, Func<ServiceManager, Module3EventHandler>>[] handlers =
        {
            Pair(EventType.BSE_NewDeviceAvaiable, sm => new NewDeviceAvailableEventHandler(sm)),
            Pair(EventType.ReadUpdatedDeviceInfo, sm => new DeviceInfoChangedEventHandler(sm)),
            Pair(EventType.DeviceInfoCheckReady, sm => new DeviveInfoCheckReadyEventHandler(sm)),
            Pair(EventType.UI_RequestSimSupport, sm => new RequestSimSupportEventHandler(sm)),
            Pair(EventType.NoSimPresent, sm => new NoSimPresentEventHandler(sm)),
            Pair(EventType.SimActivationRequired, sm => new SimActivationRequiredEventHandler(sm)),
            Pair(EventType.ResumeAutomaticProcessed, sm => new ResumeAutomaticProcessedEventHandler(sm)),
            Pair(EventType.AlreadyOnSelectedNetwork, sm => new AlreadyOnSelectedNetworkEventHandler(sm)),
            Pair(EventType.CancelAddDeviceDone, sm => new CancelAddDeviceDoneEventHandler(sm)),
            Pair(EventType.NetworkInfoReady, sm => new WanNetworkInfoReadyEventHandler(sm)),
        };

        private static KeyValuePair<EventType, Func<ServiceManager, Module3EventHandler>> Pair(EventType type, Func<ServiceManager, Module3EventHandler> create)
        {
            return new KeyValuePair<EventType, Func<ServiceManager, Module3EventHandler>>(type, create);
        }

        internal void ProcessEvents(ServiceManager serviceManager, EventData eventData, Tracer tracer)
        {
            foreach (var handler in handlers)
            {
                // This is a flag test, not an equality test. With EventState = NoSimPresent |
                // SimActivationRequired, both entries match. A bit that no entry lists is ignored.
                if ((eventData.EventState & handler.Key) != EventType.None)
                {
                    tracer.WriteTraceLine("M3 event " + handler.Key);
                    // Each match gets a new handler instance, so no handler object is reused from
                    // one event to the next.
                    handler.Value(serviceManager).HandleEvent(eventData, tracer);
                }
            }
        }
    }
}
