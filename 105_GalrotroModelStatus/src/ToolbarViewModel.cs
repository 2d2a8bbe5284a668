using System;
using System.Collections.Generic;
using System.Threading;
using QUALALIA.InstanceProvider.Impl;
using Galrotro.Base.Contracts;
using Galrotro.Core.Contracts;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Gui.Interfaces.Model;
using Galrotro.Resources;
using Galrotro.View.Shared;

namespace Galrotro.Model.Status
{
    /// <summary>
    /// Quick-start toolbar with four fixed buttons; commands follow the web UI settings and the SMS
    /// label follows the unread count.
    /// </summary>
    internal sealed class ToolbarViewModel : IToolbarViewModel
    {
        public event Action ToolbarUpdated;

        private readonly ISynchronizationLogicModel synchronization;
        private readonly ICoreInstanceProvider coreInstanceProvider;

        private readonly UserInterfaceLog logger = UserInterfaceLog.GetLogger();
        
        private readonly IWebUiSettingsHandler webUiSettingsHandler;
        private readonly ISmsIndicator smsIndicator;

        private readonly ButtonViewModel homeButton;
        private readonly ButtonViewModel smsButton;
        private readonly ButtonViewModel accountButton;
        private readonly ButtonViewModel settingsButton;

        public IList<IButtonViewModel> Buttons { get; private set; }

        internal ToolbarViewModel(ISynchronizationLogicModel synchronization, ICoreInstanceProvider coreInstanceProvider)
        {
            this.synchronization = synchronization;
            this.coreInstanceProvider = coreInstanceProvider;

            this.webUiSettingsHandler = this.coreInstanceProvider.GetInstanceOf<IWebUiSettingsHandler>();
            // Rebuilds all four commands whenever the device web pages change, so buttons become
            // enabled or disabled together.
            this.webUiSettingsHandler.WebUiSettingsChanged += this.UpdateCommands;
            this.smsIndicator = this.coreInstanceProvider.GetInstanceOf<ISmsIndicator>();
            this.smsIndicator.NumberOfNewSmsChanged += this.UpdateSmsTool;

            this.homeButton = new ButtonViewModel(Strings.QuickstartHomeButton,
                Strings.QuickstartHomeButtonTooltip, null);
            // The SMS label needs smsIndicator, so that must be fetched before this line.
            this.smsButton = new ButtonViewModel(this.GetSmsButtonText(),
                Strings.QuickstartSmsButtonTooltip, null);
            this.accountButton = new ButtonViewModel(Strings.QuickstartAccountButton,
                Strings.QuickstartAccountButtonTooltip, null);
            this.settingsButton = new ButtonViewModel(Strings.QuickstartSettingsButton,
                Strings.QuickstartSettingsButtonTooltip, null);

            // The order added here is the order the toolbar shows: home, SMS, account, settings.
            this.Buttons = new List<IButtonViewModel>(4);
            this.Buttons.Add(this.homeButton);
            this.Buttons.Add(this.smsButton);
            this.Buttons.Add(this.accountButton);
            this.Buttons.Add(this.settingsButton);

            // Runs once at construction so the buttons start enabled if settings are already
            // available.
            this.UpdateCommands();
        }

        private void UpdateCommands()
        {
            this.logger.Log(System.Diagnostics.TraceLevel.Verbose, "ToolbarViewModel: Updating commands for QuickStart buttons");

            // All commands start null; without web UI settings they stay null and every button is
            // disabled.
            IAnonymCommand homeCommand = null;
            IAnonymCommand smsCommand = null;
            IAnonymCommand accountCommand = null;
            IAnonymCommand settingsCommand = null;

            IL0DeviceExtraInformationWebUi webUiSettings = this.webUiSettingsHandler.WebUiSettings;
            if (webUiSettings != null)
            {
                var command = ObjectFactory.GetObject<ICommand>("OpenInAppBrowserCommand");

                // Each lambda captures this webUiSettings snapshot, so a later change needs
                // UpdateCommands to take effect.
                homeCommand = GetAnoymnCommand(() => command.Execute(new object[] { webUiSettings.Home }));
                smsCommand = GetAnoymnCommand(() => command.Execute(new object[] { webUiSettings.Sms }));
                accountCommand = GetAnoymnCommand(() => command.Execute(new object[] { webUiSettings.Account }));
                settingsCommand = GetAnoymnCommand(() => command.Execute(new object[] { webUiSettings.Settings }));
            }
            else
            {
                this.logger.Log(System.Diagnostics.TraceLevel.Warning, "ToolbarViewModel: no WebUiSettings!");
                // Without settings the SMS label falls back to the plain text, dropping any unread
                // count until the next SMS change.
                this.smsButton.Text = Strings.BtnTextSMS;
            }

            this.homeButton.Command = homeCommand;
            this.smsButton.Command = smsCommand;
            this.accountButton.Command = accountCommand;
            this.settingsButton.Command = settingsCommand;
            this.OnToolbarUpdated();
        }

        private void UpdateSmsTool()
        {
            this.logger.Log(System.Diagnostics.TraceLevel.Verbose, "ToolbarViewModel: NumberOfNewSmsChanged");
            string buttonText = this.GetSmsButtonText();
            this.smsButton.Text = buttonText;
            this.OnToolbarUpdated();
        }

        private string GetSmsButtonText()
        {
            var numberOfNewSms = this.smsIndicator.NumberOfNewSms;
            this.logger.Log(System.Diagnostics.TraceLevel.Verbose, "ToolbarViewModel: Updating SMS button, #unread: {0}", numberOfNewSms);
            // Zero unread gives the plain label; otherwise the count is formatted in, e.g. 3
            // unread gives the unread-SMS text with 3.
            string smsButtonName = numberOfNewSms == 0 ? Strings.BtnTextSMS : string.Format(Strings.QuickstartUnreadSmsButton, numberOfNewSms);
            return smsButtonName;
        }

        private void OnToolbarUpdated()
        {
            // Copies the delegate so a concurrent unsubscribe cannot null it between the check and
            // the call.
            var myHandler = this.ToolbarUpdated;
            if (myHandler != null)
            {
                // Handler exceptions are logged here so a failing subscriber does not propagate
                // into the synchronization call.
                SendOrPostCallback callback = state =>
                {
                    try
                    {
                        myHandler();
                    }
                    catch (Exception e)
                    {
                        this.logger.Log(System.Diagnostics.TraceLevel.Error, e);
                    }
                };
                // Raises the event through the synchronization model rather than on whichever
                // thread the core event arrived on.
                this.synchronization.Send(callback);
            }
        }

        private IAnonymCommand GetAnoymnCommand(Action action)
        {
            var command = ObjectFactory.GetObject<IAnonymCommand>("AnonymCommand");
            command.Action = action;
            return command;
        }
    }
}
