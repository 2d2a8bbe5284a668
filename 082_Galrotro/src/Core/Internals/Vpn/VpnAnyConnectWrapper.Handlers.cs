/*
 * Subscribes and unsubscribes the same eight handlers on the AnyConnect API object: banner, exit,
 * notice, service ready, state, user prompt, web launch host and window hint notifications. The
 * two methods form a pair. Attach must not run twice without a Detach in between, or each event
 * would call its handler twice.
 */
namespace Galrotro.Core.Internals.Vpn
{
    internal sealed partial class VpnAnyConnectWrapper
    {
        /// <summary>
        /// Hooks the wrapper's notification handlers to the AnyConnect API's events.
        /// </summary>
        private void AnyConnectHandlerAttach()
        {
            this.vpnApiLib.VpnBannerNotification += this.VpnBannerNotificationHandler;
            this.vpnApiLib.VpnExitNotification += this.VpnExitNotificationHandler;
            this.vpnApiLib.VpnNoticeNotification += this.VpnNoticeNotificationHandler;
            this.vpnApiLib.VpnServiceReadyNotification += this.VpnServiceReadyNotificationHandler;
            this.vpnApiLib.VpnStateNotification += this.VpnStateNotificationHandler;
            this.vpnApiLib.VpnUserPromptNotification += this.VpnUserPromptNotificationHandler;
            this.vpnApiLib.VpnWebLaunchHostNotification += this.VpnWebLaunchHostNotificationHandler;
            this.vpnApiLib.VpnWMHintNotification += this.VpnWMHintNotificationHandler;
        }

        /// <summary>
        /// Removes exactly the handlers that AnyConnectHandlerAttach adds, so afterwards the API
        /// object no longer calls into this wrapper. Removing a handler that was never added has no
        /// effect.
        /// </summary>
        private void AnyConnectHandlerDetach()
        {
            this.vpnApiLib.VpnBannerNotification -= this.VpnBannerNotificationHandler;
            this.vpnApiLib.VpnExitNotification -= this.VpnExitNotificationHandler;
            this.vpnApiLib.VpnNoticeNotification -= this.VpnNoticeNotificationHandler;
            this.vpnApiLib.VpnServiceReadyNotification -= this.VpnServiceReadyNotificationHandler;
            this.vpnApiLib.VpnStateNotification -= this.VpnStateNotificationHandler;
            this.vpnApiLib.VpnUserPromptNotification -= this.VpnUserPromptNotificationHandler;
            this.vpnApiLib.VpnWebLaunchHostNotification -= this.VpnWebLaunchHostNotificationHandler;
            this.vpnApiLib.VpnWMHintNotification -= this.VpnWMHintNotificationHandler;
        }
    }
}
