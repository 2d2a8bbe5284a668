/*
 * Bridges the WLAN core manager and the GUI dialogs for browsing networks, connecting and
 * disconnecting, and creating, editing and deleting system profiles. Work may start on any thread;
 * dialogs are reached through the synchronization model, with Send where the code then reads a
 * result from the dialog arguments and Post where it does not wait. Core change notifications flow
 * through OnChanged, which converts connections into display rows and posts them to the open
 * network list, or raises ProfileListsShouldBeUpdated. Profile dialogs report back through the
 * secondary-window events wired in the constructor, where passwords are checked formally and
 * changed settings are saved. Connecting and disconnecting are only requested by raising events,
 * and connectingProfileName ties a connecting failure to the progress bar that StartProgressBar
 * started.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using Galrotro.Base.Contracts;
using Galrotro.Core.Contracts;
using Galrotro.Data;
using Galrotro.DeviceAccess.Contracts;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Gui.Interfaces.Model;
using Galrotro.Gui.Model.Shared;
using Galrotro.LogEngine;
using IConnectionProfile = Galrotro.Gui.Interfaces.Common.IConnectionProfile;
using Galrotro.Resources;



namespace Galrotro.Gui.Model.Wlan
{
    /// <summary>
    /// Subscribes to core and window events in the constructor and keeps every collaborator for its
    /// lifetime; the only mutable state is the cached transparent bitmap and the name of the
    /// profile being connected.
    /// </summary>
    internal class WlanLogicModel : IWlanLogicModel
    {
        #region Constants

        /// <summary>
        /// Mask for changes that make the profile lists stale; OnChanged raises
        /// ProfileListsShouldBeUpdated only when a notification carries this bit.
        /// </summary>
        private const L2WlanManagerChange RelevantChangeForProfileList = L2WlanManagerChange.WlanConnectionProfileListChange;

        /// <summary>
        /// Includes the profile list change, so a profile list change also refreshes the shown networks, whose
        /// preferred icons and modes depend on the profiles.
        /// </summary>
        private const L2WlanManagerChange RelevantChangeForConnectionList = L2WlanManagerChange.WlanConnectionProfileListChange | L2WlanManagerChange.WlanConnectionArrival | L2WlanManagerChange.WlanConnectionRemoval | L2WlanManagerChange.WlanConnectionStatusChange | L2WlanManagerChange.WlanConnectionTypeChange | L2WlanManagerChange.WlanConnectionSecurityEnabledChange | L2WlanManagerChange.WlanConnectionSignalQualityInPercentChange | L2WlanManagerChange.WlanConnectionSignalQualityInFiveBarsChange;

        /// <summary>
        /// Union of every change either list reacts to, used by OnChanged to drop any other
        /// notification before doing work; it has the same bits as RelevantChangeForConnectionList,
        /// so each change that passes this filter also refreshes the network list.
        /// </summary>
        private const L2WlanManagerChange RelevantChange = L2WlanManagerChange.WlanConnectionProfileListChange | L2WlanManagerChange.WlanConnectionArrival | L2WlanManagerChange.WlanConnectionRemoval | L2WlanManagerChange.WlanConnectionStatusChange | L2WlanManagerChange.WlanConnectionTypeChange | L2WlanManagerChange.WlanConnectionSecurityEnabledChange | L2WlanManagerChange.WlanConnectionSignalQualityInPercentChange | L2WlanManagerChange.WlanConnectionSignalQualityInFiveBarsChange;

        #endregion Constants

        #region Fields

        /// <summary>
        /// Source of connections, profiles, default options and change notifications; it also
        /// supplies systemProfileHandling, so it must be resolved first in the constructor.
        /// </summary>
        private readonly IL2WlanManager wlanManager;
        private readonly ICoreInstanceProvider coreInstanceProvider;
        private readonly Logger logger;

        /// <summary>
        /// Read for the VPN configuration, the corporate anchor point and the application name used
        /// as caption for dialogs and message boxes.
        /// </summary>
        private readonly IL2CoreGuiSeparation coreGuiSeparation;
        private readonly IL2CoreLogic coreLogic;
        /// <summary>
        /// Rule checks for profile parameters and passwords, taken from the WLAN manager rather
        /// than resolved from the instance provider.
        /// </summary>
        private readonly IL2WlanSystemProfileHandling systemProfileHandling;

        private readonly IProgressBarLogicModel progressBarLogic;
        private readonly IUserDialogsModel userDialogs;
        private readonly ISecondaryWindowsModel secondaryWindows;
        private readonly ICommonDialogsModel commonDialogs;
        private readonly IManagedToolTipLogicModel managedToolTip;
        /// <summary>
        /// Marshals callbacks to the GUI: Send is used where a value set inside the callback is
        /// read afterwards, Post where the caller does not wait.
        /// </summary>
        private readonly ISynchronizationLogicModel synchronization;

        /// <summary>
        /// Used only to report a failed core save in the profile-save handler.
        /// </summary>
        private readonly IMessageLogicModel messageLogic;

        /// <summary>
        /// Created lazily by TransparentBitmap and then shared by every empty icon slot of every
        /// converted row.
        /// </summary>
        private System.Drawing.Bitmap transparentBitmap;
        /// <summary>
        /// Name of the profile whose connecting progress bar is running; empty means none. Set
        /// inside StartProgressBar's posted callback and cleared by OnConnectingFailed's posted
        /// callback, so both accesses happen on the synchronization context.
        /// </summary>
        private string connectingProfileName;

        #endregion Fields

        #region Construction

        internal WlanLogicModel(ISecondaryWindowsModel secondaryWindows, ICommonDialogsModel commonDialogs, IManagedToolTipLogicModel managedToolTip, IUserDialogsModel userDialogs, ISynchronizationLogicModel synchronization, IProgressBarLogicModel progressBarLogic, IMessageLogicModel messageLogic, ICoreInstanceProvider coreInstanceProvider)
        {
            this.logger = LoggerProvider.GetKnownLogger(KnownLoggerType.Gui);

            this.secondaryWindows = secondaryWindows;
            this.commonDialogs = commonDialogs;
            this.managedToolTip = managedToolTip;

            this.userDialogs = userDialogs;
            this.synchronization = synchronization;
            this.progressBarLogic = progressBarLogic;

            this.messageLogic = messageLogic;

            this.coreInstanceProvider = coreInstanceProvider;

            this.wlanManager = this.coreInstanceProvider.GetInstanceOf<IL2WlanManager>();

            this.coreGuiSeparation = this.coreInstanceProvider.GetInstanceOf<IL2CoreGuiSeparation>();

            // Read from the manager rather than the provider, which is why wlanManager has to be
            // assigned before this line.
            this.systemProfileHandling = this.wlanManager.SystemProfileHandling;

            this.coreLogic = this.coreInstanceProvider.GetInstanceOf<IL2CoreLogic>();

            // Starts with no tracked connection, so OnConnectingFailed ignores every failure until
            // StartProgressBar sets a name.
            this.connectingProfileName = string.Empty;

            // Handlers are attached last, after every field is set, so a notification raised at
            // once finds the instance complete.
            this.wlanManager.Changed += this.OnChanged;
            this.wlanManager.ConnectingFailed += this.OnConnectingFailed;

            this.secondaryWindows.EnterWlanPasswordPasswordShouldBeVerified += this.OnEnterWlanPasswordPasswordShouldBeVerified;
            this.secondaryWindows.CreateOrEditWlanProfileProfileShouldBeChecked += this.OnCreateOrEditWlanProfileProfileShouldBeChecked;
            // The save handler casts its payload back to the CreateOrEditWlanProfileArguments
            // built in CreateOrEditProfile, so these subscriptions complete the dialog flow that
            // method starts.
            this.secondaryWindows.CreateOrEditWlanProfileProfileShouldBeSaved += this.OnCreateOrEditWlanProfileProfileShouldBeSaved;
        }

        #endregion Construction

        #region Events

        /// <summary>
        /// Raised from OnChanged when the profile list changed; with no subscriber the change is
        /// simply dropped.
        /// </summary>
        public event Action ProfileListsShouldBeUpdated;

        /// <summary>
        /// Raised by ConnectWlan with a profile or connection name; this class never connects by
        /// itself.
        /// </summary>
        public event Action<string> ConnectionShouldBeEstablished;

        /// <summary>
        /// Raised by DisconnectWlan when the user picks an already established network in the list.
        /// </summary>
        public event Action ConnectionShouldBeBroken;

        /// <summary>
        /// Forwards subscriptions straight to the core manager's event, so subscribers get every
        /// raw notification, unfiltered by the masks OnChanged applies, on whatever thread the core
        /// raises it.
        /// </summary>
        internal event Action<L2WlanManagerChange> Changed
        {
            add { this.wlanManager.Changed += value; }
            remove { this.wlanManager.Changed -= value; }
        }

        #endregion Events

        #region Properties

        /// <summary>
        /// Built once from the no-image resource, made transparent and tagged 0, so an empty icon
        /// slot carries a tag below the levels 1 to 5 that Convert assigns to real icons.
        /// </summary>
        private System.Drawing.Bitmap TransparentBitmap
        {
            get
            {
                if (this.transparentBitmap == null)
                {
                    this.transparentBitmap = Resources.Images.NoImage;
                    this.transparentBitmap.MakeTransparent();
                    this.transparentBitmap.Tag = 0;
                }

                return this.transparentBitmap;
            }
        }

        private bool IsAbcActive
        {
            get { return this.coreLogic.IsAbcFullMode; }
        }

        private bool HasCorporateAnchorPoint
        {
            get { return this.coreGuiSeparation.UserProfileAbcHasCorporateAnchorPoint; }
        }

        private bool IsVpnConfigured
        {
            get { return this.coreGuiSeparation.IsVpnConfigured(); }
        }

        /// <summary>
        /// True only when VPN is configured, full mode is active and the user profile has no
        /// corporate anchor point; for example a configured VPN in full mode with an anchor point
        /// gives false. Evaluated anew each time CreateOrEditProfile opens the dialog.
        /// </summary>
        private bool IsStartVpnVisible
        {
            get { return this.IsVpnConfigured && this.IsAbcActive && !this.HasCorporateAnchorPoint; }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Shows the network list, waits for the choice, then acts on it: the row's
        /// ShouldBeConnected flag, set in Convert from whether the connection is established,
        /// chooses between creating a profile and connecting, or raising the disconnect request.
        /// Exceptions are logged, not rethrown.
        /// </summary>
        public void ViewAvailableNetworks()
        {
            try
            {
                var guiConnection = this.ViewAvailableNetworksInAnyThread();
                // Null when the dialog returned no selection or a selection that is not a
                // GuiWlanNetwork.
                if (guiConnection == null)
                {
                    // receive specific error handling for errors!
                    return;
                }

                var coreConnection = guiConnection.CoreConnection;
                var shouldBeConnected = guiConnection.ShouldBeConnected;

                if (shouldBeConnected)
                {
                    // CreateProfileAndConnect may call back into ViewAvailableNetworks to reopen
                    // the list, so these calls can nest on the stack once per retry.
                    this.CreateProfileAndConnect(coreConnection);

                    // connecting can lead to success, error or any other result!
                    // the result won't be returned otherwise (no direct call back)!
                    // so there's no specific error handling for errors inside connecting!
                }
                else
                {
                    // Only raises ConnectionShouldBeBroken; the actual disconnect is left to its
                    // subscriber.
                    this.DisconnectWlan();
                    // disconnecting can lead to success, error or any other result!
                    // the result won't be returned otherwise (no direct call back)!
                    // so there's no specific error handling for errors inside disconnecting!
                }
            }
            catch (Exception ex)
            {
                this.logger.Log(TraceLevel.Error, ex);
            }
        }

        /// <summary>
        /// Opens the profile dialog for a blank infrastructure network with manual mode, open
        /// authentication, no encryption and empty name, SSID and key. Because exists is false, the
        /// save handler checks the key, names the profile after its SSID and writes both network
        /// and user settings.
        /// </summary>
        public void CreateNewProfile()
        {
            try
            {
                // currently locating isn't one of our requirements!
                // we don't offer a field for the location, but in future, it is quite probable that such a field will be added again!
                // so we leave our location code inside, even if we don't use it!
                var canLocate = false;

                // Placeholders for the out arguments; the core defaults overwrite them in the next
                // call.
                var putOnTop = false;
                var isConnected = false;

                // call core logic to get default options for system and saved network
                this.wlanManager.GetDefaultProfileOptions(out canLocate, out putOnTop, out isConnected);

                // Forced off after the core call, so the dialog cannot offer a preference change
                // whatever the core default was.
                canLocate = false;

                var newSystemProfile = new WlanSystemProfile();
                newSystemProfile.Name = string.Empty;
                newSystemProfile.Ssid = string.Empty;
                newSystemProfile.ConnectionType = L2WlanConnectionType.Infrastructure;
                newSystemProfile.ConnectionMode = L2WlanConnectionProfileMode.Manual;
                newSystemProfile.AuthenticationType = L2WlanAuthenticationType.Open;
                newSystemProfile.EncryptionType = L2WlanEncryptionType.None;
                newSystemProfile.CharacterType = L2WlanSystemProfileCharacterType.None; // use WlanSystemProfile.ConvertCharacterType() for new values!
                newSystemProfile.NetworkKeyOrPassPhrase = string.Empty;
                var exists = false;
                // Positional mapping: canLocate, putOnTop and isConnected arrive as
                // preferenceCanBeChanged, preferred and autoVpnIsConfigured. The dialog is only
                // posted, so this returns before the user acts.
                this.CreateOrEditProfile(newSystemProfile, exists, canLocate, putOnTop, isConnected);

                // creating can lead to success, cancel or any other result!
                // the result won't returned (no direct call back)!
            }
            catch (Exception ex)
            {
                this.logger.Log(TraceLevel.Error, ex);
            }
        }

        /// <summary>
        /// Loads the stored profile with its preference flags and opens the profile dialog on it; a
        /// load failure shows the WLAN system error, and a profile the core reports as absent opens
        /// the system network connections window instead.
        /// </summary>
        public void EditExistingProfile(string profileName)
        {
            try
            {
                // call core logic to get profile and preferences
                IL2WlanSystemProfile coreSystemProfile;
                var exists = false;
                var canLocate = false;
                var preferred = false;
                var locationRequired = false;
                var success = this.wlanManager.LoadWlanSystemProfile(profileName, out coreSystemProfile, out exists, out canLocate, out preferred, out locationRequired);
                if (!success)
                {
                    var error = StringsResolverProxy.GetString(Strings.WLanSystemError);
                    var message = string.Format(error, "0");
                    this.DisplayErrorMessageInAnyThread(message);
                    return;
                }

                if (!exists)
                {
                    // is maybe case inside locating mode (network is neither in wlan mounting nor user profile)
                    this.OpenControlPanelNetworkConnections();
                    return;
                }

                // Wraps the core profile; exists is true here, so the save handler compares the
                // edited values against this old profile to decide what to write.
                var systemProfile = new WlanSystemProfile(coreSystemProfile);
                this.CreateOrEditProfile(systemProfile, exists, canLocate, preferred, locationRequired);
            }
            catch (Exception ex)
            {
                this.logger.Log(TraceLevel.Error, ex);
            }
        }

        /// <summary>
        /// Asks the core to delete the named profile and only reports a failure; on success nothing
        /// further happens in this method.
        /// </summary>
        public void DeleteProfile(string profileName)
        {
            try
            {
                var success = this.wlanManager.DeleteWlanSystemProfile(profileName);

                if (!success)
                {
                    var error = StringsResolverProxy.GetString(Strings.WLanSystemError);
                    var message = string.Format(error, "1");
                    this.DisplayErrorMessageInAnyThread(message);
                    // keep deleting process on interface and don't refresh list
                }
            }
            catch (Exception ex)
            {
                this.logger.Log(TraceLevel.Error, ex);
            }
        }

        /// <summary>
        /// Refills both caller lists: location-enabled core profiles go to preferredProfiles ranked
        /// as WLAN, the rest to otherProfiles ranked as OtherWLAN, each in core order. The profile
        /// behind the current connection is marked Selected.
        /// </summary>
        public void GetConnectionProfiles(IList<IConnectionProfile> preferredProfiles, IList<IConnectionProfile> otherProfiles)
        {
            // Null lists throw before the try block, so these exceptions reach the caller instead
            // of the log.
            if (preferredProfiles == null)
            {
                throw new ArgumentNullException("preferredProfiles");
            }
            if (otherProfiles == null)
            {
                throw new ArgumentNullException("otherProfiles");
            }

            try
            {
                // Cleared first, so an exception later leaves the lists partly filled rather than
                // stale; that exception is only logged.
                preferredProfiles.Clear();
                otherProfiles.Clear();

                var coreLocationEnabledProfiles = new List<IL2WlanConnectionProfile>();
                var coreNotLocationEnabledProfiles = new List<IL2WlanConnectionProfile>();
                this.wlanManager.GetConnectionProfiles(coreLocationEnabledProfiles, coreNotLocationEnabledProfiles);

                var coreCurrentConnection = this.wlanManager.CurrentConnection;
                var haveSelectedProfile = false;
                var selectedProfileName = string.Empty;
                // With no current connection, or one without a profile, nothing is marked
                // selected.
                if ((coreCurrentConnection != null) && (coreCurrentConnection.Profile != null))
                {
                    haveSelectedProfile = true;
                    selectedProfileName = coreCurrentConnection.Profile.Name;
                }

                foreach (var coreProfile in coreLocationEnabledProfiles)
                {
                    var profile = new WlanProfile(RankModuleType.WLAN);
                    profile.Name = coreProfile.Name;
                    profile.AutoVPN = coreProfile.AutoVpn;
                    // Exact, case-sensitive name match; for example a current profile named Office
                    // selects only the entry named Office, in whichever list it falls.
                    if (haveSelectedProfile && (selectedProfileName == coreProfile.Name))
                    {
                        profile.Selected = true;
                    }
                    preferredProfiles.Add(profile);
                }
                foreach (var coreProfile in coreNotLocationEnabledProfiles)
                {
                    var profile = new WlanProfile(RankModuleType.OtherWLAN);
                    profile.Name = coreProfile.Name;
                    profile.AutoVPN = coreProfile.AutoVpn;
                    if (haveSelectedProfile && (selectedProfileName == coreProfile.Name))
                    {
                        profile.Selected = true;
                    }
                    otherProfiles.Add(profile);
                }
            }
            catch (Exception ex)
            {
                this.logger.Log(TraceLevel.Error, ex);
            }
        }

        /// <summary>
        /// Records the profile being connected and starts the connecting progress bar, all inside
        /// one posted callback, so the name is written on the synchronization context where
        /// OnConnectingFailed reads it. Returns before the bar has started.
        /// </summary>
        public void StartProgressBar(string profileName)
        {
            try
            {
                var action = new SendOrPostCallback(param =>
                {
                    try
                    {
                        this.connectingProfileName = profileName;

                        // The progress context gets this model and the profile name, and is
                        // registered as observer before the bar starts.
                        var wlanProgressContext = new WlanProgressContext(this, profileName);
                        this.progressBarLogic.SetProgressObserver(wlanProgressContext);
                        this.progressBarLogic.StartProgressBarInAnyThread(ProgressbarType.Connecting, ServiceType.Wlan, profileName);
                    }
                    catch (Exception ex)
                    {
                        this.logger.Log(TraceLevel.Error, ex);
                    }
                });
                this.synchronization.Post(action);
            }
            catch (Exception ex)
            {
                this.logger.Log(TraceLevel.Error, ex);
            }
        }

        /// <summary>
        /// Lets the core find or create a default profile for the chosen connection, then acts on
        /// the check result: an existing profile connects at once, an unsupported network shows an
        /// error, a missing key opens the profile dialog, and the SSID and invalid-profile cases
        /// collect input before the profile is saved. Paths that stop early reopen the network
        /// list.
        /// </summary>
        public void CreateProfileAndConnect(IL2WlanConnection connection)
        {
            try
            {
                // core logic checks and maybe creates profile with default values
                IL2WlanSystemProfile coreSystemProfile;
                var checkResult = this.systemProfileHandling.CreateDefaultSystemProfile(connection, out coreSystemProfile);

                // in case that network key is automatically and user password profile for that network exists => connect
                if (checkResult == L2WlanProfileCheckResult.AlreadyExists)
                {
                    // Connects by the connection name through ConnectionShouldBeEstablished;
                    // nothing is saved on this path.
                    this.ConnectWlan(connection.Name);
                    return;
                }

                // in case that network doesn't support needed wlan parameters
                if (checkResult == L2WlanProfileCheckResult.NotSupportedProfile)
                {
                    // The error is posted, so the list is reopened at once without waiting for the
                    // message to be closed.
                    this.DisplayErrorMessageInAnyThread(Strings.NetworkNotSupported);
                    this.ViewAvailableNetworks();
                    return;
                }

                var guiSystemProfile = new WlanSystemProfile(coreSystemProfile);

                bool canLocate;
                bool putOnTop;
                bool isConnected;
                // Core defaults for preference and VPN options, passed either to the profile
                // dialog or to the final save below.
                this.wlanManager.GetDefaultProfileOptions(out canLocate, out putOnTop, out isConnected);

                bool exists;
                // security is known, but not configured network key => user must enter network key!
                if (checkResult == L2WlanProfileCheckResult.PasswordNeeded)
                {
                    // Forced off so the dialog opened for the key cannot change the preference.
                    canLocate = false;
                    exists = false;
                    // The dialog is only posted, so control returns at once and the network list
                    // below is shown again while the profile dialog is pending.
                    this.CreateOrEditProfile(guiSystemProfile, exists, canLocate, putOnTop, isConnected);

                    this.ViewAvailableNetworks();

                    // later we expect for this new profile a connecting call!
                    // we don't expect any error (parameters are verified by rules) - however a timeout can occur!
                    return;
                }

                // in case that the connection is ad-hoc, because wlan ssid is needed!
                if (checkResult == L2WlanProfileCheckResult.SsidNeeded)
                {
                    string ssid;
                    if (!this.EnterWlanSsid(out ssid))
                    {
                        this.ViewAvailableNetworks();
                        return;
                    }

                    guiSystemProfile.Ssid = ssid;
                }

                // in case that the password is not empty, password length must be checked!
                if (checkResult == L2WlanProfileCheckResult.InvalidProfile)
                {
                    // The maximum length depends on the authentication type of the default profile
                    // and limits the password field of the dialog.
                    var maxPasswordLength = this.systemProfileHandling.GetMaximumPasswordLength(guiSystemProfile.AuthenticationType);
                    // Blocks until the dialog closes; a false Success reopens the list and nothing
                    // is saved.
                    if (!this.DisplayEnterWlanPassword(guiSystemProfile, maxPasswordLength))
                    {
                        this.ViewAvailableNetworks();
                        return;
                    }
                }

                // Attached before the save call, so a change notification raised during the save
                // can already reach the listener.
                var listener = new WlanManagerChangeListener(this, guiSystemProfile);
                listener.AttachListener();
                // Both flags are true, so network and user settings are written together, using
                // the core default options for preference and VPN.
                var configureNetworkSettings = true;
                var configureUserSettings = true;
                this.wlanManager.SaveWlanSystemProfileAndOptions(guiSystemProfile, configureUserSettings, putOnTop, isConnected, configureNetworkSettings);
            }
            catch (Exception ex)
            {
                this.logger.Log(TraceLevel.Error, ex);
            }
        }

        /// <summary>
        /// Plain lookup by name in the core manager; whatever the core returns for an unknown name
        /// is passed through unchanged.
        /// </summary>
        internal IL2WlanConnection GetConnection(string connectionName)
        {
            var connection = this.wlanManager.GetConnection(connectionName);
            return connection;
        }

        /// <summary>
        /// Does nothing when no handler is attached.
        /// </summary>
        internal void ConnectWlan(string profileName)
        {
            if (this.ConnectionShouldBeEstablished != null)
                this.ConnectionShouldBeEstablished(profileName);
        }

        /// <summary>
        /// Asks the user whether to check the settings after a connecting timeout; choosing the
        /// first button opens the profile for editing, any other answer reopens the network list.
        /// </summary>
        internal void ConnectingTimeoutReached(string profileName)
        {
            try
            {
                var message = StringsResolverProxy.GetString(Strings.WiFiConnectionTimeoutError);
                var button1Text = Strings.CheckSettings;
                var button2Text = Strings.ButtonCancel;
                var checkSettings = false;
                // checkSettings is captured by the callback and read after Send returns, so the
                // decision relies on Send running the callback before it returns.
                var action = new SendOrPostCallback(param =>
                {
                    try
                    {
                        checkSettings = this.DisplayErrorMessageInGuiThread(message, button1Text, button2Text);
                    }
                    catch (Exception ex)
                    {
                        this.logger.Log(TraceLevel.Error, ex);
                    }
                });
                this.synchronization.Send(action);
                if (checkSettings)
                {
                    this.EditExistingProfile(profileName);
                }
                else
                {
                    this.ViewAvailableNetworks();
                }
            }
            catch (Exception ex)
            {
                this.logger.Log(TraceLevel.Error, ex);
            }
        }

        /// <summary>
        /// Filters core notifications by bit mask and dispatches them on the thread that raised the
        /// change. For example WlanConnectionArrival alone refreshes only the network list, while
        /// WlanConnectionProfileListChange is in both masks and refreshes the network list first,
        /// then raises ProfileListsShouldBeUpdated.
        /// </summary>
        private void OnChanged(L2WlanManagerChange change)
        {
            try
            {
                // A notification with no relevant bit returns before any core call is made.
                if ((change & RelevantChange) == 0)
                {
                    return;
                }

                if ((change & RelevantChangeForConnectionList) != 0)
                {
                    this.OnConnectionListChanged();
                }
                if ((change & RelevantChangeForProfileList) != 0)
                {
                    this.OnProfileListChanged();
                }
            }
            catch (Exception ex)
            {
                this.logger.Log(TraceLevel.Error, ex);
            }
        }

        /// <summary>
        /// Reads and converts the connections on the calling thread, then posts only the update of
        /// the open list to the GUI, so the caller never waits for the window.
        /// </summary>
        private void OnConnectionListChanged()
        {
            try
            {
                var coreNetworks = new List<IL2WlanConnection>();
                this.wlanManager.GetConnections(coreNetworks);

                var guiNetworks = this.Convert(coreNetworks);

                var action = new SendOrPostCallback(param =>
                {
                    try
                    {
                        this.secondaryWindows.UpdateViewAvailableWlans(guiNetworks);
                    }
                    catch (Exception ex)
                    {
                        this.logger.Log(TraceLevel.Error, ex);
                    }
                });
                this.synchronization.Post(action);
            }
            catch (Exception ex)
            {
                this.logger.Log(TraceLevel.Error, ex);
            }
        }

        /// <summary>
        /// Does nothing without subscribers.
        /// </summary>
        private void OnProfileListChanged()
        {
            if (this.ProfileListsShouldBeUpdated != null)
                this.ProfileListsShouldBeUpdated();
        }

        /// <summary>
        /// Ignored unless both names are non-empty and equal, so a failure for another profile
        /// leaves the current bar running. Clearing the name before stopping means a second failure
        /// for the same profile does not stop the bar again.
        /// </summary>
        private void OnConnectingFailed(string profileName, string ssid)
        {
            // Read on the synchronization context, after the name that StartProgressBar posted there: the core
            // raises the failure on a pool thread, which a quick refusal of the key reaches before that post ran.
            this.synchronization.Post(param =>
            {
                try
                {
                    if (!string.IsNullOrEmpty(profileName) && !string.IsNullOrEmpty(this.connectingProfileName) && (profileName == this.connectingProfileName))
                    {
                        this.connectingProfileName = string.Empty;

                        this.StopConnectingWlanProgressBarInAnyThread();
                    }
                }
                catch (Exception ex)
                {
                    this.logger.Log(TraceLevel.Error, ex);
                }
            });
        }

        /// <summary>
        /// Copies the entered password into the dialog's profile, checks it formally and writes
        /// validity and message into the shared result. The cast expects the concrete
        /// VerifyWlanPasswordArguments; any other implementation throws, is logged, and leaves the
        /// result untouched.
        /// </summary>
        private void OnEnterWlanPasswordPasswordShouldBeVerified(IVerifyWlanPasswordArguments arguments)
        {
            try
            {
                var verifyArguments = (VerifyWlanPasswordArguments)arguments;
                // Written before the check because CheckPasswordFormally reads the key from the
                // profile and may also update its CharacterType.
                verifyArguments.Profile.NetworkKeyOrPassPhrase = arguments.Password;

                var result = arguments.Result;
                string message;
                result.PasswordIsValid = this.CheckPasswordFormally(verifyArguments.Profile, out message);
                result.ErrorInformation = message;
            }
            catch (Exception ex)
            {
                this.logger.Log(TraceLevel.Error, ex);
            }
        }

        /// <summary>
        /// Answers one rule question per call; each case fills only the result fields of its own
        /// check type, so the other fields keep their previous values. An unknown check type is
        /// only logged as a warning.
        /// </summary>
        private void OnCreateOrEditWlanProfileProfileShouldBeChecked(ICheckWlanProfileArguments arguments)
        {
            try
            {
                var result = arguments.Result;

                bool pskAllowed;
                bool aesAndTkipAllowed;
                int maxPasswordLength;

                var checkType = arguments.CheckType;
                switch (checkType)
                {
                    case CheckWlanProfileType.IsAutomaticModeAllowed:
                        result.Allowed = this.systemProfileHandling.IsAutomaticModeAllowed(arguments.ConnectionType);
                        break;

                    case CheckWlanProfileType.IsCorrectConnectionType:
                        result.Correct = this.systemProfileHandling.IsCorrectConnectionType(arguments.ConnectionType, out pskAllowed);
                        result.PskAllowed = pskAllowed;
                        break;

                    case CheckWlanProfileType.IsCorrectAuthenticationType:
                        result.Correct = this.systemProfileHandling.IsCorrectAuthenticationType(arguments.AuthenticationType, out aesAndTkipAllowed);
                        result.AesAndTkipAllowed = aesAndTkipAllowed;
                        break;

                    case CheckWlanProfileType.IsNetworkKeyOrPassPhraseAllowed:
                        result.Allowed = this.systemProfileHandling.IsNetworkKeyOrPassPhraseAllowed(arguments.AuthenticationType, arguments.EncryptionType);
                        break;

                    case CheckWlanProfileType.IsCorrectCombination:
                        result.Correct = this.systemProfileHandling.IsCorrectCombination(arguments.AuthenticationType, arguments.EncryptionType, arguments.SystemProfileCharacterType, out maxPasswordLength);
                        result.MaxPasswordLength = maxPasswordLength;
                        break;
                    default:
                        this.logger.Log(TraceLevel.Warning, "OnCreateOrEditWlanProfileProfileShouldBeChecked: wrong check ({0}) is expected", checkType.ToString());
                        break;
                }
            }
            catch (Exception ex)
            {
                this.logger.Log(TraceLevel.Error, ex);
            }
        }

        /// <summary>
        /// Validates and saves the profile from the create-or-edit dialog. The key is checked only
        /// for a new profile or when authentication, encryption, character type or key changed; a
        /// failing check sets ProfileIsSaved false and shows the message. Network settings are
        /// written for any changed connection or security field, user settings for a changed VPN or
        /// preference flag.
        /// </summary>
        private void OnCreateOrEditWlanProfileProfileShouldBeSaved(ISaveWlanProfileArguments arguments)
        {
            try
            {
                var coreArguments = (CreateOrEditWlanProfileArguments)arguments.Arguments;
                var result = arguments.Result;

                var exists = coreArguments.OldProfileExists;
                var currentProfile = coreArguments.CurrentProfile;
                // For example, editing only the connection mode of an existing profile skips the
                // key check here but still sets configureNetworkSettings below.
                if (!exists || ((currentProfile.AuthenticationType != coreArguments.OldProfile.AuthenticationType) ||
                                (currentProfile.EncryptionType != coreArguments.OldProfile.EncryptionType) ||
                                (currentProfile.CharacterType != coreArguments.OldProfile.CharacterType) ||
                                (currentProfile.NetworkKeyOrPassPhrase != coreArguments.OldProfile.NetworkKeyOrPassPhrase)))
                {
                    string message;
                    var passwordIsCorrect = this.CheckPasswordFormally(currentProfile, out message);
                    if (!passwordIsCorrect)
                    {
                        result.ProfileIsSaved = false;
                        // don't save bad password!
                        this.DisplayErrorMessageInGuiThread(message);
                        // wlan profile error!
                        return;
                    }
                }

                var autoVpnIsConfigured = coreArguments.AutoVpnIsConfigured;
                var preferred = coreArguments.ProfileIsPreferred;

                var configureNetworkSettings = false;
                var configureUserSettings = false;
                if (!exists)
                {
                    configureNetworkSettings = true;
                    configureUserSettings = true;
                    // A new profile is always stored under its SSID, whatever name the dialog
                    // held.
                    currentProfile.Name = currentProfile.Ssid;
                }
                else
                {
                    if ((currentProfile.ConnectionType != coreArguments.OldProfile.ConnectionType) ||
                        (currentProfile.ConnectionMode != coreArguments.OldProfile.ConnectionMode) ||
                        (currentProfile.AuthenticationType != coreArguments.OldProfile.AuthenticationType) ||
                        (currentProfile.EncryptionType != coreArguments.OldProfile.EncryptionType) ||
                        (currentProfile.CharacterType != coreArguments.OldProfile.CharacterType) ||
                        (currentProfile.NetworkKeyOrPassPhrase != coreArguments.OldProfile.NetworkKeyOrPassPhrase))
                    {
                        configureNetworkSettings = true;
                    }

                    if ((autoVpnIsConfigured != coreArguments.OldAutoVpnIsConfigured) ||
                        (preferred != coreArguments.OldProfileIsPreferred))
                    {
                        configureUserSettings = true;
                    }
                }

                // When nothing changed the core is not called, yet the result below still reports
                // the profile as saved.
                if (configureNetworkSettings || configureUserSettings)
                {
                    var success = this.wlanManager.SaveWlanSystemProfileAndOptions(currentProfile, configureNetworkSettings, preferred, autoVpnIsConfigured, configureUserSettings);
                    if (!success)
                    {
                        // A failed core save is reported through the message model; the method
                        // then continues to the result below.
                        this.messageLogic.DisplayMessage(MessageID.NetworkSaveError);
                    }
                }

                result.ProfileIsSaved = true;
            }
            catch (Exception ex)
            {
                this.logger.Log(TraceLevel.Error, ex);
            }
        }

        /// <summary>
        /// Converts the current connections, shows the list dialog with Send and returns the chosen
        /// row; the caller is blocked until the dialog has produced its result.
        /// </summary>
        private GuiWlanNetwork ViewAvailableNetworksInAnyThread()
        {
            var connections = new List<IL2WlanConnection>();
            this.wlanManager.GetConnections(connections);

            var networks = this.Convert(connections);

            var arguments = new ViewAvailableWlansArguments(networks);

            var action = new SendOrPostCallback(param =>
            {
                try
                {
                    this.secondaryWindows.DisplayViewAvailableWlans(arguments);
                }
                catch (Exception ex)
                {
                    this.logger.Log(TraceLevel.Error, ex);
                }
            });
            this.synchronization.Send(action);

            // as yields null for no selection or for a row of another type, which
            // ViewAvailableNetworks treats as nothing to do.
            var selectedConnection = arguments.Result.SelectedNetwork as GuiWlanNetwork;
            return selectedConnection;
        }

        /// <summary>
        /// Skips null entries and entries without a name; a null sequence gives an empty list. The
        /// tooltip setting is read once, so every row of one list follows the same setting.
        /// </summary>
        private List<IGuiWlanNetwork> Convert(IEnumerable<IL2WlanConnection> coreConnections)
        {
            var toolTipShouldBeDisplayed = this.managedToolTip.ToolTipShouldBeDisplayedOnViews;

            var guiConnections = new List<IGuiWlanNetwork>();
            if (coreConnections != null)
            {
                foreach (var coreConnection in coreConnections)
                {
                    if (coreConnection == null || string.IsNullOrEmpty(coreConnection.Name))
                    {
                        continue;
                    }

                    var guiConnection = this.Convert(coreConnection, toolTipShouldBeDisplayed);
                    guiConnections.Add(guiConnection);
                }
            }

            return guiConnections;
        }

        /// <summary>
        /// Builds one display row: each icon slot starts as the shared transparent bitmap with an
        /// empty tooltip and is replaced when the connection has that property. Each icon's Tag
        /// holds a number for its state, for example 1 for infrastructure and 2 for ad-hoc.
        /// </summary>
        private GuiWlanNetwork Convert(IL2WlanConnection coreConnection, bool toolTipShouldBeDisplayed)
        {
            var guiNetwork = new GuiWlanNetwork(coreConnection);

            guiNetwork.Name = coreConnection.Name;

            guiNetwork.NetworkTypeIcon = this.TransparentBitmap;
            guiNetwork.NetworkTypeToolTip = string.Empty;

            // Any other connection type keeps the transparent type icon with tag 0.
            switch (coreConnection.ConnectionType)
            {
                case L2WlanConnectionType.Infrastructure:
                    guiNetwork.NetworkTypeIcon = Resources.Images.Infrastructure_23x16;
                    guiNetwork.NetworkTypeIcon.Tag = 1;
                    if (toolTipShouldBeDisplayed)
                    {
                        guiNetwork.NetworkTypeToolTip = StringsResolverProxy.GetString(Strings.TooltipSelectWifiNetworkInfrastructure);
                    }
                    break;

                case L2WlanConnectionType.AdHoc:
                    guiNetwork.NetworkTypeIcon = Resources.Images.Ad_Hoc_23x16;
                    guiNetwork.NetworkTypeIcon.Tag = 2;
                    if (toolTipShouldBeDisplayed)
                    {
                        guiNetwork.NetworkTypeToolTip = StringsResolverProxy.GetString(Strings.TooltipSelectWifiNetworkAdhoc);
                    }
                    break;
            }

            guiNetwork.NetworkSecurityIcon = this.TransparentBitmap;
            guiNetwork.NetworkSecurityToolTip = string.Empty;

            if (coreConnection.SecurityEnabled)
            {
                guiNetwork.NetworkSecurityIcon = Resources.Images.Wi_Fi_encryption_padlock_16x16;
                guiNetwork.NetworkSecurityIcon.Tag = 1;
                if (toolTipShouldBeDisplayed)
                {
                    guiNetwork.NetworkSecurityToolTip = StringsResolverProxy.GetString(Strings.TooltipSecureWLANPadlockSymbol);
                }
            }

            guiNetwork.NetworkPreferredIcon = this.TransparentBitmap;
            guiNetwork.NetworkPreferredToolTip = string.Empty;

            var coreProfile = coreConnection.Profile;
            if ((coreProfile != null) && coreProfile.Preferred)
            {
                guiNetwork.NetworkPreferredIcon = Resources.Images.Wi_Fi_preferred_star_16x16;
                guiNetwork.NetworkPreferredIcon.Tag = 1;
                if (toolTipShouldBeDisplayed)
                {
                    guiNetwork.NetworkPreferredToolTip = StringsResolverProxy.GetString(Strings.TooltipPreferredWLANSymbol);
                }
            }

            guiNetwork.NetworkSignalStrengthToolTip = string.Empty;

            // Signal maps to bars: Excellent 5, Nice 4, Strong 3, Weak 2 and any other value 1, so
            // this slot never stays transparent.
            var signalQuality = coreConnection.SignalQualityInFiveBars;

            switch (signalQuality)
            {
                case SignalStrength.Excellent:
                    guiNetwork.NetworkSignalStrengthIcon = Resources.Images.Wi_Fi_signal_strength_5_23x16;
                    guiNetwork.NetworkSignalStrengthIcon.Tag = 5;
                    if (toolTipShouldBeDisplayed)
                    {
                        guiNetwork.NetworkSignalStrengthToolTip = Strings.SignalStrengthExcellentToolTip;
                    }
                    break;

                case SignalStrength.Nice:
                    guiNetwork.NetworkSignalStrengthIcon = Resources.Images.Wi_Fi_signal_strength_4_23x16;
                    guiNetwork.NetworkSignalStrengthIcon.Tag = 4;
                    if (toolTipShouldBeDisplayed)
                    {
                        guiNetwork.NetworkSignalStrengthToolTip = Strings.SignalStrengthNiceToolTip;
                    }
                    break;

                case SignalStrength.Strong:
                    guiNetwork.NetworkSignalStrengthIcon = Resources.Images.Wi_Fi_signal_strength_3_23x16;
                    guiNetwork.NetworkSignalStrengthIcon.Tag = 3;
                    if (toolTipShouldBeDisplayed)
                    {
                        guiNetwork.NetworkSignalStrengthToolTip = Strings.SignalStrengthStrongToolTip;
                    }
                    break;

                case SignalStrength.Weak:
                    guiNetwork.NetworkSignalStrengthIcon = Resources.Images.Wi_Fi_signal_strength_2_23x16;
                    guiNetwork.NetworkSignalStrengthIcon.Tag = 2;
                    if (toolTipShouldBeDisplayed)
                    {
                        guiNetwork.NetworkSignalStrengthToolTip = Strings.SignalStrengthWeakToolTip;
                    }
                    break;

                default:
                    guiNetwork.NetworkSignalStrengthIcon = Resources.Images.Wi_Fi_signal_strength_1_23x16;
                    guiNetwork.NetworkSignalStrengthIcon.Tag = 1;
                    if (toolTipShouldBeDisplayed)
                    {
                        guiNetwork.NetworkSignalStrengthToolTip = Strings.SignalStrengthPoorToolTip;
                    }
                    break;
            }

            // Sets the flag read by ViewAvailableNetworks: an established connection offers
            // Disconnect and shows the connected mode, any other offers Connect and shows its
            // profile's mode.
            if (coreConnection.ConnectionIsEstablished)
            {
                guiNetwork.ShouldBeConnected = false;
                guiNetwork.ButtonText = Strings.Disconnect;
                guiNetwork.Mode = Strings.ModeConnected;
            }
            else
            {
                guiNetwork.ShouldBeConnected = true;
                guiNetwork.ButtonText = Strings.Connect;
                guiNetwork.Mode = this.GetMode(coreConnection.Profile);
            }

            return guiNetwork;
        }

        /// <summary>
        /// Returns an empty text for no profile or for a mode other than automatic or manual.
        /// </summary>
        private string GetMode(IL2WlanConnectionProfile coreProfile)
        {
            if (coreProfile == null)
            {
                return string.Empty;
            }

            var coreMode = coreProfile.ProfileMode;
            switch (coreMode)
            {
                default:
                    return string.Empty;
                case L2WlanConnectionProfileMode.Automatic:
                    return Strings.ModeAutomatic;
                case L2WlanConnectionProfileMode.Manual:
                    return Strings.ModeManual;
            }
        }

        private void DisconnectWlan()
        {
            if (this.ConnectionShouldBeBroken != null)
                this.ConnectionShouldBeBroken();
        }

        /// <summary>
        /// Starts Explorer with a shell argument and disposes the returned handle at once;
        /// Process.Start can return null, and disposing the handle does not end the started
        /// process.
        /// </summary>
        private void OpenControlPanelNetworkConnections()
        {
            var process = Process.Start("explorer.exe", @"::{7007ACC7-3202-11D1-AAD2-00805FC1270E}");
            if (process != null)
            {
                process.Dispose();
            }
        }

        /// <summary>
        /// Builds the dialog arguments, including the current VPN visibility, and posts the dialog,
        /// so this returns before the user acts; the outcome arrives later through the check and
        /// save handlers subscribed in the constructor.
        /// </summary>
        private void CreateOrEditProfile(WlanSystemProfile oldProfile, bool exists, bool preferenceCanBeChanged, bool preferred, bool autoVpnIsConfigured)
        {
            var mainWindow = this.userDialogs.MainForm;
            var isVpnVisible = this.IsStartVpnVisible;
            var arguments = new CreateOrEditWlanProfileArguments(mainWindow, exists, oldProfile, preferenceCanBeChanged, preferred, isVpnVisible, autoVpnIsConfigured);

            var syncAction = new SendOrPostCallback(parameter =>
            {
                try
                {
                    this.secondaryWindows.DisplayCreateOrEditWlanProfile(arguments);
                }
                catch (Exception ex)
                {
                    this.logger.Log(TraceLevel.Error, ex);
                }
            });
            this.synchronization.Post(syncAction);
        }

        /// <summary>
        /// Maps the core format check to validity and a user message; the allowed lengths are
        /// formatted into the message as text, for example 8 to 63 for a wrong ASCII key with TKIP
        /// or AES. An unrecognized result counts as valid with an empty message and a logged
        /// warning.
        /// </summary>
        private bool CheckPasswordFormally(WlanSystemProfile systemProfile, out string message)
        {
            var checkResult = this.CheckPasswordFormat(systemProfile);
            switch (checkResult)
            {
                case L2WlanPasswordCheckResult.Success:
                    message = string.Empty;
                    return true;

                case L2WlanPasswordCheckResult.PasswordShouldBeEmpty:
                    message = Strings.NetworkKeyEmpty;
                    return false;

                case L2WlanPasswordCheckResult.WrongAsciiPasswordByNoneOrWep:
                    message = string.Format(Strings.NetworkKeyLenghtOption, "5", "13");
                    return false;

                case L2WlanPasswordCheckResult.WrongHexPasswordByNoneOrWep:
                    message = string.Format(Strings.NetworkKeyLenghtOption, "10", "26");
                    return false;

                case L2WlanPasswordCheckResult.WrongPasswordByNoneOrWep:
                    message = Strings.NetworkKeyWrongByNoneOrWep;
                    return false;

                case L2WlanPasswordCheckResult.WrongAsciiPasswordByTkipOrAes:
                    message = string.Format(Strings.NetworkKeyLenghtInteval, "8", "63");
                    return false;

                case L2WlanPasswordCheckResult.WrongHexPasswordByTkipOrAes:
                    message = string.Format(Strings.NetworkKeyLenght, "64");
                    return false;

                case L2WlanPasswordCheckResult.WrongPasswordByTkipOrAes:
                    message = Strings.NetworkKeyWrongByTkipOrAes;
                    return false;


                case L2WlanPasswordCheckResult.WrongCombination:
                    message = Strings.NetworkKeyWrongCombination;
                    return false;

                case L2WlanPasswordCheckResult.PasswordCannotBeEmpty:
                    message = Strings.NetworkKeyMustNotBeEmpty;
                    return false;

                default:
                    message = string.Empty;
                    this.logger.Log(TraceLevel.Warning, "CheckPasswordFormally: wrong result ({0})", checkResult.ToString());
                    return true;
            }
        }

        /// <summary>
        /// Passes the character type by ref and writes it back, so the check can change the
        /// profile's CharacterType as a side effect. A null profile throws.
        /// </summary>
        private L2WlanPasswordCheckResult CheckPasswordFormat(WlanSystemProfile systemProfile)
        {
            if (systemProfile == null)
            {
                throw new ArgumentNullException("systemProfile");
            }

            var characterType = systemProfile.CharacterType;
            var checkResult = this.systemProfileHandling.CheckPasswordFormat(systemProfile.AuthenticationType, systemProfile.EncryptionType, ref characterType, systemProfile.NetworkKeyOrPassPhrase);
            systemProfile.CharacterType = characterType;

            return checkResult;
        }

        private bool EnterWlanSsid(out string ssid)
        {
            ssid = string.Empty;
            return true;
        }

        /// <summary>
        /// Shows the password dialog with Send and reads Success afterwards, so the caller is
        /// blocked until the dialog closes.
        /// </summary>
        private bool DisplayEnterWlanPassword(WlanSystemProfile profile, int maxPasswordLength)
        {
            var mainWindow = this.userDialogs.MainForm;
            var appTitle = this.coreGuiSeparation.OpcoProfileDisplayApplicationName;
            var arguments = new EnterWlanPasswordArguments(mainWindow, profile, appTitle, maxPasswordLength);

            var syncAction = new SendOrPostCallback(parameter =>
            {
                try
                {
                    this.secondaryWindows.DisplayEnterWlanPassword(arguments);
                }
                catch (Exception ex)
                {
                    this.logger.Log(TraceLevel.Error, ex);
                }
            });
            this.synchronization.Send(syncAction);

            var result = arguments.Result;
            return result.Success;
        }

        /// <summary>
        /// Stops the bar through the progress model; called from OnConnectingFailed's posted
        /// callback once the names match.
        /// </summary>
        private void StopConnectingWlanProgressBarInAnyThread()
        {
            this.progressBarLogic.StopConnectingWlanProgressBarInAnyThread();
        }

        /// <summary>
        /// Posts the message, so the caller continues before it is shown and never learns how it
        /// was closed.
        /// </summary>
        private void DisplayErrorMessageInAnyThread(string message)
        {
            var action = new SendOrPostCallback(param =>
            {
                try
                {
                    this.DisplayErrorMessageInGuiThread(message);
                }
                catch (Exception ex)
                {
                    this.logger.Log(TraceLevel.Error, ex);
                }
            });
            this.synchronization.Post(action);
        }

        /// <summary>
        /// Meant to run on the GUI thread; returns true only when the first option button is
        /// chosen, false for the cancel button.
        /// </summary>
        private bool DisplayErrorMessageInGuiThread(string message, string button1Text, string button2Text)
        {
            var arguments = new DisplayMessageArguments(MessageType.OneOptionButtonAndCancelButton);
            arguments.MessageBoxCaption = this.coreGuiSeparation.OpcoProfileDisplayApplicationName;
            arguments.MessageBoxText = message;
            arguments.Icon = System.Windows.Forms.MessageBoxIcon.Error;
            arguments.TopMost = false;
            arguments.OptionButton1Text = button1Text;
            arguments.CancelButtonText = button2Text;
            this.commonDialogs.DisplayMessage(arguments);

            var result = arguments.Option1IsChosen;
            return result;
        }

        /// <summary>
        /// Logs the text at verbose level, then shows it with a single OK button; no answer is
        /// returned.
        /// </summary>
        private void DisplayErrorMessageInGuiThread(string message)
        {
            this.logger.Log(TraceLevel.Verbose, "ReportError: {0}", message);

            var arguments = new DisplayMessageArguments(MessageType.OneOptionButton);
            arguments.MessageBoxCaption = this.coreGuiSeparation.OpcoProfileDisplayApplicationName;
            arguments.MessageBoxText = message;
            arguments.Icon = System.Windows.Forms.MessageBoxIcon.Error;
            arguments.TopMost = false;
            arguments.OptionButton1Text = Strings.ButtonOK;
            this.commonDialogs.DisplayMessage(arguments);
        }

        #endregion Methods
    }
}
