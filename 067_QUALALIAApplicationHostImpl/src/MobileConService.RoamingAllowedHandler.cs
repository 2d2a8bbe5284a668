/*
 * Gates a mobile connection behind roaming consent. ProcessConnectAllowed stores the service's
 * account, traces the context and raises OnConnectAllowed either at once or through the connect
 * button of a roaming prompt. When the prompt is cancelled, the event is not raised. The prompt's
 * "don't show me" checkbox turns off future prompts and saves the settings.
 */
using Galrotro.CommonDialogs;
using Galrotro.Data;
using Galrotro.LogEngine;
using Galrotro.Common;
using Galrotro.DataAccessor;
using Resources = Galrotro.Resources;

namespace QUALALIA.ApplicationHost.Impl
{
    internal class RoamingAllowedHandler
    {
        readonly MobileConService mobileConnectionService;

        /// <summary>
        /// Raised when the connection may proceed: directly when no prompt is needed, or from the
        /// prompt's connect button.
        /// </summary>
        internal event System.Action OnConnectAllowed;

        internal RoamingAllowedHandler(MobileConService mobileConnectionService)
        {
            this.mobileConnectionService = mobileConnectionService;
        }

        internal void ProcessConnectAllowed(string networkName, Tracer myTracer)
        {
            //currentAccount available only after startup, so save again the same account from settings, if user used direct dialling
            MisaliaSettings.Profile.Gui.CurrentAccount = mobileConnectionService.Account;

            var currentPreference = GetCurrentConnectionPreference(myTracer);
            var roaming = mobileConnectionService.ServiceManager.Roaming;
            var askBeforeConnectRoaming = MisaliaSettings.Profile.Notification.AskBeforeConnectRoaming;
            myTracer.WriteTraceLine("prefBearer=" + currentPreference + ";network=" + networkName
                + ";roaming=" + FormatHandler.TF(roaming)
                + ";askBeforeConnectRoaming=" + FormatHandler.TF(askBeforeConnectRoaming));

            // The prompt appears only when the device is roaming and the setting asks for it; any
            // other combination connects at once.
            if (roaming && askBeforeConnectRoaming)
                ShowRoamingPrompt();
            else
                OnConnectAllowed();
        }

        /// <summary>
        /// Used only for the trace line. When there is no current device, it logs an error and
        /// reports NoPreference.
        /// </summary>
        private PreferredWanConnection GetCurrentConnectionPreference(Tracer myTracer)
        {
            var deviceInfo = mobileConnectionService.ServiceManager.MobileCore.CurrentDeviceInfo;
            if (deviceInfo != null)
            {
                return deviceInfo.SelectedRatPreference;
            }
            myTracer.WriteErrorLine("No current device!");
            return PreferredWanConnection.NoPreference;
        }

        private void ShowRoamingPrompt()
        {
            using (var prompt = new GalrotroPrompt())
            {
                prompt.SetHeading(Resources.Strings.PromptRoamingHeading);
                prompt.SetMessage(Resources.Strings.PromptRoamingText);
                var connectButton = new PromptButton(Resources.Strings.ButtonConnect)
                    {
                        ClickHandler = () => OnConnectAllowed(),
                        IsFocusedButton = true,
                        IsAcceptButton = true
                    };
                // Cancel only closes the prompt and has no handler, so OnConnectAllowed is not
                // raised.
                var cancelButton = new PromptButton(Resources.Strings.ButtonCancel) {IsClosingAction = true, IsCancelButton = true};
                prompt.AddButtons(connectButton, cancelButton);

                var dontShowAgainCheckbox = new PromptCheckBox(Resources.Strings.StringDontShowMe, (dontShowAgain) =>
                    {
                        // A checked box stores false, so later roaming connections skip the
                        // prompt. The settings are saved at once.
                        MisaliaSettings.Profile.Notification.AskBeforeConnectRoaming = !dontShowAgain;
                        MisaliaSettings.Save();
                    });
                prompt.AddCheckBox(dontShowAgainCheckbox);

                // Modal: ProcessConnectAllowed returns only after the user closes the prompt.
                prompt.ShowDialog();
            }
        }
    }
}
