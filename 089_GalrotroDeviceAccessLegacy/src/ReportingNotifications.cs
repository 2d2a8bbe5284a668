/*
 * Gives the assembly one static place to raise connection, carrier, network and UI notifications.
 * Code calls a NotifyAbout method, which logs its own name at Info level and then hands the
 * matching event's delegate and the argument to DelegateHandlerProvider.SyncInvoke. Subscribers
 * attach to the static events directly, and the class holds no instance state.
 */
using System;
using System.Diagnostics;
using Galrotro.DeviceAccess.Contracts;

namespace Galrotro.DeviceAccess.Legacy
{
    internal static class ReportingNotifications
    {
        /// <summary>
        /// Because these events are static, each subscribed handler and its target object stay
        /// reachable for as long as the program runs, until the handler is removed with -=.
        /// Subscribers with shorter lifetimes must therefore unsubscribe.
        /// </summary>
        internal static event Action<IL1MobileNetworkInfoAboutCarrier> NetworkCarrierChanged;
        /// <summary>
        /// ConnectionBreaking and ConnectionBroken share ConnectionBrokenEventArgs, but this class
        /// imposes no order between them; their order depends entirely on the callers.
        /// </summary>
        internal static event Action<ConnectionBrokenEventArgs> ConnectionBreaking;
        internal static event Action<ConnectionBrokenEventArgs> ConnectionBroken;
        internal static event Action<ConnectionEstablishedEventArgs> ConnectionEstablished;
        internal static event Action<ConnectionEstablishedEventArgs> PppConnectionEstablished;
        internal static event Action<NetworkAvailableData> NetworkAvailable;
        internal static event Action<ConnectingFailedData> ConnectingFailed;
        internal static event Action<UiConnectingData> UiConnecting;
        internal static event Action<bool> UiDisconnecting;

        internal static void NotifyAboutNetworkCarrierChanged(IL1MobileNetworkInfoAboutCarrier info)
        {
            ObraTo.logger.Log(TraceLevel.Info, "NotifyAboutNetworkCarrierChanged");
            // Inside the class, the event name reads its backing delegate, so the invocation list
            // as it stands at this moment is what gets passed. Handlers added or removed
            // afterwards do not affect this call.
            DelegateHandlerProvider.SyncInvoke(NetworkCarrierChanged, info);
        }

        internal static void NotifyAboutConnectionEstablished(ConnectionEstablishedEventArgs args)
        {
            ObraTo.logger.Log(TraceLevel.Info, "NotifyAboutConnectionEstablished");
            DelegateHandlerProvider.SyncInvoke(ConnectionEstablished, args);
        }

        internal static void NotifyAboutConnectionBreaking(ConnectionBrokenEventArgs args)
        {
            ObraTo.logger.Log(TraceLevel.Info, "NotifyAboutConnectionBreaking");
            DelegateHandlerProvider.SyncInvoke(ConnectionBreaking, args);
        }

        internal static void NotifyAboutConnectionBroken(ConnectionBrokenEventArgs args)
        {
            ObraTo.logger.Log(TraceLevel.Info, "NotifyAboutConnectionBroken");
            DelegateHandlerProvider.SyncInvoke(ConnectionBroken, args);
        }

        internal static void NotifyAboutPppConnectionEstablished(ConnectionEstablishedEventArgs args)
        {
            ObraTo.logger.Log(TraceLevel.Info, "NotifyAboutPppConnectionEstablished");
            DelegateHandlerProvider.SyncInvoke(PppConnectionEstablished, args);
        }

        internal static void NotifyAboutNetworkAvailable(NetworkAvailableData args)
        {
            ObraTo.logger.Log(TraceLevel.Info, "NotifyAboutNetworkAvailable");
            DelegateHandlerProvider.SyncInvoke(NetworkAvailable, args);
        }

        internal static void NotifyAboutConnectingFailed(ConnectingFailedData args)
        {
            ObraTo.logger.Log(TraceLevel.Info, "NotifyAboutConnectingFailed");
            DelegateHandlerProvider.SyncInvoke(ConnectingFailed, args);
        }

        internal static void NotifyAboutUiConnecting(UiConnectingData args)
        {
            ObraTo.logger.Log(TraceLevel.Info, "NotifyAboutUiConnecting");
            DelegateHandlerProvider.SyncInvoke(UiConnecting, args);
        }

        internal static void NotifyAboutUiDisconnecting(bool startMisaliaPrograms)
        {
            ObraTo.logger.Log(TraceLevel.Info, "NotifyAboutUiDisconnecting");
            // The flag is forwarded unchanged as the only event argument; the log line above
            // records only the event name, not the flag's value.
            DelegateHandlerProvider.SyncInvoke(UiDisconnecting, startMisaliaPrograms);
        }
    }
}
