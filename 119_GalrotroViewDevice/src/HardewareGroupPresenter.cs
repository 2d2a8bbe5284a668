using System;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;
using Galrotro.Contracts.Common;
using Galrotro.Contracts.Model;
using Galrotro.Contracts.View;
using Galrotro.Core.Contracts;
using Galrotro.Data;
using Galrotro.DataAccessor;
using Galrotro.LogEngine;
using Galrotro.Resources;

namespace Galrotro.View.Device
{
    /// <summary>
    /// Presents the service and power options for a GobiConnector specific device,
    /// which is expected to be a <see cref="IWanDevice"/>.
    /// </summary>
    internal sealed class HardewareGroupPresenter : GroupPresenterBase
    {
        /// <summary>Logger instance.</summary>
        private static Logger log = LoggerProvider.GetKnownLogger(KnownLoggerType.GUI);

        /// <summary>The connection preferences.</summary>
        private readonly IConnectionPreferencesModel connectionPrefsModel;

        /// <summary>The power options model.</summary>
        private readonly IPowerOptionsModel powerOptionsModel;

        /// <summary>The used tool as <see cref="IOptionTool"/>.</summary>
        private readonly IOptionTool powerOptionTool;

        /// <summary>The used tool as <see cref="IOptionTool"/>.</summary>
        private readonly IOptionTool serviceOptionTool;

        /// <summary>The used power tool.</summary>
        private readonly ITool powerTool;

        /// <summary>The used service tool.</summary>
        private readonly ITool serviceTool;

        /// <summary>
        ///     Synchronizes events issued from the Core with the main UI.
        /// </summary>
        private readonly IUiSynchronizationProvider synchronizer;

        /// <summary>
        /// Initializes a new instance of the <see cref="HardewareGroupPresenter"/> class.
        /// </summary>
        /// <param name="connectionPrefsModel">The presented connection preferences.</param>
        /// <param name="powerOptionsModel">The presented power options model.</param>
        /// <param name="coreInstanceProvider">The core instance provider.</param>
        /// <param name="powerTool">The power tool.</param>
        /// <param name="serviceTool">The service tool.</param>
        public HardewareGroupPresenter(
            IConnectionPreferencesModel connectionPrefsModel,
            IPowerOptionsModel powerOptionsModel,
            ICoreInstanceProvider coreInstanceProvider,
            IContainerTool powerTool,
            IContainerTool serviceTool)
        {
            this.powerTool = powerTool;
            // Both tools must host an IOptionTool; this fails fast at construction rather than
            // throwing a null reference later in UpdateTools.
            powerOptionTool = powerTool.CustomTool as IOptionTool;
            if (powerOptionTool == null)
            {
                throw new ArgumentException(
                    "Tools custom tool must implement IOptionTool", "powerTool");
            }

            this.serviceTool = serviceTool;
            serviceOptionTool = serviceTool.CustomTool as IOptionTool;
            if (serviceOptionTool == null)
            {
                throw new ArgumentException(
                    "Tools custom tool must implement IOptionTool", "serviceTool");
            }

            this.connectionPrefsModel = connectionPrefsModel;
            this.powerOptionsModel = powerOptionsModel;
            synchronizer = coreInstanceProvider.GetInstanceOf<IUiSynchronizationProvider>();
            Initialize();
        }

