/*
 * Keeps an ordered in-memory list of program shortcuts and keeps it in step with a programs
 * handler obtained from the core instance provider. The handler's UpdateProgramList event drives a
 * two-way comparison that adds and deletes entries, while edits, moves and deletions are written
 * back through UpdateUserProfile and SetProgramIndex. VPN and WLAN entries are special program
 * types. Their shortcut state is tied to a VPN handler and to the WLAN section of the profile
 * settings, and the VPN parts are also gated by the VPN feature flag in OpcoSettings. Changes are
 * reported through per-program events plus the general ProgramsAsShortCutChanged event. Callbacks
 * from the VPN handler and from Customization are posted to the synchronization context captured
 * in the constructor, so listeners and dialogs run there.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using Galrotro.LogEngine;
using Galrotro.SettingsManager;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Galrotro.CommonDialogs;
using Galrotro.Contracts.Adapter;
using Galrotro.Contracts.Common;
using Galrotro.Contracts.Model;
using Galrotro.Core.Contracts;
using Galrotro.Base.Contracts;
using Galrotro.Base.Factory;
using Galrotro.Data;
using Galrotro.Data.OPCO;
using Galrotro.DataAccessor;
using Galrotro.View.SecondaryWindows;

namespace Galrotro.Model.Shortcut
{
    /// <summary>
    /// One instance serves all the listed interfaces, so the shortcut, VPN and WLAN views share the
    /// same programs list, VPN handler and events.
    /// </summary>
    internal sealed class Model : IProgramModel, IModel, IMoveable<IProgram>, IProgramsAdapter, IVpnAdapter, IVpnModel, IWlanModel, IVpnSettingsModel
    {
        private static readonly Logger Logger = LoggerProvider.GetKnownLogger(KnownLoggerType.VNL);

        /// <summary>
        /// Full ordered list of known shortcuts, visible or not; DetermineProgramSequence writes
        /// this order to the handler and Move changes it.
        /// </summary>
        private readonly List<IProgram> programs;
        private readonly ICoreInstanceProvider coreInstanceProvider;
        private readonly IL0Shell32WlanHandler shell32WlanHandler;
        /// <summary>
        /// Cache of installed VPN clients, cleared and refilled in place by the VpnClientList
        /// getter and the installation handler, so anyone holding the same ArrayList sees its
        /// contents change.
        /// </summary>
        private ArrayList vpnClientList;
        private readonly IVpnHandler vpnHandler;

        private SynchronizationContext SynchronizationContext { get; set; }


        public Model(ICoreInstanceProvider coreInstanceProvider, IConnectionRequiredCheckModel connectionRequiredCheck)
        {
            // The context is captured before any subscription, so an installation event raised
            // synchronously inside OpenVpn can already post its callback.
            InitializeSynchronizationContext();
            this.coreInstanceProvider = coreInstanceProvider;
            ConnectionRequiredCheck = connectionRequiredCheck;

            // With the VPN feature off, vpnHandler stays null and the VPN members guarded by null
            // and feature checks return false or do nothing.
            if (OpcoSettings.Profile.Features.VPN)
            {
                vpnHandler = coreInstanceProvider.GetInstanceOf<IVpnHandler>();
                if (vpnHandler != null)
                {
                    vpnHandler.VpnInstallationEvent += VpnInstallationEventHandler;
                    vpnHandler.OpenVpn();
                    // VpnMessageEvent is subscribed only after OpenVpn, so messages raised
                    // synchronously while opening are not delivered here, unlike installation
                    // events.
                    vpnHandler.VpnMessageEvent += VpnMessageEventHandler;
                }
            }

            programs = new List<IProgram>();
            // Condition changes are turned into ProgramListUpdated and ProgramsAsShortCutChanged
            // on the captured context.
            Customization.OnCondition += Customization_OnCondition;

            // The list starts empty and is filled only when the handler raises UpdateProgramList,
            // which runs the comparison in UpdateProgramsHandlerUpdateProgramList.
            var programsHandler = coreInstanceProvider.GetInstanceOf<IQualaliaProgramsHandler>();
            programsHandler.UpdateProgramList += UpdateProgramsHandlerUpdateProgramList;

            // Create L0-Shell32-Wlan adapter
            shell32WlanHandler = BaseFactory.GetInstanceOf<IL0Shell32WlanHandler>();
        }

        #region IVpnSettingsModel

        public event EventHandler VpnConfigurationChanged;

        /// <summary>
        /// False whenever the handler is absent or the VPN feature is off, whatever the handler's
        /// UseVpn holds.
        /// </summary>
        public bool IsVpnConfigured
        {
            get
            {
                if (vpnHandler == null || !OpcoSettings.Profile.Features.VPN) return false;
                return vpnHandler.UseVpn;
            }
        }

        /// <summary>
        /// Clears the VPN selection and the program's path and turns its shortcut off; programs of
        /// other types are left as they are.
        /// </summary>
        public void NoneVPN(IProgram program)
        {
            if (program == null)
            {
                throw new ArgumentNullException("program");
            }

            if (program.ProgramType == ApplicationType.Vpn)
            {
                DeselectVpn();
                program.Path = string.Empty;
                SetNoShortcut(program);
            }
        }

        /// <summary>
        /// Resets the other-VPN flag and clears UseClient and the profile name on every cached
        /// client, then has the handler deselect and, with the feature on, disconnect. An exception
        /// ends the remaining steps without reaching the caller.
        /// </summary>
        private void DeselectVpn()
        {
            try
            {
                UseOtherVpn = false;
                if (vpnClientList != null)
                {
                    foreach (IVpnClient client in vpnClientList)
                    {
                        client.UseClient = false;
                        client.SettingsName = string.Empty;
                    }
                }
                if (vpnHandler != null)
                {
                    vpnHandler.DeselectVpn();
                    if (OpcoSettings.Profile.Features.VPN) vpnHandler.DisconnectVpn();
                }
            }
            catch { }
        }

        public void CheckVpnInstallation()
        {
            // Asks the handler to refresh its supported clients; nothing happens with the VPN
            // feature off.
            if (OpcoSettings.Profile.Features.VPN) vpnHandler.EstablishSupportedVpnClients();
        }

        /// <summary>
        /// Returns the name of the first installed client marked UseClient, or currentVpn when none
        /// is marked and the other-VPN flag is set, otherwise an empty string. Example: clients A
        /// (UseClient false) and B (true) give "B" and clear the flag.
        /// </summary>
        public string DetermineCurrentVpnClient(string currentVpn)
        {
            CheckVpnInstallation();
            string name = string.Empty;
            // Each read of VpnClientList rebuilds the cache from the handler's installed clients,
            // so the refresh above is reflected here.
            foreach (IVpnClient client in VpnClientList)
            {
                if (client.UseClient)
                {
                    name = client.ClientName;
                    UseOtherVpn = false;
                    break;
                }
            }
            // The flag can still be set here only when no client matched, because a match clears
            // it.
            if (UseOtherVpn) name = currentVpn;
            return name;
        }

        /// <summary>
        /// Applies a VPN option to a VPN program. With deselect, monitoring is stopped, the
        /// previous selection is cleared first, and monitoring is restarted afterwards. A selected
        /// option marks the named client and stores profile as its settings name, then turns the
        /// shortcut on. An unselected option turns the shortcut off. Non-VPN programs are ignored.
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

            if (program.ProgramType == ApplicationType.Vpn)
            {
                if (deselect)
                {
                    StopVpnMonitoring();
                    DeselectVpn();
                }

                if (option.Selected)
                {
                    program.ShowAsShortcutEnabled = true;
                    // Set up front and cleared only when client equals one of the handler's client
                    // names, so an unknown name counts as an other-VPN selection.
                    UseOtherVpn = true;

                    if (vpnHandler != null && vpnHandler.ClientList != null)
                    {
                        foreach (IVpnClient vpnClient in vpnHandler.ClientList)
                        {
                            // String == is an ordinal, case-sensitive comparison, so the name must
                            // match exactly.
                            if (client == vpnClient.ClientName)
                            {
                                vpnClient.UseClient = true;
                                vpnClient.SettingsName = profile;
                                UseOtherVpn = false;
                                break;
                            }
                        }
                    }

                    SetShortcut(program);
                }
                else
                {
                    SetNoShortcut(program);
                }
                // Restarted only when it was stopped above, which keeps the stop and start calls
                // paired.
                if (deselect) StartVpnMonitoring();
                OnProgramUpdated(program);
            }
        }

        /// <summary>
        /// Rebuilds the installed-client cache on the captured context rather than on the raising
        /// thread. Errors while posting or rebuilding are swallowed.
        /// </summary>
        public void VpnInstallationEventHandler(VpnInstallationArgs args)
        {
            try
            {
                var sendOrPostCallback = new SendOrPostCallback(state =>
                                                                    {
                                                                        try
                                                                        {
                                                                            if (vpnClientList == null) vpnClientList = new ArrayList();
                                                                            vpnClientList.Clear();
                                                                            if (vpnHandler == null || vpnHandler.ClientList == null) return;
                                                                            foreach (IVpnClient client in vpnHandler.ClientList)
                                                                            {
                                                                                if (client.IsClientInstalled) vpnClientList.Add(client);
                                                                            }
                                                                        }
                                                                        catch { }
                                                                    });

                SynchronizationContext.Post(sendOrPostCallback, null);
            }
            catch { }
        }

        /// <summary>
        /// These three properties are reset and filled by DetermineVpnSettings for the settings
        /// view.
        /// </summary>
        public ArrayList SettingsList { get; set; }
        public string SelectedVpn { get; set; }
        public bool SettingsVisible { get; set; }

        public bool IncorporateScenario
        {
            get { return MisaliaSettings.Profile.ABC.InCorporateScenario; }
            set { MisaliaSettings.Profile.ABC.InCorporateScenario = value; }
        }

        /// <summary>
        /// Resets the three settings properties, then looks for the client whose name equals
        /// client. If it is installed, SettingsList gets its profiles and SelectedVpn its saved
        /// profile name. If it is not installed, SettingsVisible stays false and the list empty.
        /// With no match, or with no handler or feature, all three stay reset.
        /// </summary>
        public void DetermineVpnSettings(string client)
        {
            try
            {
                if (SettingsList == null) SettingsList = new ArrayList();
                SettingsList.Clear();
                SelectedVpn = string.Empty;
                SettingsVisible = false;
                if (vpnHandler == null || vpnHandler.ClientList == null || !OpcoSettings.Profile.Features.VPN) return;
                foreach (IVpnClient vpnClient in vpnHandler.ClientList)
                {
                    if (client == vpnClient.ClientName)
                    {
                        SettingsVisible = vpnClient.IsClientInstalled;
                        if (!SettingsVisible) break;

                        foreach (object o in vpnClient.ClientProfiles) SettingsList.Add(o);
                        // A null or empty SettingsName ends up as an empty string.
                        SelectedVpn = !string.IsNullOrEmpty(vpnClient.SettingsName) ? vpnClient.SettingsName : string.Empty;
                        break;
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Start and stop reach the handler only with the VPN feature on and a handler present.
        /// </summary>
        public void StartVpnMonitoring()
        {
            if (!OpcoSettings.Profile.Features.VPN || vpnHandler == null) return;
            vpnHandler.StartVpnMonitoring();
        }

        public void StopVpnMonitoring()
        {
            if (!OpcoSettings.Profile.Features.VPN || vpnHandler == null) return;
            vpnHandler.StopVpnMonitoring();
        }

        /// <summary>
        /// Each read clears and refills the cache with installed clients, so it comes back empty
        /// with the feature off or no handler. A value set through the setter is cleared again on
        /// the next read.
        /// </summary>
        public ArrayList VpnClientList
        {
            get
            {
                if (vpnClientList == null) vpnClientList = new ArrayList();
                vpnClientList.Clear();

                if (vpnHandler != null && vpnHandler.ClientList != null && OpcoSettings.Profile.Features.VPN)
                {
                    foreach (IVpnClient client in vpnHandler.ClientList)
                        if (client.IsClientInstalled) vpnClientList.Add(client);
                }
                return vpnClientList;
            }
            set { vpnClientList = value; }
        }

        /// <summary>
        /// Reads false without a handler or the feature; the setter writes straight to the handler.
        /// </summary>
        public bool UseOtherVpn
        {
            get
            {
                if (vpnHandler == null || !OpcoSettings.Profile.Features.VPN) return false;
                return vpnHandler.UseOtherVpn;
            }
            set { vpnHandler.UseOtherVpn = value; }
        }

        /// <summary>
        /// Dispatches on the message's client type. One type shows message boxes, two types open a
        /// credentials dialog on Auth events, and one shows a credentials-failed message. The work
        /// is posted so that modal dialogs run on the captured context.
        /// </summary>
        public void VpnMessageEventHandler(VpnMessageArgs e)
        {
            var sendOrPostCallback = new SendOrPostCallback(state =>
            {
                switch (e.clientType)
                {
                    case ClientType.Cisco:
                        // The handler is unsubscribed while the message is displayed and
                        // subscribed again afterwards, so messages raised in between are not
                        // delivered to it.
                        vpnHandler.VpnMessageEvent -= VpnMessageEventHandler;
                        Logger.Log(TraceLevel.Verbose, string.Format("Show message dialog {0}.", e.Message));
                        // Message values not listed here display nothing.
                        switch (e.Message)
                        {
                            case VpnMessageEnum.InternetNOTPresent: DisplayMessages.DisplayMessage(MessageID.ConnectVpnNoInternet); break;
                            case VpnMessageEnum.CloseMyApps: DisplayMessages.DisplayMessage(MessageID.ConnectVpnCloseApps); break;
                            case VpnMessageEnum.TooManyAttempts: DisplayMessages.DisplayMessage(MessageID.ConnectVpnTooManyAttempts); break;
                            case VpnMessageEnum.DisconnectSuccessful: DisplayMessages.DisplayInformationMessage(MessageID.DisconnectVpnSuccessful); break;
                            case VpnMessageEnum.ConnectionCancelled: DisplayMessages.DisplayInformationMessage(MessageID.ConnectVpnCancelled); break;
                            case VpnMessageEnum.RequiredVersionNotFound: DisplayMessages.DisplayInformationMessage(MessageID.ConnectVpnVersionNotFound); break;
                        }
                        vpnHandler.VpnMessageEvent += VpnMessageEventHandler;
                        break;
                    case ClientType.Cisco2:
                        // Only Auth events open the dialog; other event types do nothing for this
                        // client type.
                        if (e.eventType == VpnEventType.Auth)
                        {
                            Logger.Log(TraceLevel.Verbose, "Show Cisco credentials dialog.");
                            var cisCoDialog = new EnterVpnCredentials();
                            // Each non-empty name overwrites the box, so the last one wins: names
                            // "", "u1", "u2" leave "u2".
                            foreach (string username in e.userPromptInfo.UserNames)
                                if (!string.IsNullOrEmpty(username)) cisCoDialog.BoxUsername = username;
                            DialogResult dialogResult = cisCoDialog.ShowDialog();
                            // Cancelling disconnects the VPN and sends no credentials.
                            if (dialogResult == DialogResult.Cancel)
                            {
                                vpnHandler.DisconnectVpn();
                                return;
                            }
                            vpnHandler.SendCiscoAnyConnectAuthentication(cisCoDialog.BoxUsername, cisCoDialog.BoxPassword);
                            cisCoDialog.Close();
                        }
                        break;
                    case ClientType.Fortinet:
                        if (e.eventType == VpnEventType.Auth)
                        {
                            Logger.Log(TraceLevel.Verbose, "Show Fortinet credentials dialog.");
                            var fortiCoDialog = new EnterVpnCredentials();
                            DialogResult dialogResult = fortiCoDialog.ShowDialog();
                            // Unlike the branch above, cancelling here only leaves the callback
                            // and does not disconnect.
                            if (dialogResult == DialogResult.Cancel) return;
                            vpnHandler.SendFortinetAuthentication(fortiCoDialog.BoxUsername, fortiCoDialog.BoxPassword, fortiCoDialog.RememberPassword);
                            fortiCoDialog.Close();
                        }
                        break;
                    case ClientType.NetmotionWireless:
                        // The same unsubscribe and resubscribe pairing as the first branch; only
                        // the connection-failed and authentication-failed messages show the
                        // credentials-failed message.
                        vpnHandler.VpnMessageEvent -= VpnMessageEventHandler;
                        switch (e.Message)
                        {
                            case VpnMessageEnum.ConnectionFailed:
                            case VpnMessageEnum.AuthenticationFailed:
                                DisplayMessages.DisplayMessage(MessageID.ConnectVpnCredentialsFailed); break;
                        }
                        vpnHandler.VpnMessageEvent += VpnMessageEventHandler;
                        break;
                }
            });
            // non blocking
            SynchronizationContext.Post(sendOrPostCallback, null);
        }

        /// <summary>
        /// Sends credentials straight to the handler without a dialog.
        /// </summary>
        public void AuthenticateFortinet(string userName, string password, bool remPwd)
        {
            vpnHandler.SendFortinetAuthentication(userName, password, remPwd);
        }

        #endregion

        #region IWlanModel

        public string SelectedWlanClient
        {
            get { return MisaliaSettings.Profile.WlanSettings.MsConnection; }
            set { MisaliaSettings.Profile.WlanSettings.MsConnection = value; }
        }

        /// <summary>
        /// True when either UseMS or UseOther is set in the WLAN settings.
        /// </summary>
        public bool IsWlanConfigured
        {
            get { return MisaliaSettings.Profile.WlanSettings.UseMS || MisaliaSettings.Profile.WlanSettings.UseOther; }
        }

        /// <summary>
        /// Clears all WLAN settings and the program's path and turns its shortcut off; programs of
        /// other types are left as they are.
        /// </summary>
        public void NoneWLAN(IProgram program)
        {
            if (program == null)
            {
                throw new ArgumentNullException("program");
            }

            if (program.ProgramType == ApplicationType.Wlan)
            {
                DeselectWlan();
                program.Path = string.Empty;
                SetNoShortcut(program);
            }
        }

        /// <summary>
        /// Clears both selection flags and the connection name, parameters and path, so a later
        /// selection starts from empty WLAN settings.
        /// </summary>
        private void DeselectWlan()
        {
            MisaliaSettings.Profile.WlanSettings.UseMS = false;
            MisaliaSettings.Profile.WlanSettings.UseOther = false;
            MisaliaSettings.Profile.WlanSettings.MsConnection = string.Empty;
            MisaliaSettings.Profile.WlanSettings.Param = string.Empty;
            MisaliaSettings.Profile.WlanSettings.Path = string.Empty;
        }

        /// <summary>
        /// Always deselects first, so a selected option replaces any earlier choice. Its
        /// DisplayName is stored as the connection and UseMS is set. An unselected option turns the
        /// shortcut off. Non-WLAN programs are ignored.
        /// </summary>
        public void SetWlanOption(string client, IProgram program, IOption option)
        {
            if (program == null)
            {
                throw new ArgumentNullException("program");
            }

            if (option == null)
            {
                throw new ArgumentNullException("option");
            }

            if (program.ProgramType == ApplicationType.Wlan)
            {
                DeselectWlan();
                if (option.Selected)
                {
                    // Only the shortcut option is enabled here; unlike the VPN path,
                    // ShowAsShortcut itself is not switched on.
                    program.ShowAsShortcutEnabled = true;
                    MisaliaSettings.Profile.WlanSettings.MsConnection = option.DisplayName;
                    MisaliaSettings.Profile.WlanSettings.UseMS = true;
                }
                else
                {
                    SetNoShortcut(program);
                }
                OnProgramUpdated(program);
            }
        }

        public bool EnabledGlobalWiFi
        {
            // The cast throws InvalidCastException if Gui is not a CommonGuiSettings.
            get { return ((CommonGuiSettings)MisaliaSettings.Profile.Gui).GlobalWiFi; }
            set { ((CommonGuiSettings)MisaliaSettings.Profile.Gui).GlobalWiFi = value; }
        }

        public List<string> GetWirelessConnections()
        {
            var items = new List<string>();
            // The handler fills the list passed in, so an empty list comes back when it adds
            // nothing.
            shell32WlanHandler.WirelessConnections(items);
            return items;
        }

        public string[] GetNotWlanStrList()
        {
            var stopList = Settings.GetSettings.Intern.WlanStopList;
            // Split does not trim, so "a, b" yields "a" and " b".
            return stopList.Split(',');
        }

        public bool IsWlanAllowed()
        {
            return OpcoSettings.Profile.Features.WLAN;
        }

        #endregion

        #region IModel

        public event EventHandler GetLocking;

        /// <summary>
        /// Raises GetLocking synchronously on the caller's thread.
        /// </summary>
        public void CheckLocking()
        {
            if (GetLocking != null) GetLocking(this, new EventArgs());
        }

        public event EventHandler<ProgramEventArgs> EnableAsShortcutChanged;

        public event EventHandler<ProgramEventArgs> ProgramAdded;

        public event EventHandler<ProgramEventArgs> ProgramUpdated;

        public event EventHandler<ProgramEventArgs> ProgramDeleted;

        public event EventHandler<ProgramEventArgs> TooltipChanged;

        public event EventHandler<ProgramEventArgs> ParametersChanged;

        public event EventHandler<ProgramEventArgs> ShowAsShortcutChanged;

        public event EventHandler ProgramListUpdated;


        public IConnectionRequiredCheckModel ConnectionRequiredCheck { get; set; }

        /// <summary>
        /// Enabled unless the Shortcut tab's ribbon setting exists and is hidden; a null entry
        /// counts as visible.
        /// </summary>
        public bool IsFunctionEnabled
        {
            get
            {
                var ribbonSetting = ((CommonGuiSettings)OpcoSettings.Profile.Misc).RibbonSettings[RibbonTabType.Shortcut];
                return ribbonSetting == null || ribbonSetting.Visible;
            }
        }

        /// <summary>
        /// Writes 1-based positions in list order, with invisible programs included; three programs
        /// get 1, 2 and 3.
        /// </summary>
        public void DetermineProgramSequence()
        {
            var programsHandler = coreInstanceProvider.GetInstanceOf<IQualaliaProgramsHandler>();
            var itemSequence = 1;
            foreach (var program in programs)
            {
                programsHandler.SetProgramIndex(program, itemSequence++);
            }
        }

        /// <summary>
        /// Lazily yields visible programs whose CreateIn flags share at least one bit with
        /// destination, while Destination.All matches every program. For example, CreateIn
        /// Dashboard|Software passes for Software. Because the sequence is lazy, changing programs
        /// during enumeration makes List's enumerator throw.
        /// </summary>
        public IEnumerable<IProgram> GetVisibleProgramsFor(Destination destination)
        {
            foreach (var program in programs)
            {
                if (destination == Destination.All || (program.CreateIn & destination) != 0)
                {
                    if (program.IsVisible) yield return program;
                }
            }
        }

        /// <summary>
        /// Only raises the event; no program state changes here.
        /// </summary>
        public void EnableAsSchortcut(IProgram shortcut)
        {
            if (EnableAsShortcutChanged != null) EnableAsShortcutChanged(this, new ProgramEventArgs(shortcut));
        }

        public void OnStartProgram(IProgram program)
        {
            ConnectionRequiredCheck.StartProgram(program);
        }

        /// <summary>
        /// Returns null for a null or empty path. Otherwise the handler creates the program, it is
        /// appended at the end, ProgramAdded fires even if the program is invisible, and the
        /// profile records General_New.
        /// </summary>
        public IProgram NewProgram(string path)
        {
            if (!string.IsNullOrEmpty(path))
            {
                var programsHandler = coreInstanceProvider.GetInstanceOf<IQualaliaProgramsHandler>();
                var program = programsHandler.CreateProgram(path);
                programs.Add(program);
                OnProgramAdded(program);
                programsHandler.UpdateUserProfile(program, QualaliaProgramAction.General_New);
                return program;
            }
            return null;
        }

        /// <summary>
        /// Removes the program and raises its events first, then records General_Delete in the
        /// profile.
        /// </summary>
        public void DeleteProgram(IProgram program)
        {
            Delete(program);
            var programsHandler = coreInstanceProvider.GetInstanceOf<IQualaliaProgramsHandler>();
            programsHandler.UpdateUserProfile(program, QualaliaProgramAction.General_Delete);
        }


        /// <summary>
        /// With a non-empty path, the path is stored. A VPN program also points the handler's
        /// other-VPN location at it and selects other VPN. A WLAN program clears all WLAN settings
        /// and then records the path with UseOther. In both cases the shortcut option is enabled
        /// and ProgramUpdated fires. ProgramsAsShortCutChanged fires even when path is empty.
        /// </summary>
        public void ChangeProgram(IProgram program, string path)
        {
            if (!string.IsNullOrEmpty(path))
            {
                program.Path = path;
                if (program.ProgramType == ApplicationType.Vpn)
                {
                    program.Path = path;
                    vpnHandler.OtherVpnLocation = path;
                    vpnHandler.UseOtherVpn = true;
                }
                else if (program.ProgramType == ApplicationType.Wlan)
                {
                    // NoneWLAN empties program.Path and turns the shortcut off, so the path is set
                    // again after it and the option re-enabled below.
                    NoneWLAN(program);
                    program.Path = path;
                    MisaliaSettings.Profile.WlanSettings.Path = path;
                    MisaliaSettings.Profile.WlanSettings.UseOther = true;
                }
                program.ShowAsShortcutEnabled = true;
                OnProgramUpdated(program);
            }
            OnProgramAsShorCutChanged();
        }

        public void ChangeLabel(IProgram program, string label)
        {
            program.Name = label;
            OnProgramUpdated(program);
            OnProgramAsShorCutChanged();
        }

        /// <summary>
        /// Always disables the option, but clears ShowAsShortcut, resets the handler's VPN shortcut
        /// flag and raises the event only when the shortcut was on, so repeated calls raise no
        /// repeated events.
        /// </summary>
        private void SetNoShortcut(IProgram program)
        {
            program.ShowAsShortcutEnabled = false;
            if (program.ShowAsShortcut)
            {
                program.ShowAsShortcut = false;
                if (program.ProgramType == ApplicationType.Vpn) vpnHandler.VpnShortcut = false;
                OnShowAsShortcutChanged(program);
            }
        }

        /// <summary>
        /// Mirror of SetNoShortcut: the event and VPN flag change happen only when the shortcut was
        /// off.
        /// </summary>
        private void SetShortcut(IProgram program)
        {
            program.ShowAsShortcutEnabled = true;
            if (!program.ShowAsShortcut)
            {
                program.ShowAsShortcut = true;
                if (program.ProgramType == ApplicationType.Vpn) vpnHandler.VpnShortcut = true;
                OnShowAsShortcutChanged(program);
            }
        }

        /// <summary>
        /// Besides the program, VPN parameters go to the handler and WLAN parameters to the
        /// profile's WLAN Param.
        /// </summary>
        public void ChangeParameters(IProgram program, string parameters)
        {
            if (program == null)
            {
                throw new ArgumentNullException("program");
            }

            program.Arguments = parameters;

            if (program.ProgramType == ApplicationType.Vpn) vpnHandler.OtherVpnParameter = parameters;
            if (program.ProgramType == ApplicationType.Wlan) MisaliaSettings.Profile.WlanSettings.Param = parameters;
            OnParametersChanged(program);
        }

        public void ChangeTooltip(IProgram program, string tooltip)
        {
            if (program == null)
            {
                throw new ArgumentNullException("program");
            }

            program.Tooltip = tooltip;
            OnTooltipChanged(program);
            OnProgramAsShorCutChanged();
        }

        /// <summary>
        /// &amp;&amp; binds tighter than ||, so the test reads (VPN and not configured) or (WLAN
        /// and not configured). Such a program is forced off whatever check asks. Otherwise
        /// ShowAsShortcut follows check, and the change event fires only on an actual change.
        /// </summary>
        public void ChangeShowAsShortcut(IProgram program, bool check)
        {
            if (program == null)
            {
                throw new ArgumentNullException("program");
            }
            if (program.ProgramType == ApplicationType.Vpn && !IsVpnConfigured ||
                program.ProgramType == ApplicationType.Wlan && !IsWlanConfigured)
            {
                if (program.ShowAsShortcut)
                {
                    SetNoShortcut(program);
                    OnShowAsShortcutChanged(program);
                    if (program.ProgramType == ApplicationType.Vpn) vpnHandler.VpnShortcut = false;
                }
            }
            else
            {
                if (program.ShowAsShortcut != check)
                {
                    program.ShowAsShortcut = check;
                    if (program.ProgramType == ApplicationType.Vpn) vpnHandler.VpnShortcut = check;
                    OnShowAsShortcutChanged(program);
                }
            }
        }

        /// <summary>
        /// Calls the handler once for each of Trashcan, MyMediaLibrary and Slideshow, passing the
        /// full options value each time.
        /// </summary>
        public void SetIntegrationOptions(IProgram program, IntegrationOptions options)
        {
            var handler = coreInstanceProvider.GetInstanceOf<IQualaliaProgramsHandler>();
            handler.SetIntegrationOption(program, options, IntegrationOptions.Trashcan);
            handler.SetIntegrationOption(program, options, IntegrationOptions.MyMediaLibrary);
            handler.SetIntegrationOption(program, options, IntegrationOptions.Slideshow);
        }

        #endregion IModel

        #region IMoveable<IProgram> Members

        public event EventHandler<PriorizationChangedEventArgs<IProgram>> Moved;

        /// <summary>
        /// Moves the program one step at a time in the full list until its index among visible
        /// programs changes, which carries it past invisible neighbours. Example: with [A, h, B]
        /// and h invisible, moving A away from the front first gives [h, A, B], where A's visible
        /// index is still 0, then [h, B, A], where it is 1, and ends with itemNextSequence 2.
        /// </summary>
        public void Move(PriorizationDirection direction, IProgram program)
        {
            // A single program has nowhere to move.
            if (programs.Count == 1) return;

            IList<IProgram> visiblePrograms =
                programs.FindAll(p => p.IsVisible);
            var vItem = visiblePrograms.IndexOf(program);
            var vItemOldSequence = vItem;
            // PROMOTE steps towards index 0, any other direction steps towards the end of the list.
            var shift = direction == PriorizationDirection.PROMOTE ? -1 : 1;

            int itemSequence = programs.IndexOf(program);
            int itemNextSequence;

            do
            {
                itemNextSequence = itemSequence + shift;

                Logger.Log(TraceLevel.Verbose, "Moving Name={0};Current={1};Next={2}", program.Name, itemSequence,
                           itemNextSequence);

                // Stepping out of range returns without events or a profile update, and any steps
                // already taken stay in the list.
                if (itemNextSequence < 0 || itemNextSequence >= programs.Count)
                {
                    Logger.Log(TraceLevel.Warning, "Moving shortcut out of bounds not expected! {0}", program);
                    return;
                }

                // Remove
                programs.RemoveAt(itemSequence);
                programs.Insert(itemNextSequence, program);

                visiblePrograms = programs.FindAll(p => p.IsVisible);
                vItem = visiblePrograms.IndexOf(program);

                // If old shortcut index does not strance shortcut index then shortcut 
                // is of an invisible type. Wee need to swop
                itemSequence = programs.IndexOf(program);
            } while (vItemOldSequence == vItem);

            var workModelProgramsHandler = coreInstanceProvider.GetInstanceOf<IQualaliaProgramsHandler>();
            workModelProgramsHandler.UpdateUserProfile(program, direction == PriorizationDirection.PROMOTE ? QualaliaProgramAction.Edit_Promote : QualaliaProgramAction.Edit_Recede);

            // The index passed on is the position in the full list, not among visible programs.
            OnProgramMoved(program, direction, itemNextSequence);
        }

        public ListPosition PositionOf(IProgram program)
        {
            // Positions are judged among visible Software programs only.
            var items = new List<IProgram>(GetVisibleProgramsFor(Destination.Software));
            return PositionOf(items, program);
        }

        /// <summary>
        /// Always includes Middle, adds First at index 0 and Last at the final index, so a single
        /// item gets Middle|First|Last and index 2 of 3 gets Middle|Last. An item that is not
        /// found, or an exception, gives None_NoSettings.
        /// </summary>
        public ListPosition PositionOf(IList<IProgram> items, IProgram item)
        {
            try
            {
                var index = items.IndexOf(item);
                if (index < 0)
                {
                    Logger.Log(TraceLevel.Verbose, "Index={0}. {1}", index, item);
                    return ListPosition.None_NoSettings;
                }
                var p = ListPosition.Middle;
                if (index == 0) p = p | ListPosition.First;
                if (index == (items.Count - 1)) p = p | ListPosition.Last;
                foreach (IProgram x in items)
                {
                    Logger.Log(TraceLevel.Verbose, "{0}. {1}", items.IndexOf(x), x);
                }

                Logger.Log(TraceLevel.Verbose, "{0}:{1}", p, item);
                return p;
            }
            catch (Exception e)
            {
                Logger.Log(TraceLevel.Verbose, e.Message);
                return ListPosition.None_NoSettings;
            }
        }

        #endregion


        public event Action<bool> VpnClientChanged;

        /// <summary>
        /// Collects shortcuts of the listed types for the four destinations, appends
        /// removed-application shortcuts, then compares the result with programs in both
        /// directions. Entries from the first CompareProgramLists call go through Add, and entries
        /// from the second through Delete.
        /// </summary>
        private void UpdateProgramsHandlerUpdateProgramList(object sender, EventArgs e)
        {
            var programsHandler = coreInstanceProvider.GetInstanceOf<IQualaliaProgramsHandler>();
            var quickStartSelection = coreInstanceProvider.GetInstanceOf<IRunQuickStartSelection>();
            var appPlications = new List<ApplicationType>
                                    {
                                        ApplicationType.Executable,
                                        ApplicationType.Vpn,
                                        ApplicationType.Wlan
                                    };

            // QuickStart shortcuts are requested only when IsQuickStartDetected is false.
            if (!quickStartSelection.IsQuickStartDetected) appPlications.Add(ApplicationType.QuickStart);

            const Destination destination = Destination.Dashboard | Destination.HoverPanel | Destination.Java | Destination.Software;
            IList<IProgram> sc = programsHandler.GetShortcuts(destination, appPlications.ToArray());

            var workshortcuts = new List<IProgram>(sc);
            // Uitbreiden bovenstaande lijst met lijst van verwijderde toepassingen
            IList<IProgram> scRemovedApp = programsHandler.GetShortcuts(destination, ApplicationType.RemovedApplication);
            // Removed-application entries count as present in the comparison, so they are not
            // deleted from programs.
            workshortcuts.AddRange(scRemovedApp);

            var listComparer = new ProgramListComparer();
            IEnumerable<IProgram> aa = listComparer.CompareProgramLists(workshortcuts, programs);
            // Add applies the VPN and WLAN shortcut rules to each new entry before it is
            // announced.
            foreach (IProgram program in aa) Add(program);
            IEnumerable<IProgram> bb = listComparer.CompareProgramLists(programs, workshortcuts);
            foreach (IProgram program in bb) Delete(program);
        }

        #region IShortcutsModel Members

        public event EventHandler ProgramsAsShortCutChanged;

        #endregion

        /// <summary>
        /// Appends the program, then aligns VPN and WLAN state with the configuration. A configured
        /// VPN takes the handler's saved VpnShortcut, while an unconfigured VPN or WLAN is forced
        /// off. Only visible programs raise ProgramAdded. An exception after the append is logged
        /// and the program stays in the list.
        /// </summary>
        private void Add(IProgram program)
        {
            try
            {
                programs.Add(program);

                switch (program.ProgramType)
                {
                    case ApplicationType.Vpn: if (IsVpnConfigured) ChangeShowAsShortcut(program, vpnHandler.VpnShortcut); else SetNoShortcut(program); break;
                    case ApplicationType.Wlan: if (!IsWlanConfigured) SetNoShortcut(program); break;
                }

                if (program.IsVisible) OnProgramAdded(program);
            }
            catch (Exception e)
            {
                Logger.Log(TraceLevel.Error, e, "Add IProgram");
            }
        }

        private void Delete(IProgram program)
        {
            // ProgramDeleted fires whatever Remove returns, even for a program that was not in the
            // list.
            programs.Remove(program);
            OnProgramDeleted(program);
        }

        /// <summary>
        /// With no Moved subscriber nothing else happens. Otherwise the handler gets the new index,
        /// and ChangeProgram with the program's own path raises ProgramUpdated again. For a VPN
        /// program that call also sets the other-VPN location and flag, and for a WLAN program it
        /// rewrites the WLAN settings to that path.
        /// </summary>
        private void OnProgramMoved(IProgram program, PriorizationDirection direction, int newIndex)
        {
            if (Moved == null) return;
            Moved(this, new PriorizationChangedEventArgs<IProgram>(direction, program, newIndex));
            var programsHandler = coreInstanceProvider.GetInstanceOf<IQualaliaProgramsHandler>();
            programsHandler.SetProgramIndex(program, newIndex);
            ChangeProgram(program, program.Path);
        }

        private void OnProgramAdded(IProgram program)
        {
            if (ProgramAdded != null) ProgramAdded(this, new ProgramEventArgs(program));
        }

        private void OnProgramUpdated(IProgram program)
        {
            if (ProgramUpdated != null) ProgramUpdated(this, new ProgramEventArgs(program));
        }

        private void OnProgramDeleted(IProgram program)
        {
            if (ProgramDeleted != null) ProgramDeleted(this, new ProgramEventArgs(program));
            OnProgramAsShorCutChanged();
        }

        /// <summary>
        /// Raised with null EventArgs, so handlers must not read e.
        /// </summary>
        private void OnProgramAsShorCutChanged()
        {
            if (ProgramsAsShortCutChanged != null) ProgramsAsShortCutChanged(this, null);
        }

        private void OnTooltipChanged(IProgram program)
        {
            if (TooltipChanged != null) TooltipChanged(this, new ProgramEventArgs(program));
        }

        private void OnParametersChanged(IProgram program)
        {
            if (ParametersChanged != null) ParametersChanged(this, new ProgramEventArgs(program));
        }

        /// <summary>
        /// Every per-program shortcut change also raises the general ProgramsAsShortCutChanged.
        /// </summary>
        private void OnShowAsShortcutChanged(IProgram program)
        {
            if (ShowAsShortcutChanged != null) ShowAsShortcutChanged(this, new ProgramEventArgs(program));
            OnProgramAsShorCutChanged();
        }

        /// <summary>
        /// Listing every program is done only when verbose logging is on. The two events are then
        /// posted to the captured context, and any exception from their handlers is logged rather
        /// than thrown.
        /// </summary>
        private void Customization_OnCondition(object sender, ConditionEventArgs e)
        {
            if (Logger.IsLogLevelEnabled(TraceLevel.Verbose))
            {
                Logger.Log(TraceLevel.Verbose, "Condition changed: {0}", e.Condition.Name);
                foreach (var program in programs)
                {
                    Logger.Log(TraceLevel.Verbose, program);
                }
            }
            var sendOrPostCallback = new SendOrPostCallback(state =>
                                                                {
                                                                    try
                                                                    {
                                                                        if (ProgramListUpdated != null) ProgramListUpdated(this, EventArgs.Empty);
                                                                        OnProgramAsShorCutChanged();
                                                                    }
                                                                    catch (Exception ex)
                                                                    {
                                                                        Logger.Log(TraceLevel.Error, ex, "Customization_OnCondition");
                                                                    }
                                                                }
                );
           
            SynchronizationContext.Post(sendOrPostCallback, null);
        }

        private void InitializeSynchronizationContext()
        {
            // When no context is current, as off a UI thread, the base SynchronizationContext is
            // used, and its Post queues callbacks to the thread pool instead of a UI thread.
            SynchronizationContext = SynchronizationContext.Current ?? new SynchronizationContext();
        }
    }
}
