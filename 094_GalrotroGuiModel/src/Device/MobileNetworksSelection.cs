/*
 * Drives the manual mobile operator selection that follows an available-networks query.
 * ShowViewAvailableMobilesWindow posts its work to the synchronization model, closes the query
 * progress bar, picks the registered network and fills the available-networks window. It then
 * loops between that window and a bearer-preference question until the user picks a network and
 * answers, closes the window, or re-chooses a current network that already has the wanted
 * preference. A chosen network is applied through SelectWan with a RAT preference derived from the
 * device's supported-preference flags by GetAutomaticRatPreference and IsRatPreferenceSupported.
 * Abandoned selections re-select the current network with the preference the parent saved before
 * the query, and several DeviceLogicModel flags are read and written along the way.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;
using Galrotro.Core.Contracts;
using Galrotro.Data;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Gui.Interfaces.Model;
using Galrotro.Gui.Model.Shared;
using Galrotro.LogEngine;
using Galrotro.Resources;

namespace Galrotro.Gui.Model.Device
{
    internal class MobileNetworksSelection
    {
        /// <summary>
        /// Resolved from coreInstanceProvider in the constructor; used for operator selection, for
        /// stopping the network query and for the current device info.
        /// </summary>
        private readonly IL2MobileCore mobileCore;
        private readonly ICoreInstanceProvider coreInstanceProvider;
        private readonly Logger logger;
        /// <summary>
        /// Owner model whose query-in-progress, cancel, show-networks and saved RAT preference
        /// values this class reads and writes.
        /// </summary>
        private readonly DeviceLogicModel parent;
        private readonly IUserDialogsModel userDialogsModel;
        private readonly ICommonDialogsModel commonDialogs;
        private readonly ISecondaryWindowsModel secondaryWindows;
        private readonly ISynchronizationLogicModel synchronization;
        /// <summary>
        /// Resolved in the constructor; supplies the bearer display texts and the application name
        /// used as the error caption.
        /// </summary>
        private readonly IL2CoreGuiSeparation coreGuiSeparation;
        private readonly IProgressBarLogicModel progressBarLogic;

        /// <summary>
        /// Ordered from GPRS to 4G; GetAutomaticRatPreference starts at a given entry and only
        /// moves toward later entries, so the automatic preference never drops below the selected
        /// network's technology.
        /// </summary>
        private static Data.PreferredWanConnection[] RatPreferencePriorityList = new Data.PreferredWanConnection[]
                                                             {
                                                               PreferredWanConnection.GPRSpreferred,
                                                               PreferredWanConnection.G3preferred,
                                                               PreferredWanConnection.G4preferred
                                                             };

        /// <summary>
        /// Raised with false before the selection dialogs are shown, and with true when a selection
        /// is abandoned or the posted work throws.
        /// </summary>
        internal event Action<bool> NotificationMenuVisibilityShouldBeChanged;

        /// <summary>
        /// Aborts the available-networks window; any exception is logged and not passed on to the
        /// caller.
        /// </summary>
        internal void RemoveViewAvailableWindow()
        {
            try
            {
                logger.Log(TraceLevel.Verbose, "RemoveViewAvailableWindow");
                secondaryWindows.AbortViewAvailableNetworks();
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
        }

        /// <summary>
        /// Calls mobile core to manually select operator and progress bar waiting for completion of the operation.
        /// </summary>
        /// <param name="net">selected network</param>
        private void SelectWan(Network net, Data.PreferredWanConnection ratPreference)
        {
            using (Tracer tracer = new Tracer())
            {
                // A null network, which BreakNetworkSelection passes when no listed entry was
                // current, switches the core to automatic operator selection and ignores
                // ratPreference.
                if (net == null)
                {
                    tracer.WriteTraceLine("Set automatic operator selection");
                    mobileCore.SelectOperatorAutomatically();
                }
                else
                {
                    // The progress bar is started before the core call so it is up while the
                    // manual selection runs; automatic selection shows none.
                    progressBarLogic.StartProgressBarInAnyThread(ProgressbarType.SelectWan, ServiceType.WWAN, net.Name);
                    tracer.WriteTraceLine(string.Concat(net.OperatorID, ";", net.Name, "; RatPref=", ratPreference));
                    mobileCore.SelectOperatorManually(net.OperatorID, ratPreference);
                }
            }
        }

        /// <summary>
        /// Raises the event only when a handler is attached.
        /// </summary>
        private void InvokeNotificationMenuVisibilityShouldBeChanged(bool menuShouldBeVisible)
        {
            // ReSharper disable once UseNullPropagation
            if (NotificationMenuVisibilityShouldBeChanged != null)
            {
                NotificationMenuVisibilityShouldBeChanged(menuShouldBeVisible);
            }
        }

        /// <summary>
        /// Returns at once: all handling of the query result is queued through synchronization.Post
        /// and runs later in the callback below.
        /// </summary>
        internal void ShowViewAvailableMobilesWindow(IList<Network> networks)
        {
            /* This post is for having all the questions asked after progress bar is closed on GUI thread */
            SendOrPostCallback statechangeCaller = delegate
            {
                // Created outside the try so the finally block can dispose it on every exit path.
                Tracer tracer = new Tracer();
                try
                {
                    // The query progress bar is closed first, before any message or question is
                    // shown.
                    progressBarLogic.StopProgressBarInAnyThread(ProgressbarType.ViewAvailableMobiles);
                    /* If there are no networks <==> query not done */
                    if (networks == null || networks.Count < 1)
                    {
                        /* Display error message */
                        commonDialogs.ChangeModalFormVisibility(false);
                        // The modal form is hidden while the error box is displayed and shown
                        // again afterwards.
                        DisplayErrorMessageInGuiThread(Strings.ViewAvailableNoNetworks);
                        commonDialogs.ChangeModalFormVisibility(true);

                        // An empty result ends the query here; finally still clears
                        // ShowAvailableNetworks.
                        parent.QueryAvailableNetworkInProgress = false;
                        return;
                    }

                    /* Determine the Cell under which is currently registered */
                    Network currentNetwork = null;
                    // Among entries marked Current, keeps the one whose Bearer has the larger enum
                    // value; if none is Current, currentNetwork stays null and any later reversion
                    // selects the operator automatically.
                    foreach (var network in networks)
                    {
                        if (network.Status == NetworkStatus.Current)
                        {
                            if (currentNetwork == null || currentNetwork.Bearer < network.Bearer)
                            {
                                currentNetwork = network;
                            }
                        }
                    }
                    // If the user canceled during the query, the query is stopped and the current
                    // network is re-selected with the preference saved before the query, without
                    // showing any window.
                    if (parent.ViewAvailableMobilesIsCanceled)
                    {
                        mobileCore.StopQueryingAvailableNetworks();
                        SelectWan(currentNetwork, parent.RatPreferenceBeforeQueryNetworks);
                        return;
                    }
                    // Null and unnamed entries are dropped here, so the window may receive fewer
                    // networks than the query returned, possibly none.
                    var mobileNetworks = Convert(networks);
                    var viewAvailableNetworksArguments = new ViewAvailableNetworksArguments(mobileNetworks);
                    secondaryWindows.UpdateViewAvailableNetworks(viewAvailableNetworksArguments);
                    if (viewAvailableNetworksArguments.Updated)
                    {
                        // The window has been closed while updating
                        // It will be displayed again while handling a new progress bar
                        return;
                    }
                    // The device supplies the supported and selected RAT preferences used below;
                    // without one the window is not displayed.
                    IL2CoreDeviceInfo deviceInfo = mobileCore.CurrentDeviceInfo;
                    if (deviceInfo == null)
                    {
                        tracer.WriteErrorLine("{0}: no current device", "ShowViewAvailableMobilesWindow");
                        parent.QueryAvailableNetworkInProgress = false;
                        return;
                    }
                    bool supportBonded = false;
                    // Hidden for the duration of the dialog loop; BreakNetworkSelection and the
                    // catch block raise it with true again.
                    InvokeNotificationMenuVisibilityShouldBeChanged(false);
                    // PreferredWanConnection.Default is what GetAutomaticRatPreference returns
                    // when no preferred mode from the bearer upward is supported.
                    const Data.PreferredWanConnection AUTOMATIC = PreferredWanConnection.Default;

                    var supportedRatPreferences = deviceInfo.SupportedRatPreferences;
                    tracer.WriteTraceLine("{0}: supportedRatPreferences={1}", "ShowViewAvailableMobilesWindow", supportedRatPreferences.ToString());

                    // Canceling the question or hitting an unknown bearer goes round again and
                    // re-displays the networks window; closing the window or re-choosing an
                    // already configured current network breaks out.
                    while (!supportBonded)
                    {
                        // Owner is set to the main form on every pass before the window is
                        // displayed.
                        viewAvailableNetworksArguments.Owner = userDialogsModel.MainForm;
                        secondaryWindows.DisplayViewAvailableNetworks(viewAvailableNetworksArguments);
                        if (!viewAvailableNetworksArguments.NetworkWasSelected)
                        {
                            tracer.WriteTraceLine("{0}: screen closed or cancelled.", "ShowViewAvailableMobilesWindow");
                            BreakNetworkSelection(currentNetwork);
                            break;
                        }
                        // The selected item is expected to be a GuiMobileNetwork built by Convert,
                        // which carries the core Network it was made from.
                        GuiMobileNetwork guiMobileNetwork = viewAvailableNetworksArguments.SelectedNetwork as GuiMobileNetwork;
                        Network coreNetwork = guiMobileNetwork.CoreNetwork;
                        Data.ConnectionType bearer = coreNetwork.Bearer;
                        NetworkStatus networkStatus = coreNetwork.Status;
                        string displayTechnology = guiMobileNetwork.Bearer;

                        Data.PreferredWanConnection only;
                        Data.PreferredWanConnection automatic;
                        // Maps the bearer to its exclusive preference and to the first supported
                        // preferred mode from that bearer upward. Example: a UMTS network gives
                        // only = G3only and automatic = G3preferred if supported, else G4preferred
                        // if supported, else Default.
                        switch (bearer)
                        {
                            case Data.ConnectionType.LTE:
                                only = PreferredWanConnection.G4only;
                                automatic = GetAutomaticRatPreference(supportedRatPreferences, PreferredWanConnection.G4preferred);
                                break;
                            case Data.ConnectionType.UMTS:
                                only = PreferredWanConnection.G3only;
                                automatic = GetAutomaticRatPreference(supportedRatPreferences, PreferredWanConnection.G3preferred);
                                break;
                            case Data.ConnectionType.GPRS:
                                only = PreferredWanConnection.GPRSonly;
                                automatic = GetAutomaticRatPreference(supportedRatPreferences, PreferredWanConnection.GPRSpreferred);
                                break;
                            default:
                                logger.Log(TraceLevel.Error, "{0}: no valid bearer ({1})", "ShowViewAvailableMobilesWindow", bearer.ToString());
                                // An unknown bearer skips the question and loops back to the
                                // networks window.
                                continue;
                        }
                        // The support result is only traced; the exclusive preference is offered
                        // either way.
                        bool onlySupported = IsRatPreferenceSupported(supportedRatPreferences, only);
                        if (!onlySupported)
                        {
                            tracer.WriteTraceLine("{0}: only -> {1} not supported!", "ShowViewAvailableMobilesWindow", only.ToString());
                        }
                        bool automaticSupported = true;
                        // When no preferred mode was supported, G4G3only becomes the automatic
                        // choice; its support check is only traced.
                        if (automatic == AUTOMATIC)
                        {
                            automatic = PreferredWanConnection.G4G3only;
                            automaticSupported = IsRatPreferenceSupported(supportedRatPreferences, automatic);
                            if (!automaticSupported)
                            {
                                tracer.WriteTraceLine("{0}: auto -> {1} not supported!", "ShowViewAvailableMobilesWindow", automatic.ToString());
                            }
                        }

                        // Re-choosing the current network while the device already uses the wanted
                        // preference needs no change, so the selection is abandoned and the saved
                        // preference restored.
                        if (networkStatus == NetworkStatus.Current)
                        {
                            bool automaticMeansHomeToRoaming = true;
                            // With the flag fixed at true, the comparison is always against the
                            // automatic preference.
                            Data.PreferredWanConnection wanledRatPreference = automaticMeansHomeToRoaming ? automatic : only;
                            tracer.WriteTraceLine("{0}: Current or Home selected", "ShowViewAvailableMobilesWindow");
                            if (deviceInfo.SelectedRatPreference == wanledRatPreference)
                            {
                                tracer.WriteTraceLine("{0}: ... and already required preference -> break", "ShowViewAvailableMobilesWindow");
                                BreakNetworkSelection(currentNetwork);
                                break;
                            }
                        }

                        // The question and the exclusive-mode button include the bearer display
                        // text set by Convert.
                        string question = string.Format(Strings.StrSelectBearerPref, displayTechnology);
                        string automaticAnswer = Strings.ButtonAutomatic;
                        string onlyAnswer = string.Format(Strings.ButtonUseOnly, displayTechnology);
                        string cancelAnswer = Strings.ButtonCancel;

                        DisplayQuestionArguments displayQuestionArguments = new DisplayQuestionArguments(question, automaticAnswer, onlyAnswer, cancelAnswer);
                        commonDialogs.DisplayQuestion(displayQuestionArguments);
                        // AnswerWasEntered false means Cancel; the loop then re-displays the
                        // networks window.
                        supportBonded = displayQuestionArguments.AnswerWasEntered;
                        if (!supportBonded)
                        {
                            logger.Log(TraceLevel.Info, "{0}: Automatic? The answer was Cancel", "ShowViewAvailableMobilesWindow");
                            continue;
                        }

                        // Returns 'true' if channel should be selected automatically
                        bool autoSelectChannel = displayQuestionArguments.Answer;
                        logger.Log(TraceLevel.Info, "{0}: Automatic? The answer was {1}", "ShowViewAvailableMobilesWindow", autoSelectChannel ? "Yes" : "No");

                        Data.PreferredWanConnection ratPreference = autoSelectChannel ? automatic : only;
                        // supportBonded is now true, so the loop ends after this selection.
                        SelectWan(coreNetwork, ratPreference);
                    }
                    // Reached after an answer or a break out of the loop.
                    parent.QueryAvailableNetworkInProgress = false;
                    // Enable main window again
                    userDialogsModel.MainForm.Enabled = true;
                }
                catch (Exception ex)
                {
                    tracer.WriteErrorLine(ex);
                    // The main window is re-enabled and QueryAvailableNetworkInProgress is
                    // cleared on this path too.
                    parent.QueryAvailableNetworkInProgress = false;
                    userDialogsModel.MainForm.Enabled = true;
                    // The notification menu is restored here as well, since the dialog loop may
                    // have hidden it.
                    InvokeNotificationMenuVisibilityShouldBeChanged(true);
                }
                finally
                {
                    tracer.Dispose();
                    // Runs on every exit, including the early returns that leave
                    // QueryAvailableNetworkInProgress as it was.
                    parent.ShowAvailableNetworks = false;
                }
            };

            // Exceptions in the callback are caught inside it, not by this method.
            synchronization.Post(statechangeCaller);
        }

        /// <summary>
        /// Skips priority entries until startingRatPreference is met, then returns the first entry
        /// from there on that IsRatPreferenceSupported accepts, or Default if none. Example:
        /// starting at G3preferred with only G4preferred supported, GPRSpreferred is skipped,
        /// G3preferred fails and G4preferred is returned; starting at G4preferred without support
        /// returns Default.
        /// </summary>
        private Data.PreferredWanConnection GetAutomaticRatPreference(Data.PreferredWanConnection supportedRatPreferences, Data.PreferredWanConnection startingRatPreference)
        {
            bool found = false;
            int count = RatPreferencePriorityList.Length;

            for (int i = 0; i < count; i++)
            {
                Data.PreferredWanConnection ratPreference = RatPreferencePriorityList[i];
                // Once found is set it stays true, so every later entry is tested for support.
                if (!found)
                {
                    if (ratPreference != startingRatPreference)
                    {
                        continue;
                    }
                    found = true;
                }

                bool ratPreferenceSupported = IsRatPreferenceSupported(supportedRatPreferences, ratPreference);
                if (ratPreferenceSupported)
                {
                    return ratPreference;
                }
            }
            return PreferredWanConnection.Default;
        }

        /// <summary>
        /// Treats both values as flag sets: any shared bit counts as supported, so a wanted value
        /// with several bits passes if just one of them is supported.
        /// </summary>
        private bool IsRatPreferenceSupported(Data.PreferredWanConnection supportedRatPreferences, Data.PreferredWanConnection wantedRatPreference)
        {
            bool ratPreferenceSupported = ((supportedRatPreferences & wantedRatPreference)) != 0;
            return ratPreferenceSupported;
        }

        /// <summary>
        /// Shared by the abandon paths: stops the query, re-selects the current network, or chooses
        /// the operator automatically if it is null, with the preference saved before the query,
        /// and shows the notification menu again.
        /// </summary>
        private void BreakNetworkSelection(Network currentNetwork)
        {
            mobileCore.StopQueryingAvailableNetworks();
            SelectWan(currentNetwork, parent.RatPreferenceBeforeQueryNetworks);
            InvokeNotificationMenuVisibilityShouldBeChanged(true);
        }

        /// <summary>
        /// Null input yields an empty list; null entries and entries with null or empty names are
        /// skipped.
        /// </summary>
        private List<IGuiMobileNetwork> Convert(IEnumerable<Network> coreNetworks)
        {
            List<IGuiMobileNetwork> newNetworkList = new List<IGuiMobileNetwork>();
            if (coreNetworks != null)
            {
                GuiMobileNetwork theNetwork;
                foreach (Network coreNetwork in coreNetworks)
                {
                    if (coreNetwork != null && !string.IsNullOrEmpty(coreNetwork.Name))
                    {
                        theNetwork = Convert(coreNetwork);
                        newNetworkList.Add(theNetwork);
                    }
                }
            }
            return newNetworkList;
        }

        /// <summary>
        /// Wraps the core network so a selection in the window can be mapped back to it, then fills
        /// in the display strings.
        /// </summary>
        private GuiMobileNetwork Convert(Network coreNetwork)
        {
            GuiMobileNetwork network = new GuiMobileNetwork(coreNetwork);
            network.Name = coreNetwork.Name;
            network.OperatorId = coreNetwork.OperatorID.ToString();

            // Bearer display texts come from coreGuiSeparation rather than from the resource
            // strings.
            switch (coreNetwork.Bearer)
            {
                case Data.ConnectionType.GPRS:
                    network.Bearer = coreGuiSeparation.OpcoProfileDisplayGprs;
                    break;
                case Data.ConnectionType.UMTS:
                    network.Bearer = coreGuiSeparation.OpcoProfileDisplay3G;
                    break;
                case Data.ConnectionType.LTE:
                    network.Bearer = coreGuiSeparation.OpcoProfileDisplayLte;
                    break;
                default:
                    /* To avoid null exception in case bearer type is not found */
                    network.Bearer = string.Empty;
                    break;
            }

            // NotAllowed and unrecognized statuses get the Try button; Available, Current and Home
            // get Select.
            switch (coreNetwork.Status)
            {
                case NetworkStatus.Available:
                    network.Status = Strings.StringAvailable;
                    network.ButtonText = Strings.ButtonSelect;
                    break;
                case NetworkStatus.Current:
                    network.Status = Strings.StringCurrent;
                    network.ButtonText = Strings.ButtonSelect;
                    break;
                case NetworkStatus.Home:
                    network.Status = Strings.StringHome;
                    network.ButtonText = Strings.ButtonSelect;
                    break;
                case NetworkStatus.NotAllowed:
                    network.Status = Strings.StringNotAllowed;
                    network.ButtonText = Strings.ButtonTry;
                    break;
                default:
                    network.Status = Strings.StringUnknown;
                    network.ButtonText = Strings.ButtonTry;
                    break;
            }
            return network;
        }

        /// <summary>
        /// Shows a single OK-button error box with the application name as caption; it calls
        /// commonDialogs directly without posting.
        /// </summary>
        private void DisplayErrorMessageInGuiThread(string message)
        {
            logger.Log(TraceLevel.Verbose, "ReportError: {0}", message);

            DisplayMessageArguments displayMessageArguments = new DisplayMessageArguments(MessageType.OneOptionButton);
            displayMessageArguments.MessageBoxCaption = coreGuiSeparation.OpcoProfileDisplayApplicationName;
            displayMessageArguments.MessageBoxText = message;
            displayMessageArguments.Icon = MessageBoxIcon.Error;
            displayMessageArguments.TopMost = false;
            displayMessageArguments.OptionButton1Text = Strings.ButtonOK;
            commonDialogs.DisplayMessage(displayMessageArguments);
        }

        /// <summary>
        /// Instantiates MobileNetworksSelection class.
        /// </summary>
        internal MobileNetworksSelection(DeviceLogicModel parent,
                                        IProgressBarLogicModel progressBarLogic,
                                        ICommonDialogsModel commonDialogs,
                                        ISecondaryWindowsModel secondaryWindows,
                                        ISynchronizationLogicModel synchronization,
                                        IUserDialogsModel userDialogsModel,
                                        ICoreInstanceProvider coreInstanceProvider)
        {
            logger = LoggerProvider.GetKnownLogger(KnownLoggerType.Gui, "UIf");
            this.parent = parent;
            this.progressBarLogic = progressBarLogic;
            this.commonDialogs = commonDialogs;
            this.secondaryWindows = secondaryWindows;
            this.synchronization = synchronization;
            this.userDialogsModel = userDialogsModel;
            this.coreInstanceProvider = coreInstanceProvider;

            // Core services are resolved once here and kept for the lifetime of this object.
            mobileCore = this.coreInstanceProvider.GetInstanceOf<IL2MobileCore>();
            coreGuiSeparation = this.coreInstanceProvider.GetInstanceOf<IL2CoreGuiSeparation>();
            // Starts this instance with the parent's cancel flag cleared.
            this.parent.ViewAvailableMobilesIsCanceled = false;
        }
    }
}