        /// <summary>
        /// Initializes the presenter.
        /// </summary>
        void Initialize()
        {
            // OnlyLTE is labelled with the combined LTE/3G display name, while GsmOnlyLTE uses the
            // plain LTE name.
            serviceOptionTool.SetOptionName(
                PreferredWanConnection.OnlyLTE,
                string.Format(Strings.OnlyString,
                    OpcoSettings.Profile.DisplayNames.LTEOrG3));
            serviceOptionTool.SetOptionName(
                PreferredWanConnection.GsmOnlyLTE,
                string.Format(Strings.OnlyString,
                    OpcoSettings.Profile.DisplayNames.LTE));
            serviceOptionTool.SetOptionName(
                PreferredWanConnection.GsmPrefLTE,
                string.Format(Strings.PreferredString,
                    OpcoSettings.Profile.DisplayNames.LTE));
            serviceOptionTool.SetOptionName(
                PreferredWanConnection.GsmOnly3G,
                string.Format(Strings.OnlyString,
                    OpcoSettings.Profile.DisplayNames.G3));
            serviceOptionTool.SetOptionName(
                PreferredWanConnection.GsmPref3G,
                string.Format(Strings.PreferredString,
                    OpcoSettings.Profile.DisplayNames.G3));
            serviceOptionTool.SetOptionName(
                PreferredWanConnection.GsmOnlyGSM,
                string.Format(Strings.OnlyString,
                    OpcoSettings.Profile.DisplayNames.GPRS));
            serviceOptionTool.SetOptionName(
                PreferredWanConnection.GsmPrefGSM,
                string.Format(Strings.PreferredString,
                    OpcoSettings.Profile.DisplayNames.GPRS));
            // The event is subscribed before the first update, so a change that arrives during
            // setup still queues another refresh.
            connectionPrefsModel.DevicePropertyChanged += DevicePropertyChanged;
            UpdateTools();
        }

        /// <summary>
        /// Updates the tools for the currently selected network.
        /// </summary>
        void UpdateTools()
        {
            // Visibility is set before the null check, so the service tool's visibility follows
            // the model even when no WAN device is selected.
            ShowTool(serviceTool, powerOptionsModel.RatSelectionToolVisible);
            IWanDevice wanDevice = connectionPrefsModel.SelectedDevice as IWanDevice;

            //if no wan device
            if (wanDevice == null)
            {
                EnableTool(powerTool, false);
                EnableTool(serviceTool, false);
                return;
            }

            EnableTool(powerTool, true);
            log.Log(TraceLevel.Verbose, "POW Option={0}", this.powerOptionsModel.PowerOptions);
            // Each power option is shown as checked when all of its bits are set in the model's
            // PowerOptions flags.
            SetPowerOption(powerOptionTool, PowerOptions.Disconnect);
            SetPowerOption(powerOptionTool, PowerOptions.EnableROHC);

            // True only when the device is not connected and not in a
            // pending or Other state; the technology can only be changed in that case.
            bool isDeviceIdle = !connectionPrefsModel.IsDeviceConnected(wanDevice)
                                   && wanDevice.Status != ActivityMode.BljPending
                                   && wanDevice.Status
                                      != ActivityMode.DevicePending
                                   && wanDevice.Status != ActivityMode.Other;
            SetMode(
                isDeviceIdle,
                connectionPrefsModel.PreferredWanConnection,
                connectionPrefsModel.SupportedConnectionPreferences);
        }

        /// <summary>
        /// Forward device state changed events to the main UI that we're updating.
        /// </summary>
        /// <param name="sender">The connection preferences sending the event</param>
        /// <param name="e">The event details</param>
        private void DevicePropertyChanged(object sender, EventArgs e)
        {
            // The event can come from a non-UI thread, so UpdateTools is posted to the UI context
            // instead of being called directly; the state parameter is unused.
            SendOrPostCallback runInMainUi = w => UpdateTools();
            synchronizer.Post(runInMainUi, null);
        }

        /// <summary>
        /// Sets the state of the option supporting the provided service option.
        /// </summary>
        /// <param name="tool">The option tool hosting options.</param>
        /// <param name="option">The power option being adjusted.</param>
        void SetPowerOption(IOptionTool tool, PowerOptions option)
        {
            // An ArgumentException from the tool is only logged, so one missing option does not
            // stop the rest of the refresh.
            try
            {
                tool.SetOption(
                    new Option<PowerOptions>(option, (powerOptionsModel.PowerOptions & option) == option));
            }
            catch (ArgumentException e)
            {
                log.Log(TraceLevel.Error, e);
            }
        }

