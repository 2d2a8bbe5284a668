/*
 * Keeps an ordered list of program shortcuts for the GUI in step with the core programs handler,
 * and manages which VPN client the VPN program entry uses. ShortcutModel listens to core events. A
 * program list update is compared against its own list to add and remove entries, and
 * customization and locking changes are raised again as its own events. Edits from the GUI (path,
 * label, tooltip, parameters, shortcut flag, order) change the IProgram, copy VPN values into the
 * VPN handler, save through the programs handler where needed, and raise change events. Some work
 * is posted through the synchronization model: added-program notices, VPN message dialogs and
 * rebuilds of the client list. Other events are raised on the caller's thread.
 */
namespace Galrotro.Model.Shortcut
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using System.Threading;

    using Galrotro.Base.Contracts;
    using Galrotro.Core.Contracts;
    using Galrotro.Data;
    using Galrotro.Gui.Interfaces.Adapter;
    using Galrotro.Gui.Interfaces.Common;
    using Galrotro.Gui.Interfaces.Model;
    using Galrotro.LogEngine;
    using Galrotro.View.SecondaryWindows;

    internal sealed class ShortcutModel
        : IProgramModel
        , IProgramsAdapter
        , IVpnModel
        , IVpnSettingsModel
        , IMoveable<IProgram>
    {
        /// <summary>
        /// A single static logger is shared by every instance and is used for the move, position
        /// and error traces below.
        /// </summary>
        private static readonly Logger logger = LoggerProvider.GetKnownLogger(KnownLoggerType.ApplicationStart);

        /// <summary>
        /// The model's own ordered copy of the programs. Its order is what Move swaps and what
        /// DetermineProgramSequence numbers, and the core list is compared against it on each
        /// update.
        /// </summary>
        private readonly List<IProgram> programs;
        private readonly ICoreInstanceProvider coreInstanceProvider;
        private readonly IL2CoreGuiSeparation coreGuiSeparation;
        private readonly IMessageLogicModel messageLogic;
        private readonly ISynchronizationLogicModel synchronization;
        /// <summary>
        /// Cache of the installed VPN clients. It is created lazily, and both the VpnClientList
        /// getter and the installation handler clear and refill it.
        /// </summary>
        private ArrayList vpnClientList;
        /// <summary>
        /// Null when the operator profile lacks the VPN feature or no handler instance is returned.
        /// VPN members here check for null before use, or rely on IsVpnConfigured, which is false
        /// without a handler.
        /// </summary>
        private readonly IVpnHandler vpnHandler;

        /// <summary>
        /// Connects to the core. It fetches the GUI-separation service, sets up the optional VPN
        /// handler, and subscribes to customization, locking, SMS-tool and program-list events. The
        /// program list stays empty until the programs handler raises UpdateProgramList.
        /// </summary>
        internal ShortcutModel(
            ICoreInstanceProvider coreInstanceProvider,
            IConnectionRequiredCheckModel connectionRequiredCheck,
            ICommandToolAdapter smsMenuCommand,
            IMessageLogicModel messageLogic,
            ISynchronizationLogicModel synchronization)
        {
            this.messageLogic = messageLogic;
            this.synchronization = synchronization;
            this.coreInstanceProvider = coreInstanceProvider;
            this.coreGuiSeparation = this.coreInstanceProvider.GetInstanceOf<IL2CoreGuiSeparation>();
            this.ConnectionRequiredCheck = connectionRequiredCheck;

            // The handler is only requested when the profile has the VPN feature, so without that
            // feature every VPN path sees null.
            this.vpnHandler = null;
            if (this.coreGuiSeparation.OpcoProfileFeaturesVpn)
            {
                this.vpnHandler = this.coreInstanceProvider.GetInstanceOf<IVpnHandler>();
                if (this.vpnHandler != null)
                {
                    // Subscribed before OpenVpn, so an installation event raised while the VPN is
                    // being opened still reaches the handler.
                    this.vpnHandler.VpnInstallationEvent += this.VpnInstallationEventHandler;
                    this.vpnHandler.OpenVpn();

                    this.vpnHandler.VpnMessageEvent += this.VpnMessageEventHandler;
                }
            }

            this.programs = new List<IProgram>();

            // Customization changes are posted as ProgramListUpdated, and locking updates are
            // forwarded as GetLocking.
            this.coreGuiSeparation.CustomizationOnCondition += this.OnCustomizationOnCondition;
            this.coreGuiSeparation.LockingIsUpdatedInServiceManager += this.CheckLocking;

            smsMenuCommand.ToolClicked += this.smsMenuCommand_ToolClicked;
            var programsHandler = this.coreInstanceProvider.GetInstanceOf<IQualaliaProgramsHandler>();

            //// This is only way to get translated SMS name
            programsHandler.UpdateProgramList += this.UpdateProgramsHandlerUpdateProgramList;
        }

        /// <summary>
        /// Starts the first program whose ProgramName equals the core's SMS program name. It goes
        /// through the connection-required check, not a direct launch. If nothing matches, only an
        /// error is logged.
        /// </summary>
        private void smsMenuCommand_ToolClicked()
        {
            foreach (var program in this.programs)
            {
                if (program.ProgramName.Equals(this.coreGuiSeparation.QualaliaProgramsSms))
                {
                    this.OnStartProgram(program);
                    return;
                }
            }

            logger.Log(TraceLevel.Error, "SMS tool clicked, but no SMS program in list!");
        }

        public event Action VpnConfigurationChanged;

        /// <summary>
        /// False whenever no VPN handler exists. Otherwise the handler's UseVpn flag decides, and
        /// shortcut rules for VPN programs depend on it.
        /// </summary>
        public bool IsVpnConfigured
        {
            get
            {
                if (this.vpnHandler == null)
                {
                    return false;
                }

                return this.vpnHandler.UseVpn;
            }
        }

        /// <summary>
        /// Resets the VPN choice: other-VPN off, each cached client unused with an empty profile
        /// name, then the handler disconnects and deselects. Any exception is swallowed, so callers
        /// always continue.
        /// </summary>
        private void DeselectVpn()
        {
            try
            {
                this.UseOtherVpn = false;
                if (this.vpnClientList != null)
                {
                    foreach (IVpnClient client in this.vpnClientList)
                    {
                        client.UseClient = false;
                        client.SettingsName = string.Empty;
                    }
                }

                if (this.vpnHandler != null)
                {
                    this.vpnHandler.DisconnectVpn();
                    this.vpnHandler.DeselectVpn();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Asks the handler to refresh which clients are supported and installed before the client
        /// list is read.
        /// </summary>
        private void CheckVpnInstallation()
        {
            if (this.vpnHandler != null)
            {
                this.vpnHandler.EstablishSupportedVpnClients();
            }
        }

        /// <summary>
        /// Returns the name of the first client marked UseClient and turns other-VPN off. If no
        /// client is marked and other-VPN is on, it returns the caller's currentVpn. Otherwise it
        /// returns an empty string. Example: clients A (unused) and B (used) give "B". No marked
        /// client with UseOtherVpn true gives currentVpn back.
        /// </summary>
        public string DetermineCurrentVpnClient(string currentVpn)
        {
            this.CheckVpnInstallation();
            string currentClient = string.Empty;
            // Reading VpnClientList rebuilds it from the handler, so only installed clients are
            // checked.
            foreach (IVpnClient client in this.VpnClientList)
            {
                if (client.UseClient)
                {
                    currentClient = client.ClientName;
                    this.UseOtherVpn = false;
                    break;
                }
            }

            if (this.UseOtherVpn)
            {
                currentClient = currentVpn;
            }

            return currentClient;
        }

        /// <summary>
        /// Applies a VPN choice from the settings dialog, for VPN programs only. With deselect,
        /// monitoring is stopped and all clients are reset before the change, and monitoring is
        /// restarted afterwards. A selected option turns the shortcut on. A cleared option turns it
        /// off.
        /// </summary>
        public void SetVpnOption(string client, IProgram program, IOption option, string profile, bool deselect)
        {
            if (program == null)
            {
                throw new ArgumentNullException("program");
            }

            if (option == null)
            {
                throw new ArgumentNullException("option");
            }

            if (program.ProgramType == L0ApplicationType.VPN)
            {
                if (deselect)
                {
                    this.StopVpnMonitoring();
                    this.DeselectVpn();
                }

                if (option.Selected)
                {
                    program.ShowAsShortcutEnabled = true;
                    // Set first as the fallback: a client name that matches none of the handler's
                    // clients is treated as another VPN given by path.
                    this.UseOtherVpn = true;
                    if (this.vpnHandler != null && this.vpnHandler.ClientList != null)
                    {
                        foreach (IVpnClient vpnClient in this.vpnHandler.ClientList)
                        {
                            if (client == vpnClient.ClientName)
                            {
                                // The matched client keeps the chosen profile and becomes the
                                // active client, which turns the other-VPN fallback off again.
                                vpnClient.SettingsName = profile;
                                vpnClient.UseClient = true;
                                this.UseOtherVpn = false;
                                break;
                            }
                        }
                    }

                    this.SetShortcut(program);
                }
                else
                {
                    this.SetNoShortcut(program);
                }

                if (deselect)
                {
                    this.StartVpnMonitoring();
                }

                // ProgramUpdated is raised synchronously for the VPN program after either branch.
                this.OnProgramUpdated(program);
            }
        }

        /// <summary>
        /// Handles the handler's installation event. It posts a rebuild of the installed-client
        /// cache through the synchronization model, so the list is changed on that context. Errors
        /// both in posting and inside the callback are swallowed.
        /// </summary>
        private void VpnInstallationEventHandler()
        {
            try
            {
                this.synchronization.Post((param0) =>
                    {
                        try
                        {
                            if (this.vpnClientList == null)
                            {
                                this.vpnClientList = new ArrayList();
                            }

                            // The cache is cleared before the null check, so with no handler or
                            // client list it ends up empty instead of keeping stale clients.
                            this.vpnClientList.Clear();

                            if (this.vpnHandler == null || this.vpnHandler.ClientList == null)
                            {
                                return;
                            }

                            foreach (IVpnClient vpnClient in this.vpnHandler.ClientList)
                            {
                                if (vpnClient.IsClientInstalled)
                                {
                                    this.vpnClientList.Add(vpnClient);
                                }
                            }
                        }
                        catch
                        {
                        }
                    });
            }
            catch
            {
            }
        }

        public ArrayList SettingsList { get; set; }

        public string SelectedVpn { get; set; }

        private bool SettingsVisible { get; set; }

        /// <summary>
        /// Passes straight through to the user-profile flag kept by the core GUI-separation
        /// service.
        /// </summary>
        public bool IncorporateScenario
        {
            get { return this.coreGuiSeparation.UserProfileAbcInCorporateScenario; }
            set { this.coreGuiSeparation.UserProfileAbcInCorporateScenario = value; }
        }

        /// <summary>
        /// Fills SettingsList and SelectedVpn for the named client. Everything is reset first. A
        /// client that is missing or not installed therefore leaves an empty list, an empty
        /// selection and SettingsVisible false. Exceptions are swallowed and leave whatever was set
        /// so far.
        /// </summary>
        public void DetermineVpnSettings(string client)
        {
            try
            {
                if (this.SettingsList == null)
                {
                    this.SettingsList = new ArrayList();
                }

                this.SettingsList.Clear();
                this.SelectedVpn = string.Empty;
                this.SettingsVisible = false;
                if (this.vpnHandler == null || this.vpnHandler.ClientList == null)
                {
                    return;
                }

                foreach (IVpnClient vpnClient in this.vpnHandler.ClientList)
                {
                    if (client == vpnClient.ClientName)
                    {
                        // An installed client makes the settings visible. A client that is not
                        // installed stops the search with nothing listed.
                        this.SettingsVisible = vpnClient.IsClientInstalled;

                        if (!this.SettingsVisible)
                        {
                            break;
                        }

                        foreach (object clientProfile in vpnClient.ClientProfiles)
                        {
                            this.SettingsList.Add(clientProfile);
                        }

                        // A null profile name becomes an empty string, so SelectedVpn is never
                        // null after this method runs.
                        this.SelectedVpn = !string.IsNullOrEmpty(vpnClient.SettingsName) ? vpnClient.SettingsName : string.Empty;
                        break;
                    }
                }
            }
            catch
            {
            }
        }

        private void StartVpnMonitoring()
        {
            if (this.vpnHandler != null)
            {
                this.vpnHandler.StartVpnMonitoring();
            }
        }

        private void StopVpnMonitoring()
        {
            if (this.vpnHandler != null)
            {
                this.vpnHandler.StopVpnMonitoring();
            }
        }

        /// <summary>
        /// Each read clears the same ArrayList instance and refills it with the installed clients.
        /// A reference a caller kept from an earlier read changes with it, and a value assigned
        /// through the setter is emptied and refilled on the next read.
        /// </summary>
        public ArrayList VpnClientList
        {
            get
            {
                if (this.vpnClientList == null)
                {
                    this.vpnClientList = new ArrayList();
                }

                this.vpnClientList.Clear();

                if (this.vpnHandler != null && this.vpnHandler.ClientList != null)
                {
                    foreach (IVpnClient vpnClient in this.vpnHandler.ClientList)
                    {
                        if (vpnClient.IsClientInstalled)
                        {
                            this.vpnClientList.Add(vpnClient);
                        }
                    }
                }

                return this.vpnClientList;
            }

            set
            {
                this.vpnClientList = value;
            }
        }

        /// <summary>
        /// Proxies the handler's other-VPN flag. Without a handler it reads false and writes are
        /// ignored.
        /// </summary>
        public bool UseOtherVpn
        {
            get
            {
                if (this.vpnHandler == null)
                {
                    return false;
                }

                return this.vpnHandler.UseOtherVpn;
            }

            set
            {
                if (this.vpnHandler != null)
                {
                    this.vpnHandler.UseOtherVpn = value;
                }
            }
        }

        /// <summary>
        /// Handles VPN messages on the synchronization context. It shows an error text for the
        /// client type, or a credentials dialog when the event is a prompt. The captured argument
        /// is read only when the posted callback runs.
        /// </summary>
        public void VpnMessageEventHandler(VpnMessageArgs e)
        {
            SendOrPostCallback messageHandler = (param0) =>
                {
                    if (this.vpnHandler == null)
                    {
                        return;
                    }

                    // Unsubscribed while a message or modal dialog is being handled and subscribed
                    // again at the end, so messages raised in between are not delivered to this
                    // model.
                    this.vpnHandler.VpnMessageEvent -= this.VpnMessageEventHandler;

                    switch (e.clientType)
                    {
                        case ClientType.Nokia:
                            logger.Log(TraceLevel.Verbose, "Show message dialog {0}.", e.Message);
                            // Only the listed Nokia failures map to a message text. Any other
                            // message value is logged and otherwise ignored.
                            switch (e.Message)
                            {
                                case VpnMessageEnum.ConnectVariableFailed:
                                    this.DisplayMessage(MessageID.MessageInformationMobileConnectTextboxFailedConfigVariable);
                                    break;
                                case VpnMessageEnum.ConnectFailed:
                                    this.DisplayMessage(MessageID.MessageInformationMobileConnectTextboxMobileConnectConnectionFailed);
                                    break;
                                case VpnMessageEnum.ConnectLanguageFailed:
                                    this.DisplayMessage(MessageID.MessageInformationMobileConnectTextboxFailedDirectIpConfiguration);
                                    break;
                                case VpnMessageEnum.ConnectLaunchSettingsFailed:
                                    this.DisplayMessage(MessageID.MessageInformationMobileConnectTextboxMobileConnectLaunchSettingFailed);
                                    break;
                                case VpnMessageEnum.ConnectLaunchFailed:
                                    this.DisplayMessage(MessageID.MessageInformationMobileConnectTextboxMobileConnectFailed);
                                    break;
                                case VpnMessageEnum.ConnectBrandMissingFailed:
                                    this.DisplayMessage(MessageID.MessageInformationMobileConnectTextboxBrandingFailed);
                                    break;
                            }

                            break;
                        case ClientType.Cisco:
                            if (e.eventType == VpnEventType.Prompt)
                            {
                                logger.Log(TraceLevel.Verbose, "Show Cisco credentials dialog.");
                                var credentialsDialog = new EnterVpnCredentials();

                                // The dialog's user name is pre-filled with the last non-empty
                                // name the prompt supplies. Empty names leave it unchanged.
                                foreach (var userName in e.userPromptInfo.UserNames)
                                {
                                    if (!string.IsNullOrEmpty(userName))
                                    {
                                        credentialsDialog.BoxUsername = userName;
                                    }
                                }

                                var dialogResult = credentialsDialog.ShowDialog();

                                // For Cisco, cancelling the prompt disconnects the VPN. Any other
                                // result sends the entered credentials.
                                if (dialogResult == System.Windows.Forms.DialogResult.Cancel)
                                {
                                    this.vpnHandler.DisconnectVpn();
                                }
                                else
                                {
                                    this.vpnHandler.SendCiscoAnyConnectAuthentication(credentialsDialog.BoxUsername, credentialsDialog.BoxPassword);
                                    credentialsDialog.Close();
                                }
                            }

                            break;
                        case ClientType.Fortinet:
                            if (e.eventType == VpnEventType.Prompt)
                            {
                                logger.Log(TraceLevel.Verbose, "Show Fortinet credentials dialog.");
                                var credentialsDialog = new EnterVpnCredentials();

                                var dialogResult = credentialsDialog.ShowDialog();

                                // For Fortinet, cancelling sends nothing and does not disconnect.
                                // Otherwise the credentials and the remember-password choice are
                                // sent.
                                if (dialogResult != System.Windows.Forms.DialogResult.Cancel)
                                {
                                    this.vpnHandler.SendFortinetAuthentication(credentialsDialog.BoxUsername, credentialsDialog.BoxPassword, credentialsDialog.RememberPassword);
                                    credentialsDialog.Close();
                                }
                            }

                            break;
                        case ClientType.Pulse:
                            switch (e.Message)
                            {
                                // Both a stop while the VPN is running and a failed connect tell
                                // the user to close Pulse Secure.
                                case VpnMessageEnum.StopVpnWhileRunning:
                                case VpnMessageEnum.VpnConnectFailed:
                                    this.DisplayMessage(MessageID.MessageInformationMustClosePulseSecure);
                                    break;
                            }

                            break;
                    }

                    this.vpnHandler.VpnMessageEvent += this.VpnMessageEventHandler;
                };

            this.synchronization.Post(messageHandler);
        }

        private void DisplayMessage(MessageID messageId)
        {
            this.messageLogic.DisplayMessage(messageId);
        }

        public event Action GetLocking;

        /// <summary>
        /// Forwards the core's locking update as GetLocking, synchronously and only when someone is
        /// subscribed.
        /// </summary>
        private void CheckLocking()
        {
            var eventHandler = this.GetLocking;
            if (eventHandler != null)
            {
                eventHandler();
            }
        }

        public event Action ProgramAdded;

        public event Action<IProgram> ProgramUpdated;

        public event Action ProgramDeleted;

        public event Action<IProgram> TooltipChanged;

        public event Action ShowAsShortcutChanged;

        public event Action ProgramListUpdated;

        public IConnectionRequiredCheckModel ConnectionRequiredCheck { get; set; }

        /// <summary>
        /// The Client ribbon tab's enabled state, as reported by the core.
        /// </summary>
        public bool IsFunctionEnabled
        {
            get { return this.coreGuiSeparation.IsFunctionEnabled(L0RibbonTabType.Client); }
        }

        /// <summary>
        /// Gives each program its 1-based position in the model's list order. Example: three
        /// programs get indices 1, 2 and 3. Move writes 0-based indices for visible programs
        /// instead.
        /// </summary>
        public void DetermineProgramSequence()
        {
            var programsHandler = this.coreInstanceProvider.GetInstanceOf<IQualaliaProgramsHandler>();
            int sequence = 1;
            foreach (IProgram program in this.programs)
            {
                programsHandler.SetProgramIndex(program, sequence++);
            }
        }

        /// <summary>
        /// Lazy iterator over the model's list, so it reflects the list at enumeration time.
        /// L0Destination.All skips the destination test. Any other value needs at least one shared
        /// flag bit. Example: a program created only for Desktop is skipped for Tab|ShortCut.
        /// Programs that are not visible are always skipped.
        /// </summary>
        public IEnumerable<IProgram> GetVisibleProgramsFor(L0Destination destination)
        {
            foreach (var program in this.programs)
            {
                if ((destination != L0Destination.All && (program.CreateIn & destination) == 0)
                    || program.IsVisible == false)
                {
                    continue;
                }

                yield return program;
            }

            yield break;
        }

        public void OnStartProgram(IProgram program)
        {
            this.ConnectionRequiredCheck.StartProgram(program);
        }

        /// <summary>
        /// An empty or null path returns null and changes nothing. Otherwise the core creates the
        /// program, which is added to the list, announced (posted), and then recorded in the user
        /// profile. Unlike the private Add, VPN shortcut rules are not applied here and visibility
        /// is not checked.
        /// </summary>
        public IProgram NewProgram(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return null;
            }

            var programsHandler = this.coreInstanceProvider.GetInstanceOf<IQualaliaProgramsHandler>();
            var program = programsHandler.CreateProgram(path);
            this.programs.Add(program);

            this.OnProgramAdded(program);

            programsHandler.UpdateUserProfile(program, L2QualaliaProgramAction.Add);

            return program;
        }

        /// <summary>
        /// Removes the program locally and raises the deletion events before the user profile
        /// records the deletion.
        /// </summary>
        public void DeleteProgram(IProgram program)
        {
            this.Delete(program);

            var programsHandler = this.coreInstanceProvider.GetInstanceOf<IQualaliaProgramsHandler>();
            programsHandler.UpdateUserProfile(program, L2QualaliaProgramAction.Delete);
        }

        /// <summary>
        /// A non-empty path updates the program, enables its shortcut option and raises
        /// ProgramUpdated. For a VPN program it also becomes the handler's other-VPN location with
        /// other-VPN switched on. ProgramsAsShortCutChanged is raised even when the path is empty.
        /// </summary>
        public void ChangeProgram(IProgram program, string path)
        {
            if (!string.IsNullOrEmpty(path))
            {
                program.Path = path;
                if (program.ProgramType == L0ApplicationType.VPN && this.vpnHandler != null)
                {
                    program.Path = path;
                    this.vpnHandler.OtherVpnLocation = path;
                    this.vpnHandler.UseOtherVpn = true;
                }

                program.ShowAsShortcutEnabled = true;

                this.OnProgramUpdated(program);
            }

            this.OnProgramAsShorCutChanged();
        }

        /// <summary>
        /// The label is set without validation, then both update events are raised.
        /// </summary>
        public void ChangeLabel(IProgram program, string label)
        {
            program.Name = label;
            this.OnProgramUpdated(program);
            this.OnProgramAsShorCutChanged();
        }

        /// <summary>
        /// Disables the shortcut option. Only when the shortcut was shown is it turned off, the VPN
        /// handler's shortcut flag cleared for a VPN program, and change events raised. An already
        /// hidden shortcut raises nothing.
        /// </summary>
        private void SetNoShortcut(IProgram program)
        {
            program.ShowAsShortcutEnabled = false;
            if (program.ShowAsShortcut)
            {
                program.ShowAsShortcut = false;
                if (program.ProgramType == L0ApplicationType.VPN && this.vpnHandler != null)
                {
                    this.vpnHandler.VpnShortcut = false;
                }

                this.OnShowAsShortcutChanged(program);
            }
        }

        /// <summary>
        /// Enables the shortcut option. Only when the shortcut was hidden is it turned on, the VPN
        /// handler's flag set for a VPN program, and change events raised.
        /// </summary>
        private void SetShortcut(IProgram program)
        {
            program.ShowAsShortcutEnabled = true;
            if (!program.ShowAsShortcut)
            {
                program.ShowAsShortcut = true;
                if (program.ProgramType == L0ApplicationType.VPN && this.vpnHandler != null)
                {
                    this.vpnHandler.VpnShortcut = true;
                }

                this.OnShowAsShortcutChanged(program);
            }
        }
        
        /// <summary>
        /// Stores the arguments, and for a VPN program also the handler's other-VPN parameter. No
        /// change event is raised.
        /// </summary>
        public void ChangeParameters(IProgram program, string parameters)
        {
            if (program == null)
            {
                throw new ArgumentNullException("program");
            }

            program.Arguments = parameters;
            if (program.ProgramType == L0ApplicationType.VPN && this.vpnHandler != null)
            {
                this.vpnHandler.OtherVpnParameter = parameters;
            }
        }

        /// <summary>
        /// Raises TooltipChanged for the program and then the shortcut-list change.
        /// </summary>
        public void ChangeTooltip(IProgram program, string tooltip)
        {
            if (program == null)
            {
                throw new ArgumentNullException("program");
            }

            program.Tooltip = tooltip;
            this.OnTooltipChanged(program);
            this.OnProgramAsShorCutChanged();
        }

        /// <summary>
        /// Sets the shortcut flag and raises events only when the value actually changes. VPN
        /// programs keep the handler's VpnShortcut flag in step.
        /// </summary>
        public void ChangeShowAsShortcut(IProgram program, bool check)
        {
            if (program == null)
            {
                throw new ArgumentNullException("program");
            }

            // An unconfigured VPN program cannot be turned on as a shortcut. The check value is
            // ignored, and a shown shortcut is turned off.
            if (program.ProgramType == L0ApplicationType.VPN && !this.IsVpnConfigured)
            {
                if (program.ShowAsShortcut)
                {
                    this.SetNoShortcut(program);
                    this.OnShowAsShortcutChanged(program);

                    if (this.vpnHandler != null)
                    {
                        this.vpnHandler.VpnShortcut = false;
                    }
                }

                return;
            }

            if (program.ShowAsShortcut != check)
            {
                program.ShowAsShortcut = check;
                if (program.ProgramType == L0ApplicationType.VPN)
                {
                    // Reached only for a configured VPN, and IsVpnConfigured is false without a
                    // handler, so the handler exists here.
                    this.vpnHandler.VpnShortcut = check;
                }

                this.OnShowAsShortcutChanged(program);
            }
        }

        /// <summary>
        /// Each of the three integration flags is passed separately with the full options value,
        /// and the programs handler applies that one flag to the program.
        /// </summary>
        public void SetIntegrationOptions(IProgram program, IntegrationOptions options)
        {
            var programsHandler = this.coreInstanceProvider.GetInstanceOf<IQualaliaProgramsHandler>();

            programsHandler.SetIntegrationOption(program, options, IntegrationOptions.Trace);
            programsHandler.SetIntegrationOption(program, options, IntegrationOptions.ServiceManager);
            programsHandler.SetIntegrationOption(program, options, IntegrationOptions.MobileBroadbandConnection);
        }

        public event Action<PriorizationChangedEventArgs<IProgram>> Moved;

        /// <summary>
        /// Moves a program one place among the visible Tab or ShortCut programs. It swaps it with
        /// its neighbour in the full list until its visible position changes, which steps over
        /// hidden entries. Lower uses -1, toward the start of the list. Example: [A, hidden H, B],
        /// moving B lower swaps twice to give [B, A, H].
        /// </summary>
        public void Move(PriorizationDirection direction, IProgram program)
        {
            var programsHandler = this.coreInstanceProvider.GetInstanceOf<IQualaliaProgramsHandler>();
            var modifier = direction == PriorizationDirection.Lower ? -1 : 1;

            IList<IProgram> visiblePrograms = this.programs.FindAll((p) => p.IsVisible && ((p.CreateIn & (L0Destination.Tab | L0Destination.ShortCut))) != 0);
            // If the program is not itself in the visible set this stays -1. The loop condition
            // then stays true until the bounds check returns.
            int previousVisibleIndex = visiblePrograms.IndexOf(program);
            int programIndex, nextIndex;

            do
            {
                programIndex = this.programs.IndexOf(program);
                nextIndex = programIndex + modifier;

                logger.Log(
                    TraceLevel.Verbose,
                    "Moving Name={0};Current={1};Next={2}",
                    program.Name,
                    programIndex.ToString(),
                    nextIndex.ToString());

                if (nextIndex < 0 || nextIndex >= this.programs.Count)
                {
                    logger.Log(TraceLevel.Warning, "Unexpected moving shortcut out of bounds! {0}", program);
                    return;
                }

                var nextProgram = this.programs[nextIndex];
                // The local list and the core handler are both swapped, so their orders stay
                // aligned.
                this.SwapProgram(programIndex, modifier);

                programsHandler.SwapProgram(program, nextProgram);

                visiblePrograms = this.programs.FindAll((p) => p.IsVisible && ((p.CreateIn & (L0Destination.Tab | L0Destination.ShortCut))) != 0);
            }
            while (previousVisibleIndex == visiblePrograms.IndexOf(program));

            // nextIndex is the program's new position in the full list, not among visible ones.
            this.OnProgramMoved(program, direction, nextIndex);

            // Visible programs are then renumbered from 0 in their new order, which overwrites any
            // index set while raising Moved.
            int indexCount = 0;
            foreach (IProgram visiblemProgram in visiblePrograms)
            {
                programsHandler.SetProgramIndex(visiblemProgram, indexCount++);
            }
        }

        /// <summary>
        /// Position among visible Tab or ShortCut programs, used to decide whether the item can
        /// move up or down.
        /// </summary>
        public ListPosition PositionOf(IProgram program)
        {
            IList<IProgram> visiblePrograms = new List<IProgram>(
                this.GetVisibleProgramsFor(L0Destination.Tab | L0Destination.ShortCut));

            return this.PositionOf(visiblePrograms, program);
        }

        /// <summary>
        /// Flags from the item's index. A missing item gives NoItems. A single item gives Default
        /// only. In longer lists index 0 adds StartOfList and the last index adds EndOfList.
        /// Example: in three items index 0 gives StartOfList and index 2 gives EndOfList.
        /// Exceptions are logged and give NoItems.
        /// </summary>
        public ListPosition PositionOf(IList<IProgram> items, IProgram item)
        {
            try
            {
                int index = items.IndexOf(item);
                if (index < 0)
                {
                    logger.Log(TraceLevel.Error, "Index={0}. {1}", index.ToString(), item);
                    return ListPosition.NoItems;
                }

                var position = ListPosition.Default;
                if (items.Count > 1)
                {
                    if (index == 0)
                    {
                        position |= ListPosition.StartOfList;
                    }

                    if (index == (items.Count - 1))
                    {
                        position |= ListPosition.EndOfList;
                    }

                    foreach (var visibleItem in items)
                    {
                        logger.Log(
                            TraceLevel.Verbose,
                            "{0}. {1}",
                            items.IndexOf(visibleItem).ToString(),
                            visibleItem);
                    }
                }

                logger.Log(TraceLevel.Verbose, "{0}:{1}", position, item);

                return position;
            }
            catch (Exception e)
            {
                logger.Log(TraceLevel.Error, e.Message);
                return ListPosition.NoItems;
            }
        }

        /// <summary>
        /// Re-reads shortcuts for all five destinations and the types in scope from the core and
        /// compares them with the local list. Entries only in the core list are added, and entries
        /// only in the local list are removed.
        /// </summary>
        private void UpdateProgramsHandlerUpdateProgramList()
        {
            var programsHandler = this.coreInstanceProvider.GetInstanceOf<IQualaliaProgramsHandler>();
            var quickStartSelection = this.coreInstanceProvider.GetInstanceOf<IRunQuickStartSelection>();

            var typesInScope = new List<L0ApplicationType>()
                                       {
                                           L0ApplicationType.URL,
                                           L0ApplicationType.VPN,
                                           L0ApplicationType.Update
                                       };


            // Application-type programs are only loaded when no quick start is detected.
            if (!quickStartSelection.IsQuickStartDetected)
            {
                typesInScope.Add(L0ApplicationType.Application);
            }

            IList<IProgram> currentProgramList = programsHandler.GetShortcuts(
                L0Destination.Tab | L0Destination.ShortCut | L0Destination.QualaliaToolBar | L0Destination.Desktop | L0Destination.StartMenu,
                typesInScope.ToArray());
            var newProgramList = new List<IProgram>(currentProgramList);
            var programListComparer = new ProgramListComparer();

            ////Find new entries in program list
            IEnumerable<IProgram> newProgramsList = programListComparer.CompareProgramLists(newProgramList, this.programs);

            foreach (var program in newProgramsList)
            {
                // Tool-bar entries are not added while no quick start is detected.
                if ((program.CreateIn & L0Destination.QualaliaToolBar) != 0
                    && !quickStartSelection.IsQuickStartDetected)
                {
                    continue;
                }

                this.Add(program);
            }

            ////Find deleted entries in program list
            IEnumerable<IProgram> deletedPrograms = programListComparer.CompareProgramLists(this.programs, newProgramList);

            foreach (var program in deletedPrograms)
            {
                this.Delete(program);
            }
        }

        public event Action ProgramsAsShortCutChanged;

        /// <summary>
        /// Appends a program found in a core update. A VPN program takes its shown state from the
        /// handler when the VPN is configured, and has its shortcut turned off otherwise.
        /// ProgramAdded is only raised for visible programs. Any exception is logged and not passed
        /// on.
        /// </summary>
        private void Add(IProgram program)
        {
            try
            {
                this.programs.Add(program);

                var type = program.ProgramType;
                if (type == L0ApplicationType.VPN)
                {
                    if (this.IsVpnConfigured)
                    {
                        this.ChangeShowAsShortcut(program, this.vpnHandler.VpnShortcut);
                    }
                    else
                    {
                        this.SetNoShortcut(program);
                    }
                }

                if (program.IsVisible)
                {
                    this.OnProgramAdded(program);
                }
            }
            catch (Exception e)
            {
                logger.Log(TraceLevel.Error, e, "Add IProgram");
            }
        }

        /// <summary>
        /// List.Remove returns false for an unknown program, but the deletion events are raised
        /// either way.
        /// </summary>
        private void Delete(IProgram program)
        {
            this.programs.Remove(program);
            this.OnProgramDeleted(program);
        }

        /// <summary>
        /// Does nothing when nobody listens to Moved. Otherwise, after notifying, it stores the new
        /// index in the core and calls ChangeProgram with the unchanged path, which raises the
        /// update events and, for a VPN program, sets the handler's other-VPN location.
        /// </summary>
        private void OnProgramMoved(IProgram program, PriorizationDirection direction, int newIndex)
        {
            var eventHandler = this.Moved;
            if (eventHandler == null)
            {
                return;
            }

            eventHandler(new PriorizationChangedEventArgs<IProgram>(direction, program, newIndex));

            var coreProgramsHandler = this.coreInstanceProvider.GetInstanceOf<IQualaliaProgramsHandler>();
            coreProgramsHandler.SetProgramIndex(program, newIndex);
            this.ChangeProgram(program, program.Path);
        }

        /// <summary>
        /// The delegate is read before posting, so subscribers present at call time are the ones
        /// notified on the synchronization context.
        /// </summary>
        private void OnProgramAdded(IProgram program)
        {
            var eventHandler = this.ProgramAdded;
            if (eventHandler == null)
            {
                return;
            }

            SendOrPostCallback del = (param0) =>
                {
                    eventHandler();
                };

            this.synchronization.Post(del);
        }

        private void OnProgramUpdated(IProgram program)
        {
            var eventHandler = this.ProgramUpdated;
            if (eventHandler != null)
            {
                eventHandler(program);
            }
        }

        /// <summary>
        /// Every deletion also raises the shortcut-list change.
        /// </summary>
        private void OnProgramDeleted(IProgram program)
        {
            var eventHandler = this.ProgramDeleted;
            if (eventHandler != null)
            {
                eventHandler();
            }

            this.OnProgramAsShorCutChanged();
        }

        private void OnProgramAsShorCutChanged()
        {
            var eventHandler = this.ProgramsAsShortCutChanged;
            if (eventHandler != null)
            {
                eventHandler();
            }
        }

        private void OnTooltipChanged(IProgram program)
        {
            var eventHandler = this.TooltipChanged;
            if (eventHandler != null)
            {
                eventHandler(program);
            }
        }

        /// <summary>
        /// Every shown-state change also raises the shortcut-list change.
        /// </summary>
        private void OnShowAsShortcutChanged(IProgram program)
        {
            var eventHandler = this.ShowAsShortcutChanged;
            if (eventHandler != null)
            {
                eventHandler();
            }

            this.OnProgramAsShorCutChanged();
        }

        /// <summary>
        /// Logs each program when verbose tracing is on, then posts ProgramListUpdated and the
        /// shortcut-list change. Any exception from subscribers is logged inside the callback.
        /// </summary>
        private void OnCustomizationOnCondition()
        {
            if (logger.IsLogLevelEnabled(TraceLevel.Verbose))
            {
                foreach (var program in this.programs)
                {
                    logger.Log(TraceLevel.Verbose, program);
                }
            }

            SendOrPostCallback del = (param0) =>
                {
                    try
                    {
                        var eventHandler = this.ProgramListUpdated;
                        if (eventHandler != null)
                        {
                            eventHandler();
                        }

                        this.OnProgramAsShorCutChanged();
                    }
                    catch (Exception e)
                    {
                        logger.Log(TraceLevel.Error, e, "Customization_OnCondition");
                    }
                };

            this.synchronization.Post(del);
        }

        /// <summary>
        /// Reverses the two-element range that contains the current item and its neighbour. With +1
        /// that range starts at currentIndex. With -1 it starts one earlier. Example: [A, B, C]
        /// with currentIndex 2 and -1 reverses from index 1 to give [A, C, B].
        /// </summary>
        private void SwapProgram(int currentIndex, int modifier)
        {
            int insertIndex = currentIndex;
            if (modifier < 0)
            {
                insertIndex--;
            }

            this.programs.Reverse(insertIndex, 2);
        }
    }
}