        /// <summary>
        /// Sets the mode in the combo box corresponding to service settings.
        /// </summary>
        /// <param name="isDeviceIdle">if the device is neither connected nor pending, so its technology can be changed.</param>
        /// <param name="preferredConnection">Preferred setting.</param>
        /// <param name="supportedMode">Supported settings.</param>
        void SetMode(
            bool isDeviceIdle,
            PreferredWanConnection preferredConnection,
            PreferredWanConnection supportedMode)
        {
            log.Log(
                TraceLevel.Info,
                "RAT Preferred={0};Supported={1};IsDevicePresent={2}",
                preferredConnection,
                supportedMode,
                isDeviceIdle);
            // With no support or the device busy, every option is deselected and the tool is
            // disabled, so no stale choice stays shown.
            if (supportedMode == PreferredWanConnection.NotSupported || !isDeviceIdle)
            {
                EnableTool(serviceTool, false);
                try
                {
                    foreach (PreferredWanConnection wanConnection in Enum.GetValues(
                        typeof(PreferredWanConnection)))
                    {
                        // IsOptionAvailable guards SetOption so that values the tool does not host
                        // are skipped and do not throw.
                        if (wanConnection != PreferredWanConnection.NotSupported
                            && wanConnection != PreferredWanConnection.Automatic
                            && serviceOptionTool.IsOptionAvailable(wanConnection))
                        {
                            Option<PreferredWanConnection> defaultOption =
                                new Option<PreferredWanConnection>(wanConnection, false);
                            serviceOptionTool.SetOption(defaultOption, false);
                        }
                    }
                }
                catch (ArgumentException e)
                {
                    log.Log(TraceLevel.Error, e);
                }

                return;
            }

            EnableTool(serviceTool, true);

            // The selection is set before the supported options are shown or hidden.
            SetSelectedOption(preferredConnection, MaxSupported(supportedMode));
            SetSupportedOptions(supportedMode);
        }

        /// <summary>
        /// Retrieves the max supported rat.
        /// In case supported=NotSupported -> NotSupported is returned.
        /// Otherwise the best rat is retrieved which supports at least GPRS.
        /// In case supported=Gsm -> GSM is returned.
        /// In case supported>Gsm, Gsm + GSM is returned.
        /// </summary>
        /// <param name="supported">The supported wan rat</param>
        /// <returns>The max supported rat, see description.</returns>
        internal PreferredWanConnection MaxSupported(PreferredWanConnection supported)
        {
            // NotSupported is returned unchanged so callers can tell "no RAT at all" apart from a
            // real option; the loop below would also end at NotSupported, since nothing matches.
            if (supported == PreferredWanConnection.NotSupported)
            {
                return supported;
            }

            // The order matters: the loop keeps the last entry whose bits overlap the supported
            // flags, so later entries win. Any "preferred" mode beats every "only" mode, and among
            // each group the later technology wins. For example, if GsmOnly3G and GsmPref3G are
            // both supported, GsmPref3G is returned.
            PreferredWanConnection[] sequence =
            {
                PreferredWanConnection.GsmOnlyGSM,
                PreferredWanConnection.GsmOnly3G,
                PreferredWanConnection.GsmOnlyLTE,
                PreferredWanConnection.OnlyLTE,
                PreferredWanConnection.GsmPrefGSM,
                PreferredWanConnection.GsmPref3G,
                PreferredWanConnection.GsmPrefLTE
            };

            PreferredWanConnection rat = PreferredWanConnection.NotSupported;
            foreach (PreferredWanConnection s in sequence)
            {
                // This tests for any shared bit, not all bits, so a multi-bit entry counts as
                // supported when only part of it is set. IsSet below needs every bit.
                if ((supported & s) != 0)
                {
                    rat = s;
                }
            }

            return rat;
        }

        /// <summary>
        /// Sets the selected option according to passed parameter.
        /// </summary>
        /// <param name="preferredConnection">The preferred connection.</param>
        /// <param name="maxSupported">The max supported connection.</param>
        private void SetSelectedOption(
            PreferredWanConnection preferredConnection, PreferredWanConnection maxSupported)
        {
            try
            {
                switch (preferredConnection)
                {
                    // No option is selected here; the previous selection stays as it was.
                    case PreferredWanConnection.NotSupported:
                        log.Log(
                            TraceLevel.Warning, "NotSupported is not valid as preferred RAT!");

                        break;
                    // When the modem is on Automatic, there is no matching entry in the list, so
                    // the best supported mode from MaxSupported is shown as selected instead.
                    case PreferredWanConnection.Automatic:
                        this.serviceOptionTool.SetOption(
                            new Option<PreferredWanConnection>(maxSupported, true));
                        break;
                    case PreferredWanConnection.GsmOnlyGSM:
                    case PreferredWanConnection.GsmPrefGSM:
                    case PreferredWanConnection.GsmOnly3G:
                    case PreferredWanConnection.GsmPref3G:
                    case PreferredWanConnection.GsmOnlyLTE:
                    case PreferredWanConnection.GsmPrefLTE:
                    case PreferredWanConnection.OnlyLTE:
                        this.serviceOptionTool.SetOption(
                            new Option<PreferredWanConnection>(preferredConnection, true));
                        break;
                    // This catches values outside the known modes, such as combined flag values,
                    // which have no single option to select.
                    default:
                        log.Log(
                            TraceLevel.Error,
                            "Unknown RAT {0}! Unable to set preferred RAT!",
                            preferredConnection);
                        break;
                }
            }
            catch (ArgumentException e)
            {
                log.Log(TraceLevel.Error, e);
            }
        }

        /// <summary>
        /// Sets the supported options in the combo box.
        /// </summary>
        /// <param name="supportedMode">The supported modes of combo box.</param>
        private void SetSupportedOptions(PreferredWanConnection supportedMode)
        {
            try
            {
                // With Automatic in the supported flags, a default "preferred" entry is forced
                // visible below even if its own bits are missing from the supported flags.
                bool enableAll = IsSet(PreferredWanConnection.Automatic, supportedMode);

                foreach (PreferredWanConnection wanConnection in Enum.GetValues(
                    typeof(PreferredWanConnection)))
                {
                    // NotSupported and Automatic have no entry of their own in the list, so they
                    // are skipped here and when resetting in SetMode.
                    if (wanConnection != PreferredWanConnection.NotSupported
                        && wanConnection != PreferredWanConnection.Automatic)
                    {
                        bool isSet = this.IsSet(wanConnection, supportedMode);
                        log.Log(
                            TraceLevel.Info,
                            "{0} enabled: {1}",
                            wanConnection,
                            isSet);

                        // Unsupported modes are hidden as well as disabled, so the list only
                        // offers what the modem reports.
                        this.serviceOptionTool.ShowOption(
                            wanConnection, isSet);
                        this.serviceOptionTool.EnableOption(
                            wanConnection, isSet);
                    }
                }

                // This runs after the loop so that it overrides any hide or disable the loop
                // applied to the default entry.
                if (enableAll)
                {
                    // preferred LTE is displayed/enabled in case it's supported, defaults to preferred 3G otherwise
                    PreferredWanConnection preferredDefault =
                        PreferredWanConnection.GsmPref3G;
                    bool isLteSupported = IsSet(
                        PreferredWanConnection.GsmPrefLTE, supportedMode);
                    if (isLteSupported)
                    {
                        preferredDefault = PreferredWanConnection.GsmPrefLTE;
                    }

                    log.Log(TraceLevel.Info, "Enabling default option");
                    this.serviceOptionTool.ShowOption(
                        preferredDefault, true);
                    this.serviceOptionTool.EnableOption(
                        preferredDefault, true);
                }
            }
            catch (ArgumentException e)
            {
                log.Log(TraceLevel.Error, e);
            }
        }

        /// <summary>
        /// Determines whether passed preferred wan connection is set in combi box.
        /// </summary>
        /// <param name="preferredWanConnection">The preferred wan connection.</param>
        /// <param name="flags">The supported modes of combo box.</param>
        /// <returns>
        /// 	<c>true</c> if is set; otherwise, <c>false</c>.
        /// </returns>
        private bool IsSet(PreferredWanConnection preferredWanConnection, PreferredWanConnection flags)
        {
            // Every bit of the queried value must be present. Querying a zero value such as
            // NotSupported, if it is zero, would always return true.
            return (flags & preferredWanConnection) == preferredWanConnection;
        }
    }
}
