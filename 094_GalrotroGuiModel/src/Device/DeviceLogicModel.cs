namespace Galrotro.Gui.Model.Device
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Threading;
    using System.Windows.Forms;

    using Galrotro.Base.Contracts;
    using Galrotro.Core.Contracts;
    using Galrotro.Data;
    using Galrotro.DeviceAccess.Contracts;
    using LogEngine;
    using Galrotro.Gui.Interfaces.Common;
    using Galrotro.Gui.Interfaces.Model;
    using Galrotro.Gui.Model.Shared;

    using Resources;

    #endregion

    /// <summary>
    /// The Model.Device module
    /// </summary>
    internal sealed class DeviceLogicModel : IDeviceLogicModel
    {
        #region Constants and Fields

        /// <summary>
        /// Handles the logging.
        /// </summary>
        private readonly Logger logger;

        /// <summary>
        /// A list containing all known mobile devices
        /// </summary>
        private List<GuiMobileDevice> guiMobileDevices;

        /// <summary>
        /// The handle of the selected mobile device.
        /// </summary>
        private GuiMobileDevice selectedMobileDevice;

        private readonly IL2WlanManager wlanManager;

        /// <summary>
        /// Stores whether the selected device has been moved (after changing its sequence number). 
        /// </summary>
        private bool selectedDeviceIsBeingMoved;

        /// <summary>
        /// A list containing all known WLAN / WiFi devices
        /// </summary>
        private List<GuiWlanDevice> guiWlanDevices;

        /// <summary>
        /// A list containing all known DialUp devices
        /// </summary>
        private List<GuiDialUpDevice> guiDialUpDevices;

        /// <summary>
        /// Stores the I13y visibility flag in GUI.
        /// </summary>
        private bool imsiSwitchToolVisible;

        /// <summary>
        /// Stores the I13y availability flag.
        /// </summary>
        private bool currentIsInternationRoamingSupported;

        /// <summary>
        /// Stores the I13y connection flag.
        /// </summary>
        private bool currentIsI13yRoaming;

        /// <summary>
        /// Stores the I13y options flag.
        /// </summary>
        private ImsiSwitchOptions currentImsiOptions;

        /// <summary>
        /// Handles ultra card operations
        /// </summary>
        private readonly IUltraCardModel ultraCardModel;

        private readonly IUserDialogsModel userDialogsModel;

        private readonly IGuiVisible imsiToolVisible;

        #region Subordinate Modules

        #region Dependencies

        private readonly ICoreInstanceProvider coreInstanceProvider;

        #endregion

        /// <summary>
        /// Handles mobile device operations
        /// </summary>
        private readonly DeviceManager deviceManager;

        /// <summary>
        /// Mobile Core
        /// </summary>
        private readonly IL2MobileCore mobileCore;

        private readonly IL2CoreGuiSeparation coreGuiSeparation;

        /// <summary>
        /// Handles dialogs
        /// </summary>
        private readonly ICommonDialogsModel commonDialogs;

        /// <summary>
        /// Handles secondary windows
        /// </summary>
        private readonly ISecondaryWindowsModel secondaryWindows;

        /// <summary>
        /// Handles synchronization
        /// </summary>
        private readonly ISynchronizationLogicModel synchronization;

        /// <summary>
        /// Handles PIN/PUK operations
        /// </summary>
        private readonly IPinPukLogicModel pinPukLogic;

        private readonly IProgressBarLogicModel progressBarLogic;

        /// <summary>
        /// Sends signals about first network search timeout. 
        /// </summary>
        private readonly IFirstNwSearchTimeout firstNwSearchTimeout;

        private readonly IL1DialUpHandler dialUpHandler;

        /// <summary>
        /// Handles network selection operations
        /// </summary>
        private readonly MobileNetworksSelection mobileNetworksSelection;

        #endregion

        #endregion

        #region Construction

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceLogicModel"/> class.
        /// </summary>
        internal DeviceLogicModel(
            IPinPukLogicModel pinPukLogic,
            IProgressBarLogicModel progressBarLogic,
            ICommonDialogsModel commonDialogs,
            ISecondaryWindowsModel secondaryWindows,
            ISynchronizationLogicModel synchronization,
            IUserDialogsModel userDialogsModel,
            ICoreInstanceProvider coreInstanceProvider)
        {
            this.logger = LoggerProvider.GetKnownLogger(KnownLoggerType.Gui_Model);

            this.coreInstanceProvider = coreInstanceProvider;

            this.userDialogsModel = userDialogsModel;
            this.commonDialogs = commonDialogs;
            this.secondaryWindows = secondaryWindows;
            this.synchronization = synchronization;
            this.pinPukLogic = pinPukLogic;
            this.progressBarLogic = progressBarLogic;

            this.coreGuiSeparation = this.coreInstanceProvider.GetInstanceOf<IL2CoreGuiSeparation>();
            this.ultraCardModel = this.coreInstanceProvider.GetInstanceOf<IUltraCardModel>();
            this.wlanManager = this.coreInstanceProvider.GetInstanceOf<IL2WlanManager>();
            this.mobileCore = this.coreInstanceProvider.GetInstanceOf<IL2MobileCore>();
            this.firstNwSearchTimeout = this.coreInstanceProvider.GetInstanceOf<IFirstNwSearchTimeout>();
            this.dialUpHandler = this.coreInstanceProvider.GetInstanceOf<IL1DialUpHandler>();

            var guiVisibles = this.coreInstanceProvider.GetInstanceOf<IGuiVisibles>();

            // May be null. ImsiSwitchToolVisible then uses only the roaming state.
            this.imsiToolVisible = guiVisibles["ImsiTool"];

            // This runs before the lists are created. With null it only resets the IMSI options
            // and stops ultra card resolving.
            this.SetSelectedMobileDevice(null);
            this.selectedDeviceIsBeingMoved = false;
            this.ResetImsiOptions();
            this.guiMobileDevices = new List<GuiMobileDevice>();
            this.guiWlanDevices = new List<GuiWlanDevice>();
            this.guiDialUpDevices = new List<GuiDialUpDevice>();

            this.ultraCardModel.UltraCardOptionsUpdated += this.OnUltraCardOptionsUpdated;

            this.coreGuiSeparation.LockingIsUpdatedInServiceManager += this.OnLockingIsUpdatedInServiceManager;

            this.mobileCore.InfoChanged += this.OnInfoChanged;
            this.pinPukLogic.PinOptionsShouldBeUpdated += this.OnPinOptionsShouldBeUpdated;
            this.secondaryWindows.DeviceSettingsCurrentRatPreferenceShouldBeChanged +=
                    this.OnDeviceSettingsCurrentRatPreferenceShouldBeChanged;
            this.secondaryWindows.DeviceSettingsPinShouldBeChanged += this.OnDeviceSettingsPinShouldBeChanged;
            this.secondaryWindows.DeviceSettingsPinRequestShouldBeToggled +=
                this.OnDeviceSettingsPinRequestShouldBeToggled;
            this.secondaryWindows.DeviceSettingsSavePinOptionShouldBeSet +=
                    this.OnDeviceSettingsSavePinOptionShouldBeSet;
            this.secondaryWindows.DeviceSettingsEnableAfterStartOptionShouldBeSet +=
                    this.OnDeviceSettingsEnableAfterStartOptionShouldBeSet;
            this.secondaryWindows.DeviceSettingsDisableBeforeExitOptionShouldBeSet +=
                    this.OnDeviceSettingsDisableBeforeExitOptionShouldBeSet;
            
            this.firstNwSearchTimeout.AutoNetworkSearchTimeout += this.OnAutoNetworkSearchTimeout;

            this.mobileNetworksSelection = new MobileNetworksSelection(
                this,
                this.progressBarLogic,
                this.commonDialogs,
                this.secondaryWindows,
                this.synchronization,
                this.userDialogsModel,
                this.coreInstanceProvider);

            this.deviceManager = new DeviceManager(this, this.progressBarLogic, this.commonDialogs,
                this.coreInstanceProvider);
            // Device manager changes re-send the delete and IMSI tool states for the current
            // selection.
            this.deviceManager.SignalCurrentDeviceChanges += this.SendSignalUpdateTools;

            this.SetIsWorkingOnDevice(false);
        }

        #endregion

        #region Events

        #region IDeviceLogicModel Members

        /// <summary>
        /// Event raised when the state of the device delete tool shall be updated.
        /// </summary>
        public event Action<bool> DeleteToolShouldBeUpdated;

        /// <summary>
        /// Event raised when the device lists shall be updated in GUI.
        /// </summary>
        public event Action<IUpdateDevicesArguments> DevicesShouldBeUpdated;

        /// <summary>
        /// Event raised when locking is updated from CoreService.
        /// </summary>
        public event Action GetLocking;

        /// <summary>
        /// The ImsiSwitchToolShouldBeUpdated
        /// </summary>
        public event Action ImsiSwitchToolShouldBeUpdated;

        /// <summary>
        /// GuiPollingShouldBeChanged
        /// </summary>
        public event Action<bool> GuiPollingShouldBeChanged;

        /// <summary>
        /// NotificationMenuVisibilityShouldBeChanged
        /// </summary>
        public event Action<bool> NotificationMenuVisibilityShouldBeChanged
        {
            add
            {
                this.mobileNetworksSelection.NotificationMenuVisibilityShouldBeChanged += value;
            }

            remove
            {
                this.mobileNetworksSelection.NotificationMenuVisibilityShouldBeChanged -= value;
            }
        }

        /// <summary>
        /// IsFunctionEnabled
        /// </summary>
        public bool IsFunctionEnabled
        {
            get
            {
                return this.coreGuiSeparation.IsFunctionEnabled(L0RibbonTabType.Devices);
            }
        }

        #endregion

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets a value indicating whether the delete tool should be enabled.
        /// </summary>
        /// <value>
        /// <c>true</c> if a mobile device is selected; otherwise, <c>false</c>.
        /// </value>
        public bool DeleteToolShouldBeEnabled
        {
            get { return this.selectedMobileDevice != null; }
        }

        /// <summary>
        /// Gets a value indicating whether the IMSI switch tool is visible.
        /// </summary>
        /// <value>
        /// <c>true</c> if [international roaming switch visible]; otherwise, <c>false</c>.
        /// </value>
        public bool ImsiSwitchToolVisible
        {
            get
            {
                // A global GUI visibility gate can hide the tool, but it never shows a tool the
                // roaming state hides.
                var visible = this.imsiSwitchToolVisible;

                if (this.imsiToolVisible != null && visible == true)
                {
                    visible = this.imsiToolVisible.VisibleAllowed;
                }

                return visible;
            }
        }

        /// <summary>
        /// Gets a value indicating whether dial-up devices are allowed.
        /// </summary>
        /// <value>
        /// <c>true</c> if dial-up devices are allowed; otherwise, <c>false</c>.
        /// </value>
        public bool DialUpDevicesAreAllowed
        {
            get { return this.coreGuiSeparation.OpcoProfileFeaturesDialUp; }
        }

        #region Query Available Network related

        /// <summary>
        /// Gets or sets a value indicating whether [query available network in progress].
        /// </summary>
        /// <value>
        /// <c>true</c> if [query available network in progress]; otherwise, <c>false</c>.
        /// </value>
        public bool QueryAvailableNetworkInProgress { get; set; }

        /// <summary>
        /// Gets or sets the rat preference before query networks.
        /// </summary>
        /// <value>
        /// The rat preference before query networks.
        /// </value>
        internal PreferredWanConnection RatPreferenceBeforeQueryNetworks
        {
            get { return this.preferenceBeforeQueryNetworks; }

            set { this.preferenceBeforeQueryNetworks = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is currently showing available networks.
        /// </summary>
        /// <value><c>true</c> if this instance is currently showing available networks; otherwise, <c>false</c>.</value>
        internal bool ShowAvailableNetworks
        {
            get { return this.showAvailableNetworks; }
            set { this.showAvailableNetworks = value; }
        }

        /// <summary>
        /// Gets or sets ViewAvailableMobilesIsCanceled.
        /// </summary>
        /// <value>
        /// ViewAvailableMobilesIsCanceled.
        /// </value>
        public bool ViewAvailableMobilesIsCanceled { get; set; }
        #endregion

        /// <summary>
        /// Gets a value indicating whether [its state is displayed working on device].
        /// </summary>
        /// <value>
        /// <c>true</c> if [its state is displayed working on device]; otherwise, <c>false</c>.
        /// </value>
        public bool IsWorkingOnDevice
        {
            get { return this.isWorkingOnDevice; }
        }

        #endregion

        #region Implementation of IDeviceLogicModel

        #region Public Methods

        /// <summary>
        /// Gets the devices.
        /// </summary>
        /// <param name="mobileDevices">The mobile devices.</param>
        /// <param name="wlanDevices">The wlan devices.</param>
        /// <param name="dialUpDevices">The dial up devices.</param>
        public void GetDevices(IList<IGuiDevice> mobileDevices, IList<IGuiDevice> wlanDevices, IList<IGuiDevice> dialUpDevices)
        {
            if (mobileDevices == null)
            {
                throw new ArgumentNullException("mobileDevices");
            }

            if (wlanDevices == null)
            {
                throw new ArgumentNullException("wlanDevices");
            }

            if (dialUpDevices == null)
            {
                throw new ArgumentNullException("dialUpDevices");
            }

            try
            {
                mobileDevices.Clear();
                wlanDevices.Clear();
                dialUpDevices.Clear();

                foreach (var guiDevice in this.guiMobileDevices)
                {
                    mobileDevices.Add(guiDevice);
                }

                foreach (var guiDevice in this.guiWlanDevices)
                {
                    wlanDevices.Add(guiDevice);
                }

                foreach (var guiDevice in this.guiDialUpDevices)
                {
                    dialUpDevices.Add(guiDevice);
                }
            }
            catch (Exception e)
            {
                this.logger.Log(TraceLevel.Error, e);
            }
        }

        /// <summary>
        /// Removes the selected mobile device.
        /// </summary>
        public void RemoveDevice()
        {
            // The whole removal, including the confirmation dialog, is posted to the
            // synchronization context. The selected device is read only when the posted callback
            // runs, not when the user clicks.
            try
            {
                var threadCommand = new SendOrPostCallback(
                    delegate
                        {
                            try
                            {
                                // selectedMobileDevice may be null at this point. Any exception is
                                // caught and logged below, and nothing is removed.
                                var isRemovingDeviceAllowed = this.mobileCore.IsRemovingDeviceAllowed(this.selectedMobileDevice.Id);

                                if (!isRemovingDeviceAllowed)
                                {
                                    this.DisplayInformationMessageInGuiThread(Strings.CannotRemoveCurrentDevice);
                                    return;
                                }

                                var arguments = new RemoveDeviceArguments(this.selectedMobileDevice.Name, this.userDialogsModel.MainForm);

                                this.secondaryWindows.DisplayRemoveDevice(arguments);

                                var removeDevice = arguments.Result.Success;

                                if (removeDevice)
                                {
                                    this.mobileCore.RemoveDevice(this.selectedMobileDevice.Id);

                                    // Resynchronises the lists at once so the removed device
                                    // disappears and the delete tool is disabled if it was
                                    // selected.
                                    this.UpdateDeviceDependencies();
                                }
                            }
                            catch (Exception e)
                            {
                                this.logger.Log(TraceLevel.Error, e);
                            }
                        });

                this.synchronization.Post(threadCommand);
            }
            catch (Exception e)
            {
                this.logger.Log(TraceLevel.Error, e);
            }
        }

        /// <summary>
        /// Updates all modified profile values.
        /// </summary>
        public void SaveChanges()
        {
            if (this.selectedDeviceIsBeingMoved)
            {
                this.UpdateMobileSequence();
                this.selectedDeviceIsBeingMoved = false;
            }
        }

        /// <summary>
        /// When a mobile device is enabled/disabled by the user, then the client gives feedback.
        /// </summary>
        /// <param name="device">The device.</param>
        /// <param name="enabledChecked">if set to <c>true</c> [enabled checked].</param>
        public void OnDeviceEnabledChanged(IGuiDevice device, bool enabledChecked)
        {
            try
            {
                var mobileDevice = device as GuiMobileDevice;

                if (mobileDevice == null)
                {
                    return;
                }

                // The checkbox state passed in is the value before the toggle, so it is inverted.
                // For example, a checked (enabled) box means the user is disabling the device.
                var enable = !enabledChecked;

                this.EnableDisableMobileDevice(mobileDevice, enable);
            }
            catch (Exception e)
            {
                this.logger.Log(TraceLevel.Error, e);
            }
        }

        /// <summary>
        /// Chooses the international roaming switch mode.
        /// </summary>
        /// <param name="option">The i13y option.</param>
        /// <param name="value">The value.</param>
        public void ChooseImsiSwitchMode(ImsiSwitchOptions option, bool value)
        {
            // Only the RoamInternational option triggers a switch. Every other option is ignored.
            if (option != ImsiSwitchOptions.Register)
            {
                return;
            }

            // GUI polling is paused while the roaming switch dialog runs and resumed afterwards.
            // If RoamI13y throws, polling stays off.
            this.InvokeGuiPollingShouldBeChanged(false);
            this.userDialogsModel.RoamI13y(value);
            this.InvokeGuiPollingShouldBeChanged(true);
        }

        #region Settings

        /// <summary>
        /// Displays the device settings.
        /// </summary>
        /// <param name="device">The device.</param>
        public void DisplayDeviceSettings(IGuiDevice device)
        {
            try
            {
                // Dial-up devices open the RAS editor instead of the mobile settings window.
                var guiDialUpDevice = device as GuiDialUpDevice;

                if (guiDialUpDevice != null)
                {
                    this.dialUpHandler.AddOrEditRasDevices();
                    return;
                }

                var guiMobileDevice = device as GuiMobileDevice;

                if (guiMobileDevice == null)
                {
                    return;
                }

                // Only one settings window is allowed at a time. The device fields below are
                // shared with the settings event handlers.
                if (this.mobileDeviceSettingsAreOpened)
                {
                    this.logger.Log(TraceLevel.Error, "DisplayDeviceSettings: device settings are already opened");
                    return;
                }

                // These fields must be set before the calls below, because
                // GetSelectedAndSupportedRatPreferences and GetSimIsCurrent read
                // mobileDeviceForDeviceSettings rather than a parameter.
                this.mobileDeviceSettingsAreOpened = true;
                this.mobileDeviceForDeviceSettings = guiMobileDevice;
                this.mobileDeviceIdForDeviceSettings = guiMobileDevice.Id;

                var pinOptions = this.mobileCore.GetPinOptions(this.mobileDeviceIdForDeviceSettings);
                var powerOptions = this.mobileCore.GetPowerOptions(this.mobileDeviceIdForDeviceSettings);

                PreferredWanConnection supportedRatPreferences;
                PreferredWanConnection ratPreference;

                this.GetSelectedAndSupportedRatPreferences(
                    this.mobileDeviceIdForDeviceSettings,
                    out supportedRatPreferences,
                    out ratPreference);

                var ratPreferenceIsEditable = this.mobileCore.IsSettingCurrentRatPreferenceAllowed(
                    this.mobileDeviceIdForDeviceSettings);

                var ultraCardToolIsVisible = this.ultraCardModel.UltraCardToolVisible;
                var ultraCardSimIsConfiguredAsMaster = this.ultraCardModel.ConfiguredAsSmsUltraCard;
                var ultraCardSimNotificationIsNeeded = this.ultraCardModel.ShowUltraCardNotification;
                var ultraCardSimIsPresent = this.ultraCardModel.IsUltraCardPresent;
                var simIsCurrent = this.GetSimIsCurrent();

                var arguments = new DeviceSettingsArguments(
                    this.coreGuiSeparation,
                    pinOptions,
                    powerOptions,
                    supportedRatPreferences,
                    ratPreference,
                    ratPreferenceIsEditable,
                    ultraCardToolIsVisible,
                    ultraCardSimIsConfiguredAsMaster,
                    ultraCardSimNotificationIsNeeded,
                    ultraCardSimIsPresent,
                    simIsCurrent);

                // Runs the window modally. The PIN, power and RAT handlers fire during this call
                // and use the fields set above.
                this.secondaryWindows.DisplayDeviceSettings(arguments);

                var okButtonIsClicked = arguments.Result.Success;
                var ultraCardSimNotificationIsNeeded_New = arguments.Result.UltraCardSimNotificationIsNeeded;
                var ultraCardSimShouldBeMaster = arguments.Result.UltraCardSimShouldBeMaster;

                // Ultra card choices are applied only when OK was clicked and the tool is visible.
                // Cancel discards them.
                if (okButtonIsClicked && this.ultraCardModel != null && this.ultraCardModel.UltraCardToolVisible)
                {
                    this.ultraCardModel.ShowUltraCardNotification = ultraCardSimNotificationIsNeeded_New;
                    this.coreGuiSeparation.UserProfileNotificationShowUltraCardNotification =
                        this.ultraCardModel.ShowUltraCardNotification;

                    if (ultraCardSimShouldBeMaster && !this.ultraCardModel.ConfiguredAsSmsUltraCard)
                    {
                        this.ultraCardModel.ConfigureUltraCardAsMaster();
                    }
                }
            }
            catch (Exception e)
            {
                this.logger.Log(TraceLevel.Error, e);
            }
            finally
            {
                this.mobileDeviceForDeviceSettings = null;
                this.mobileDeviceIdForDeviceSettings = Guid.Empty;
                this.mobileDeviceSettingsAreOpened = false;
            }
        }

        #endregion

        /// <summary>
        /// Updates the I13y option.
        /// </summary>
        /// <param name="imsiSwitchToolIsVisible">if set to <c>true</c> [imsi switch tool visible].</param>
        /// <param name="imsiOptions">The imsi options.</param>
        /// <param name="roaming">if set to <c>true</c> [roaming].</param>
        public void UpdateImsiOptions(out bool imsiSwitchToolIsVisible, out ImsiSwitchOptions imsiOptions, out bool roaming)
        {
            this.SetImsiOptions();

            imsiSwitchToolIsVisible = this.ImsiSwitchToolVisible;
            imsiOptions = this.imsiOptions;
            roaming = this.isI13yRoaming;
        }

        /// <summary>
        /// Moves the selected device.
        /// </summary>
        /// <param name="arguments">The arguments.</param>
        public void MoveSelectedDevice(ISelectOrMoveSelectedDeviceArguments arguments)
        {
            try
            {
                var device = arguments.Device;
                var direction = arguments.Direction;
                var result = arguments.Result;

                result.Success = false;

                var item = device as GuiMobileDevice;

                if (item == null)
                {
                    this.logger.Log(TraceLevel.Warning, "DEV Cannot move, no device!");
                    return;
                }

                // Set before the early returns. The finally block clears it in every case, so it
                // never outlives this call.
                this.selectedDeviceIsBeingMoved = true;

                var list = this.guiMobileDevices;

                if (list == null || list.Count < 2)
                {
                    // Device not yet in any list or only one device exists, so move not possible!
                    this.logger.Log(TraceLevel.Warning, "DEV Cannot move, device not in any list or only one device exists!");
                    return;
                }

                this.logger.Log(TraceLevel.Verbose, "Trying to move device ... {0}", item);

                // If the device is not in the list, IndexOf returns -1, so toIndex is -2 or 0; such
                // a move is rejected below.
                var fromIndex = list.IndexOf(item);
                // Up means a lower index. For example, moving index 2 up gives 1, while moving
                // index 0 up gives -1 and is rejected below.
                var toIndex = (direction == PriorizationDirection.Up) ? (fromIndex - 1) : (fromIndex + 1);

                if (fromIndex < 0 || toIndex < 0 || toIndex >= list.Count)
                {
                    this.logger.Log(TraceLevel.Warning, "DEV Moving out of bounds!");
                    return;
                }

                list.RemoveAt(fromIndex);
                list.Insert(toIndex, item);

                this.logger.Log(TraceLevel.Verbose, "DEV Device list updated!");

                // The new order is pushed to the core immediately. Because this happens, the
                // finally block can clear the pending-move flag.
                this.UpdateMobileSequence();

                bool upEnabled;
                bool downEnabled;

                this.CalculateUpAndDownArrows(item, out upEnabled, out downEnabled);

                result.Success = true;
                result.UpArrowShouldBeEnabled = upEnabled;
                result.DownArrowShouldBeEnabled = downEnabled;
            }
            catch (Exception e)
            {
                this.logger.Log(TraceLevel.Error, e);
            }
            finally
            {
                this.selectedDeviceIsBeingMoved = false;
            }
        }

        /// <summary>
        /// Selects the device.
        /// </summary>
        /// <param name="arguments">The arguments.</param>
        public void SelectDevice(ISelectOrMoveSelectedDeviceArguments arguments)
        {
            try
            {
                var device = arguments.Device;
                var result = arguments.Result;

                result.Success = false;

                var item = device as GuiMobileDevice;

                if (item == null)
                {
                    return;
                }

                bool upEnabled;
                bool downEnabled;

                // The arrows are computed before the selection changes. They depend only on the
                // item's position, not on the selection.
                this.CalculateUpAndDownArrows(item, out upEnabled, out downEnabled);

                // The delete tool event is raised only when its enabled state actually flips,
                // which avoids redundant GUI posts.
                var currentDeleteToolState = this.DeleteToolShouldBeEnabled;

                this.SetSelectedMobileDevice(item);

                var newDeleteToolState = this.DeleteToolShouldBeEnabled;

                if (currentDeleteToolState != newDeleteToolState)
                {
                    this.InvokeDeleteToolShouldBeUpdatedInAnyThread(newDeleteToolState);
                }

                this.InvokeImsiSwitchToolShouldBeUpdated();

                result.Success = true;
                result.UpArrowShouldBeEnabled = upEnabled;
                result.DownArrowShouldBeEnabled = downEnabled;
            }
            catch (Exception e)
            {
                this.logger.Log(TraceLevel.Error, e);
            }
        }

        /// <summary>
        /// Activates this instance.
        /// </summary>
        public void Activate()
        {
            // Activating the tab always clears the selection, which disables the delete tool and
            // resets the IMSI options.
            var currentDeleteToolState = this.DeleteToolShouldBeEnabled;

            this.SetSelectedMobileDevice(null);

            var newDeleteToolState = this.DeleteToolShouldBeEnabled;

            if (currentDeleteToolState != newDeleteToolState)
            {
                this.InvokeDeleteToolShouldBeUpdatedInAnyThread(newDeleteToolState);
            }

            this.InvokeImsiSwitchToolShouldBeUpdated();
        }

        /// <summary>
        /// Suspends this instance.
        /// </summary>
        public void Suspend()
        {
            this.SetIsWorkingOnDevice(false);

            // Persists any pending reorder before the tab is left.
            this.SaveChanges();
        }

        /// <summary>
        /// Resumes this instance.
        /// </summary>
        public void Resume()
        {
            this.SetIsWorkingOnDevice(true);
        }

        #region Query Available Mobiles Related

        /// <summary>
        /// Shows the view available mobiles window.
        /// </summary>
        /// <param name="networks">IList of available networks</param>
        public void ShowViewAvailableMobilesWindow(IList<Network> networks)
        {
            this.mobileNetworksSelection.ShowViewAvailableMobilesWindow(networks);
        }

        /// <summary>
        /// Removes the view available window.
        /// </summary>
        public void RemoveViewAvailableWindow()
        {
            this.mobileNetworksSelection.RemoveViewAvailableWindow();
        }

        /// <summary>
        /// Views the available mobile.
        /// </summary>
        public void ViewAvailableMobile()
        {
            // This prevents overlapping network queries. The current RAT preference is saved first
            // so it can be restored after the query.
            if (this.QueryAvailableNetworkInProgress)
            {
                return;
            }

            this.RatPreferenceBeforeQueryNetworks = this.GetRatPreferenceOfCurrentDevice();

            this.deviceManager.ViewAvailableMobile();
        }

        #endregion

        /// <summary>
        /// Updates device dependencies in GUI.
        /// </summary>
        public void UpdateDeviceDependencies()
        {
            try
            {
                // Refreshes are skipped while the settings window is open or an unsaved move is
                // pending. Rebuilding the list then would drop the pending order or swap the
                // objects the dialog is editing.
                if (this.mobileDeviceSettingsAreOpened)
                {
                    this.logger.Log(TraceLevel.Warning, "Device settings are currently opened!");
                    return;
                }

                if (this.selectedDeviceIsBeingMoved)
                {
                    this.logger.Log(TraceLevel.Warning, "Sequence was changed and is not saved!");
                    return;
                }

                var notify = false;

                #region Mobile Devices

                // Rebuilds each device list in core order while reusing the existing GUI objects,
                // matched by Id for mobile devices and by name for WLAN and dial-up devices. The
                // notify flag becomes true on any reorder, addition, removal or field change. Only
                // then is DevicesShouldBeUpdated raised, once, after all three lists are rebuilt.
                var oldDeviceCount = this.guiMobileDevices.Count;
                var newList = new List<GuiMobileDevice>();
                var newDeviceCount = 0;
                var coreDeviceList = new List<IGuiMobileDevice>();

                this.mobileCore.GetDevices(coreDeviceList);

                foreach (var coreDevice in coreDeviceList)
                {
                    var alreadyExists = false;

                    for (var i = 0; i < oldDeviceCount; i++)
                    {
                        var guiDevice = this.guiMobileDevices[i];

                        if (guiDevice.Id != coreDevice.Id)
                        {
                            continue;
                        }

                        newList.Add(guiDevice);

                        if (!notify)
                        {
                            // A reused device found at a different old index means the order
                            // changed. For example, if old index 2 becomes new position 0, the GUI
                            // must redraw.
                            if (i != newDeviceCount)
                            {
                                notify = true;
                            }
                        }

                        newDeviceCount++;

                        var deviceWasChanged = this.UpdateGuiMobileDeviceFromCore(guiDevice, coreDevice);

                        if (!notify)
                        {
                            if (deviceWasChanged)
                            {
                                notify = true;
                            }
                        }

                        alreadyExists = true;
                        break;
                    }

                    if (!alreadyExists)
                    {
                        var guiDevice = new GuiMobileDevice(coreDevice);

                        newList.Add(guiDevice);

                        newDeviceCount++;

                        if (!notify)
                        {
                            notify = true;
                        }
                    }
                }

                this.guiMobileDevices = newList;

                // Removals only show up here. A vanished device adds nothing to the new list, so
                // the count difference is the only signal.
                if (!notify)
                {
                    if (oldDeviceCount != newDeviceCount)
                    {
                        notify = true;
                    }
                }

                // If a device is removed via "Remove profile" functionality, then it is possible that this.selectedMobileDevice
                // is pointing to a removed profile. If so, then the delete function must deactivated.
                if (!this.guiMobileDevices.Contains(this.selectedMobileDevice))
                {
                    var currentDeleteToolState = this.DeleteToolShouldBeEnabled;

                    this.SetSelectedMobileDevice(null);

                    var newDeleteToolState = this.DeleteToolShouldBeEnabled;

                    if (currentDeleteToolState != newDeleteToolState)
                    {
                        this.InvokeDeleteToolShouldBeUpdatedInAnyThread(newDeleteToolState);
                    }

                    this.InvokeImsiSwitchToolShouldBeUpdated();
                }

                if (this.selectedMobileDevice != null)
                {
                    this.InvokeImsiSwitchToolShouldBeUpdated();
                }
                #endregion

                #region WLAN Devices
                var oldWlanDeviceCount = this.guiWlanDevices.Count;
                var newWlanList = new List<GuiWlanDevice>();
                var newWlanDeviceCount = 0;
                var wlanDeviceNames = new List<String>();
                var actualWlanDevicesCount = 0;
                this.wlanManager.GetKnownDevices(wlanDeviceNames, out actualWlanDevicesCount);

                foreach (var deviceName in wlanDeviceNames)
                {
                    // Blank names are skipped so they never become list entries. The same rule
                    // applies to dial-up names below.
                    if (string.IsNullOrEmpty(deviceName))
                    {
                        continue;
                    }

                    var alreadyExists = false;

                    for (var i = 0; i < oldWlanDeviceCount; i++)
                    {
                        var guiDevice = this.guiWlanDevices[i];

                        if (guiDevice.Name != deviceName)
                        {
                            continue;
                        }

                        newWlanList.Add(guiDevice);

                        if (!notify)
                        {
                            if (i != newWlanDeviceCount)
                            {
                                notify = true;
                            }
                        }

                        newWlanDeviceCount++;

                        alreadyExists = true;
                        break;
                    }

                    if (!alreadyExists)
                    {
                        var guiDevice = new GuiWlanDevice(deviceName);

                        newWlanList.Add(guiDevice);

                        newWlanDeviceCount++;

                        if (!notify)
                        {
                            notify = true;
                        }
                    }
                }

                this.guiWlanDevices = newWlanList;

                if (!notify)
                {
                    if (oldWlanDeviceCount != newWlanDeviceCount)
                    {
                        notify = true;
                    }
                }

                #endregion

                #region DialUp Devices
                var oldDialUpCount = this.guiDialUpDevices.Count;
                var newDialUpList = new List<GuiDialUpDevice>();
                var newDialUpDeviceCount = 0;
                // A null name list is treated as "no dial-up devices", which empties the dial-up
                // list.
                var dialUpDeviceNames = this.dialUpHandler.RasDeviceNames;

                if (dialUpDeviceNames != null)
                {
                    foreach (var deviceName in dialUpDeviceNames)
                    {
                        if (string.IsNullOrEmpty(deviceName))
                        {
                            continue;
                        }

                        var alreadyExists = false;

                        for (var i = 0; i < oldDialUpCount; i++)
                        {
                            var guiDevice = this.guiDialUpDevices[i];

                            if (guiDevice.Name != deviceName)
                            {
                                continue;
                            }

                            newDialUpList.Add(guiDevice);

                            if (!notify)
                            {
                                if (i != newDialUpDeviceCount)
                                {
                                    notify = true;
                                }
                            }

                            newDialUpDeviceCount++;

                            alreadyExists = true;
                            break;
                        }

                        if (!alreadyExists)
                        {
                            var guiDevice = new GuiDialUpDevice(deviceName);

                            newDialUpList.Add(guiDevice);

                            newDialUpDeviceCount++;

                            if (!notify)
                            {
                                notify = true;
                            }
                        }
                    }
                }

                this.guiDialUpDevices = newDialUpList;

                if (!notify)
                {
                    if (oldDialUpCount != newDialUpDeviceCount)
                    {
                        notify = true;
                    }
                }

                #endregion

                if (!notify)
                {
                    return;
                }

                // The handler is copied to a local before the null check so that a concurrent
                // unsubscribe cannot null it between the check and the posted call.
                var myHandler = this.DevicesShouldBeUpdated;

                if (myHandler == null)
                {
                    return;
                }

                var guiMobileDevices = new List<IGuiDevice>();
                var guiWlanDevices = new List<IGuiDevice>();
                var dialUpDevices = new List<IGuiDevice>();

                // Snapshots are copied into new lists, so the GUI thread never iterates the
                // model's live lists.
                this.GetDevices(guiMobileDevices, guiWlanDevices, dialUpDevices);

                var dialUpDevicesAreAllowed = this.DialUpDevicesAreAllowed;
                var upEnabled = false;
                var downEnabled = false;

                if (this.selectedMobileDevice != null)
                {
                    this.CalculateUpAndDownArrows(this.selectedMobileDevice, out upEnabled, out downEnabled);
                }

                var arguments = new UpdateDevicesArguments(
                    guiMobileDevices,
                    dialUpDevices,
                    guiWlanDevices,
                    dialUpDevicesAreAllowed,
                    upEnabled,
                    downEnabled);

                // The event is raised through synchronization.Post, so the GUI handler runs in the
                // synchronization context rather than on the calling thread.
                var threadCommand = new SendOrPostCallback(
                    delegate
                        {
                            try
                            {
                                myHandler(arguments);
                            }
                            catch (Exception e)
                            {
                                this.logger.Log(TraceLevel.Error, e);
                            }
                        });

                this.synchronization.Post(threadCommand);
            }
            catch (Exception e)
            {
                this.logger.Log(TraceLevel.Error, e);
            }
        }

        #region Public Methods (Invoked from Core)

        /// <summary>
        /// Sets the roam I13 menu entry.
        /// </summary>
        /// <param name="state">The connection state.</param>
        /// <param name="imsiType">Roaming mode.</param>
        public void SetRoamI13yMenuEntry(State state, ImsiType imsiType)
        {
            this.logger.Log(TraceLevel.Verbose, "SetRoamI13yMenuEntry:" + imsiType);
            this.SetRoamI13YData(state, imsiType);
        }

        #endregion

        #endregion

        #endregion

        #region Private Methods

        /// <summary>
        /// Sets the selected mobile device and updates the IMSI options accordingly.
        /// </summary>
        /// <param name="mobileDevice">The mobile device.</param>
        private void SetSelectedMobileDevice(GuiMobileDevice mobileDevice)
        {
            // The IMSI options and ultra card resolving follow the selection. Only a selected
            // device with IsCurrent shows the core's roaming state; any other selection, or none,
            // resets it to off.
            this.selectedMobileDevice = mobileDevice;

            if (this.selectedMobileDevice != null && this.selectedMobileDevice.IsCurrent)
            {
                this.SetImsiOptions();
                this.logger.Log(TraceLevel.Verbose, "setSelectedDevice: SetImsiOptions");
                this.ultraCardModel.StartResolving();
                return;
            }

            this.ResetImsiOptions();
            this.ultraCardModel.StopResolving();
        }

        /// <summary>
        /// Updates the mobile sequence.
        /// </summary>
        private void UpdateMobileSequence()
        {
            // The core receives the full ordered Id list, not a single move.
            var sequence = new List<Guid>();

            foreach (var guiDevice in this.guiMobileDevices)
            {
                sequence.Add(guiDevice.Id);
            }

            this.mobileCore.ReorderDevices(sequence);
        }

        /// <summary>
        /// A local method for dumping the contents of specified device list
        /// </summary>
        /// <param name="deviceList">The device list.</param>
        [Conditional("DEBUG")]
        private void DumpDeviceList(List<GuiMobileDevice> deviceList)
        {
            var count = 0;
            
            this.logger.Log(TraceLevel.Verbose, "DumpDeviceList:");
            
            foreach (var guiDevice in deviceList)
            {
                this.logger.Log(TraceLevel.Verbose, "{0}. {1}", count++, guiDevice);
            }
        }

        /// <summary>
        /// Logicals the model set roam I13 Y data.
        /// </summary>
        /// <param name="connectionState">State of the connection.</param>
        /// <param name="internationalRoaming">The international roaming.</param>
        private void SetRoamI13YData(State connectionState, ImsiType internationalRoaming)
        {
            this.logger.Log(TraceLevel.Info, "I13yRoaming: " + internationalRoaming);

            switch (internationalRoaming)
            {
                case ImsiType.Domestic:
                case ImsiType.International:
                    // Ordinary maps to RoamOff and Roaming maps to RoamInternational. The roaming
                    // flag is true only for the listed disable states.
                    this.currentImsiOptions = (internationalRoaming == ImsiType.Domestic) ? ImsiSwitchOptions.None : ImsiSwitchOptions.Register;
                    this.currentIsI13yRoaming = (connectionState == State.DisableI13Y    ||
                                                 connectionState == State.DisabledI13Y   ||
                                                 connectionState == State.DisabledP195   ||
                                                 connectionState == State.DisabledI13N36 ||
                                                 connectionState == State.DisableForP195);
                    break;

                default:
                    this.currentImsiOptions = ImsiSwitchOptions.None;
                    this.currentIsI13yRoaming = false;
                    break;
            }

            // Support is false only for Unknown. Other unmapped types still count as supported,
            // with options forced off.
            this.currentIsInternationRoamingSupported = (internationalRoaming != ImsiType.NotSupported);

            // The stored current values are always updated, but they reach the visible options
            // only when the selected device is the current one.
            if (this.selectedMobileDevice != null && this.selectedMobileDevice.IsCurrent)
            {
                this.SetImsiOptions();

                this.InvokeImsiSwitchToolShouldBeUpdated();
            }
        }

        /// <summary>
        /// Sends the UpdateTools (Sys.Menu, Modem menu, Toolbars) signal.
        /// </summary>
        private void SendSignalUpdateTools()
        {
            // Only selected devices are signalled, so the delete tool is then always re-sent as
            // enabled.
            if (this.selectedMobileDevice != null)
            {
                this.InvokeDeleteToolShouldBeUpdatedInAnyThread(this.DeleteToolShouldBeEnabled);

                this.InvokeImsiSwitchToolShouldBeUpdated();
            }
        }

        private void InvokeDeleteToolShouldBeUpdatedInAnyThread(bool deleteToolShouldBeEnabled)
        {
            try
            {
                var myHandler = this.DeleteToolShouldBeUpdated;

                if (myHandler == null)
                {
                    return;
                }

                var threadCommand = new SendOrPostCallback(
                    delegate
                        {
                            try
                            {
                                myHandler(deleteToolShouldBeEnabled);
                            }
                            catch (Exception e)
                            {
                                this.logger.Log(TraceLevel.Error, e);
                            }
                        });

                this.synchronization.Post(threadCommand);
            }
            catch (Exception e)
            {
                this.logger.Log(TraceLevel.Error, e);
            }
        }

        /// <summary>
        /// The first position disables Up and the last disables Down. A single-item list disables
        /// both. An item not in the list, at index -1, leaves both enabled unless the list is
        /// empty.
        /// </summary>
        private void CalculateUpAndDownArrows(GuiMobileDevice item, out bool upEnabled, out bool downEnabled)
        {
            var list = this.guiMobileDevices;

            upEnabled = true;
            downEnabled = true;

            if (list.IndexOf(item) == 0)
            {
                upEnabled = false;
            }

            if (list.IndexOf(item) == list.Count - 1)
            {
                downEnabled = false;
            }
        }

        /// <summary>
        /// Gets the rat preference of the mobile device which has
        /// the IsCurrent flag set.
        /// If there is no such device then return default rat preference
        /// connection.
        /// </summary>
        /// <returns>connection preference</returns>
        private PreferredWanConnection GetRatPreferenceOfCurrentDevice()
        {
            var currentRatPreference = PreferredWanConnection.Default;
            var currentDevice = this.GetCurrentalvoZoDevice();

            if (currentDevice != null)
            {
                currentRatPreference = currentDevice.PreferredConnection;
            }

            return currentRatPreference;
        }

        /// <summary>
        /// Gets the current mobile device.
        /// </summary>
        /// <returns>current mobile device</returns>
        private GuiMobileDevice GetCurrentalvoZoDevice()
        {
            // Returns the first device flagged IsCurrent, or null when there is none.
            GuiMobileDevice currentDevice = null;

            foreach (var guiDevice in this.guiMobileDevices)
            {
                if (guiDevice.IsCurrent)
                {
                    currentDevice = guiDevice;
                    break;
                }
            }

            return currentDevice;
        }

        /// <summary>Updates GUI mobile device with the Core device information.</summary>
        /// <param name="guiDevice">GUI device</param>
        /// <param name="coreDevice">Core device</param>
        /// <returns>TRUE if GUI device is changed.</returns>
        private bool UpdateGuiMobileDeviceFromCore(GuiMobileDevice guiDevice, IGuiMobileDevice coreDevice)
        {
            // The fields are compared first so that Update and the change log happen only on a
            // real difference. The result drives the redraw decision.
            var updateIsNeeded = guiDevice.Name != coreDevice.Name 
                              || guiDevice.IsCurrent != coreDevice.IsCurrent 
                              || guiDevice.IsActive != coreDevice.IsActive 
                              || guiDevice.SupportedConnectionPreferences != coreDevice.SupportedConnectionPreferences 
                              || guiDevice.PreferredConnection != coreDevice.PreferredConnection 
                              || guiDevice.DeviceIsGreyedOut != coreDevice.DeviceIsGreyedOut 
                              || guiDevice.DeviceType != coreDevice.DeviceType 
                              || guiDevice.DeviceHasSettings != coreDevice.DeviceHasSettings 
                              || guiDevice.DeviceIsEnabled != coreDevice.DeviceIsEnabled 
                              || guiDevice.SoftwareEnablingOrDisablingDeviceIsAllowed != coreDevice.SoftwareEnablingOrDisablingDeviceIsAllowed;

            if (updateIsNeeded)
            {
                var oldContent = guiDevice.ToString();
                guiDevice.Update(coreDevice);
                var newContent = guiDevice.ToString();
                this.logger.Log(TraceLevel.Info, "UpdateGuiMobileDeviceFromCore: {0} -> {1}", oldContent, newContent);
            }

            return updateIsNeeded;
        }

        /// <summary>
        /// Enables or disables the mobile device.
        /// </summary>
        /// <param name="mobileDevice">The mobile device.</param>
        /// <param name="enable">if set to <c>true</c> enable device, i.e. power the device up in non-greyed-out mode. If set to <c>false</c> disable device,
        /// i.e. power the device down into greyed-out mode.</param>
        private void EnableDisableMobileDevice(GuiMobileDevice mobileDevice, bool enable)
        {
            this.deviceManager.EnableDisableMobileDevice(mobileDevice, enable);
        }

        #region get RAT preferences related

        /// <summary>
        /// search the supported and selected rat preferences and the corresponding radio button index
        /// based on some checks and conversion rules
        /// </summary>
        /// <param name="deviceId">id of the device</param>
        /// <param name="supportedRatPreferences">output - supported rat preferences</param>
        /// <param name="selectedRatPreference">output - selected rat preference</param>
        private void GetSelectedAndSupportedRatPreferences(
            Guid deviceId,
            out PreferredWanConnection supportedRatPreferences,
            out PreferredWanConnection selectedRatPreference)
        {
            supportedRatPreferences = PreferredWanConnection.NotSupported;
            selectedRatPreference = PreferredWanConnection.NotSupported;

            if (this.mobileDeviceForDeviceSettings != null)
            {
                supportedRatPreferences = this.mobileDeviceForDeviceSettings.SupportedConnectionPreferences;
                selectedRatPreference = this.mobileDeviceForDeviceSettings.PreferredConnection;
            }

            // mask supported values because Core can also provide non-supported values
            supportedRatPreferences &= EightAllowedValues;

            /* check device special case: if the device supports DEFAULT
             * then supported values shall be reset to NONE */
            if (supportedRatPreferences == PreferredWanConnection.Default)
            {
                logger.Log(
                    TraceLevel.Info,
                    "{0}: supported values are reset from Default to 0x00.",
                    "Model.GetSelectedAndSupportedRatPreferences");
                supportedRatPreferences = PreferredWanConnection.NotSupported;
            }

            /* check device special case: if the device supports neither of the 8 allowed 
             * rat preference values then selected value shall be reset to NONE */
            if (supportedRatPreferences == PreferredWanConnection.NotSupported)
            {
                selectedRatPreference = PreferredWanConnection.NotSupported;
                return;
            }

            /* Search for selected preference values which are not allowed. 
             * If such value is found then reset it to NONE in order to be converted to a supported value.
             */
            switch (selectedRatPreference)
            {
                case PreferredWanConnection.Default:
                case PreferredWanConnection.GPRSonly:
                case PreferredWanConnection.G3only:
                case PreferredWanConnection.GPRSpreferred:
                case PreferredWanConnection.G3preferred:
                case PreferredWanConnection.G4only:
                case PreferredWanConnection.G4G3only:
                case PreferredWanConnection.G4preferred:
                    break;
                default:
                    logger.Log(
                        TraceLevel.Info,
                        "{0}: selected value ({1}) is not supported and is reset to 0x00.",
                        "Model.GetSelectedAndSupportedRatPreferences",
                        selectedRatPreference.ToString());
                    selectedRatPreference = PreferredWanConnection.NotSupported;
                    break;
            }

            // check different cases
            var selectedIsNone = (selectedRatPreference == PreferredWanConnection.NotSupported);
            var selectedIsDefault = (selectedRatPreference == PreferredWanConnection.Default);
            var defaultIsSupported = this.IsSupported(PreferredWanConnection.Default, supportedRatPreferences);
            var defaultIsSelectedOrSupported = selectedIsDefault || defaultIsSupported;

            // This path applies only when the selection is a concrete value and DEFAULT is neither
            // selected nor supported. An unsupported selection is then marked as none, so it falls
            // through to the best supported value.
            if (!selectedIsNone && !defaultIsSelectedOrSupported)
            {
                var selectedIsSupported = this.IsSupported(selectedRatPreference, supportedRatPreferences);

                if (selectedIsSupported)
                {
                    // nothing should be done then
                    return;
                }

                /* Selected preference value is not NONE, it is not DEFAULT and it is not supported.
                 *  -> convert it to a supported value.
                 */
                selectedIsNone = true;
            }

            PreferredWanConnection defaultEquivalent;
            PreferredWanConnection bestSupportedPreference;
            bool defaultEquivalentIsSupported;

            this.FindDefaultEquivalentAndBestSupportedPreference(
                    supportedRatPreferences,
                    out defaultEquivalent,
                    out bestSupportedPreference,
                    out defaultEquivalentIsSupported);

            // When DEFAULT is supported, its bit is replaced in the supported set by the concrete
            // default equivalent. This keeps the window from ever offering DEFAULT itself.
            if (defaultIsSelectedOrSupported)
            {
                if (selectedIsDefault)
                {
                    /* Selected preference value is DEFAULT -> convert it to the DEFAULT value of the supportes set
                     * which is best corresponding according to the specified priority list.
                     */
                    logger.Log(
                        TraceLevel.Info,
                        "{0}: selected value Default is converted to {1}.",
                        "Model.GetSelectedAndSupportedRatPreferences",
                        defaultEquivalent.ToString());
                    selectedRatPreference = defaultEquivalent;
                }

                if (defaultIsSupported)
                {
                    /* The value DEFAULT is supported. It is removed from the supported values
                     * and represented by its equivalent.
                     */
                    supportedRatPreferences &= InvertedDefault;

                    if (defaultEquivalentIsSupported)
                    {
                        // nothing should be done then
                        logger.Log(
                            TraceLevel.Info,
                            "{0}: supported value Default is merged into {1}.",
                            "Model.GetSelectedAndSupportedRatPreferences",
                            defaultEquivalent.ToString());
                    }
                    else
                    {
                        // the Default value shall be replaced by its equivalent on supported values
                        supportedRatPreferences |= defaultEquivalent;
                        logger.Log(
                            TraceLevel.Info,
                            "{0}: supported value Default is replaced with new value {1}.",
                            "Model.GetSelectedAndSupportedRatPreferences",
                            defaultEquivalent.ToString());
                    }
                }
            }

            // This also covers a DEFAULT selection that was already converted above. That value is
            // no longer NONE, so it is left alone here.
            if (selectedIsNone)
            {
                // the new selected value shall be the DEFAULT equivalent of the best supported preference
                logger.Log(
                    TraceLevel.Info,
                    "{0}: selected value ({1}) is not supported and is converted to {2}.",
                    "Model.GetSelectedAndSupportedRatPreferences",
                    selectedRatPreference.ToString(),
                    bestSupportedPreference.ToString());
                selectedRatPreference = bestSupportedPreference;
            }
        }

        /// <summary>
        /// Picks the device's default equivalent and its best supported value, trying 4G first,
        /// then 3G/2.5G, then GPRS. For example, with SingleCarrier and DualCarrier supported but
        /// not TripleCarrier, the default equivalent is TripleCarrier, the best supported value is
        /// DualCarrier, and defaultEquivalentIsSupported is false. If neither GPRS nor any higher
        /// group is supported, the best value falls back to the remaining allowed bit (0x10).
        /// </summary>
        private void FindDefaultEquivalentAndBestSupportedPreference(
            PreferredWanConnection supportedRatPreferences,
            out PreferredWanConnection defaultEquivalent, 
            out PreferredWanConnection bestSupportedPreference,
            out bool defaultEquivalentIsSupported)
        {
            defaultEquivalentIsSupported = true;
            // The three 4G carrier values are tested with a bitwise AND, so this is true if any one of its
            // bits is present in the supported set.
            var all4GCarriersIsSupported = this.IsSupported((PreferredWanConnection.G4only | PreferredWanConnection.G4G3only | PreferredWanConnection.G4preferred), supportedRatPreferences);

            if (all4GCarriersIsSupported)
            {
                defaultEquivalent = PreferredWanConnection.G4preferred;
                bestSupportedPreference = PreferredWanConnection.G4preferred;
                // The same variable is reused here to ask whether TripleCarrier itself is
                // supported.
                all4GCarriersIsSupported = this.IsSupported(bestSupportedPreference, supportedRatPreferences);

                if (!all4GCarriersIsSupported)
                {
                    defaultEquivalentIsSupported = false;
                    bestSupportedPreference = PreferredWanConnection.G4G3only;
                    all4GCarriersIsSupported = this.IsSupported(bestSupportedPreference, supportedRatPreferences);

                    if (!all4GCarriersIsSupported)
                    {
                        bestSupportedPreference = PreferredWanConnection.G4only;
                    }
                }

                return;
            }

            // This is true if either UMTS or TWO_POINT_FIVE is supported.
            var wcmUmtsIsSupported = this.IsSupported(
                PreferredWanConnection.GPRSpreferred | PreferredWanConnection.G3only,
                supportedRatPreferences);

            if (wcmUmtsIsSupported)
            {
                defaultEquivalent = PreferredWanConnection.GPRSpreferred;
                bestSupportedPreference = PreferredWanConnection.GPRSpreferred;
                wcmUmtsIsSupported = this.IsSupported(bestSupportedPreference, supportedRatPreferences);

                if (!wcmUmtsIsSupported)
                {
                    defaultEquivalentIsSupported = false;
                    bestSupportedPreference = PreferredWanConnection.G3only;
                }

                return;
            }

            defaultEquivalent = PreferredWanConnection.GPRSonly;
            bestSupportedPreference = PreferredWanConnection.GPRSonly;
            var wcmGprsIsSupported = this.IsSupported(bestSupportedPreference, supportedRatPreferences);

            if (!wcmGprsIsSupported)
            {
                defaultEquivalentIsSupported = false;
                bestSupportedPreference = PreferredWanConnection.G3preferred;
            }
        }

        /// <summary>
        /// Returns true when any bit of currentValue is in supportedValues, not only when all of
        /// them are. This matters for the multi-bit masks passed above.
        /// </summary>
        private bool IsSupported(PreferredWanConnection currentValue, PreferredWanConnection supportedValues)
        {
            return ((supportedValues & currentValue) != 0);
        }

        #endregion

        /// <summary>Determines whether SIM from currently selected device is current and is not lock probably.</summary>
        /// <returns>whether SIM from currently selected device is current and is not lock probably.</returns>
        private bool GetSimIsCurrent()
        {
            // True only for the settings device when it is current and active and a SIM exists
            // whose security state is known. Outside an open settings window this is always false.
            if (this.mobileDeviceForDeviceSettings == null || !this.mobileDeviceForDeviceSettings.IsCurrent || !this.mobileDeviceForDeviceSettings.IsActive)
            {
                return false;
            }

            var simInfo = this.mobileCore.CurrentSimInfo;

            if (simInfo == null)
            {
                // no SIM card in device
                return false;
            }

            return !simInfo.SecurityIsUnknown;
        }

        private void ResetImsiOptions()
        {
            this.isI13yRoaming = false;
            this.imsiSwitchToolVisible = false;
            this.imsiOptions = ImsiSwitchOptions.None;
        }

        private void InvokeImsiSwitchToolShouldBeUpdated()
        {
            var myHandler = this.ImsiSwitchToolShouldBeUpdated;

            if (myHandler == null)
            {
                return;
            }

            myHandler();
        }

        private void SetImsiOptions()
        {
            // Copies the latest core roaming state into the options the GUI reads.
            // ResetImsiOptions clears them instead.
            this.isI13yRoaming = currentIsI13yRoaming;
            this.imsiSwitchToolVisible = this.currentIsInternationRoamingSupported;
            this.imsiOptions = this.currentImsiOptions;
        }

        private void InvokeGuiPollingShouldBeChanged(bool pollingShouldBeStarted)
        {
            var myHandler = this.GuiPollingShouldBeChanged;

            if (myHandler == null)
            {
                return;
            }

            myHandler(pollingShouldBeStarted);
        }

        /// <summary>
        /// Called when locking is updated in service manager.
        /// The GetLocking event sent when the network has been chosen in GUI
        /// and the application goes to GUI main polling state.
        /// </summary>
        private void OnLockingIsUpdatedInServiceManager()
        {
            if (this.GetLocking != null)
            {
                this.GetLocking();
            }
        }

        /// <summary>
        /// Called when the core infrastructure has some changes in mobile connection values.
        /// </summary>
        /// <param name="change">the change identifier </param>
        private void OnInfoChanged(L2MobileCoreChange change)
        {
            try
            {
                // Only RAT preference or supported-RAT changes matter here. All other core changes
                // are ignored.
                var ratPreferencesHasChanged = ((change & L2MobileCoreChange.RatPreferencesChanged) != 0);
                var supportedRatsHaveChanged = ((change & L2MobileCoreChange.RatPreferencesChanged) != 0);
                
                if (!ratPreferencesHasChanged && !supportedRatsHaveChanged)
                {
                    return;
                }

                var traceLevel = TraceLevel.Verbose;

                this.logger.Log(traceLevel, "{0}: change={1}", "Device.Model.OnInfoChanged", change.ToString());
                
                if (ratPreferencesHasChanged || supportedRatsHaveChanged)
                {
                    this.OnRatPreferencesChanged();
                }
            }
            catch (Exception e)
            {
                this.logger.Log(TraceLevel.Error, e);
            }
        }
        
        /// <summary>
        /// Called when PIN options are changed in PinPuk logic module.
        /// </summary>
        private void OnPinOptionsShouldBeUpdated()
        {
            try
            {
                var threadCommand = new SendOrPostCallback(
                       delegate
                           {
                               try
                               {
                                   // Uses the settings device Id. Outside an open window this is
                                   // Guid.Empty.
                                   var pinOptions = this.mobileCore.GetPinOptions(this.mobileDeviceIdForDeviceSettings);
                                   this.logger.Log(TraceLevel.Info, "{0}: updating GUI", "DeviceModel.OnPinOptionsChanged");
                                   this.secondaryWindows.UpdateDeviceSettingsPinOptions(pinOptions);
                               }
                               catch (Exception e)
                               {
                                   this.logger.Log(TraceLevel.Error, e);
                               }
                           });

                this.synchronization.Post(threadCommand);
            }
            catch (Exception e)
            {
                this.logger.Log(TraceLevel.Error, e);
            }
        }

        /// <summary>
        /// Called when the "current rat preference" is changed in device settings window.
        /// </summary>
        /// <param name="ratPreference">new rat preference which was selected in GUI</param>
        private void OnDeviceSettingsCurrentRatPreferenceShouldBeChanged(PreferredWanConnection ratPreference)
        {
            var mobileDevice = this.mobileDeviceForDeviceSettings;

            if (mobileDevice == null)
            {
                return;
            }

            // The core is called only on a real change. The GUI copy is updated first, so a
            // repeated event becomes a no-op.
            if (mobileDevice.PreferredConnection == ratPreference)
            {
                return;
            }

            mobileDevice.SetPreferredConnection(ratPreference);

            this.mobileCore.SetCurrentRatPreference(mobileDevice.Id, ratPreference);
        }

        /// <summary>
        /// Called when the PIN change is requested from device settings window.
        /// </summary>
        private void OnDeviceSettingsPinShouldBeChanged()
        {
            this.pinPukLogic.ChangePin(this.mobileDeviceIdForDeviceSettings);
        }

        /// <summary>
        /// Called when the PIN request toggling is requested from device settings window.
        /// </summary>
        /// <param name="pinShouldBeEnabled">it is TRUE if the user requested the PIN to be enabled,
        /// and it is FALSE if the user requested the PIN to be disabled</param>
        private void OnDeviceSettingsPinRequestShouldBeToggled(bool pinShouldBeEnabled)
        {
            this.pinPukLogic.TogglePinRequest(this.mobileDeviceIdForDeviceSettings, pinShouldBeEnabled);
        }

        /// <summary>
        /// Called when the PIN save request is set in device settings window.
        /// </summary>
        /// <param name="arguments">save request arguments</param>
        private void OnDeviceSettingsSavePinOptionShouldBeSet(ISetSavePinOptionArguments arguments)
        {
            this.mobileCore.SetSavePinOption(this.mobileDeviceIdForDeviceSettings, arguments.PinShouldBeSaved);
            var pinOptions = this.mobileCore.GetPinOptions(this.mobileDeviceIdForDeviceSettings);
            arguments.Result.PinOptions = pinOptions;
        }

        /// <summary>
        /// Called when the "Enable this device after program start" request is set in device settings window.
        /// </summary>
        /// <param name="deviceShouldBeEnabledAfterStart">it TRUE if the device shall be immediately powered up after program start</param>
        private void OnDeviceSettingsEnableAfterStartOptionShouldBeSet(bool deviceShouldBeEnabledAfterStart)
        {
            this.mobileCore.SetEnableOnStartOption(this.mobileDeviceIdForDeviceSettings, deviceShouldBeEnabledAfterStart);
        }

        /// <summary>
        /// Called when the "Disable this device before program exit" request is set in device settings window.
        /// </summary>
        /// <param name="deviceShouldBeDisabledBeforeExit">it TRUE if the device shall be immediately powered down before program exit</param>
        private void OnDeviceSettingsDisableBeforeExitOptionShouldBeSet(bool deviceShouldBeDisabledBeforeExit)
        {
            this.mobileCore.SetDisableOnExitOption(this.mobileDeviceIdForDeviceSettings, deviceShouldBeDisabledBeforeExit);
        }
        
        /// <summary>
        /// Called when the first attempt of automatic network registration is timed out.
        /// </summary>
        private void OnAutoNetworkSearchTimeout()
        {
            try
            {
                var threadCommand = new SendOrPostCallback(
                    delegate
                    {
                        try
                        {
                            var arguments = this.AskWarningMessageInGuiThread(
                                Strings.SelectNetworkManually,
                                Strings.ButtonSelect);

                            // The user may choose manual selection. In either case, querying is
                            // stopped after the dialog.
                            if (arguments)
                            {
                                this.ViewAvailableMobile();
                            }

                            this.mobileCore.StopQueryingAvailableNetworks();
                        }
                        catch (Exception e)
                        {
                            this.logger.Log(TraceLevel.Error, e);
                        }
                    });

                // send to another thread to not block current context
                this.synchronization.Post(threadCommand, false);
            }
            catch (Exception e)
            {
                this.logger.Log(TraceLevel.Error, e);
            }
        }

        /// <summary>
        /// Called when Core infrastructure indicates changes of rat preferences.
        /// </summary>
        private void OnRatPreferencesChanged()
        {
            try
            {
                var threadCommand = new SendOrPostCallback(
                    delegate
                    {
                        try
                        {
                            PreferredWanConnection supportedRatPreferences;
                            PreferredWanConnection ratPreference;

                            // This handler runs on every core change, so outside the settings
                            // window the device fields are empty and NONE values are sent.
                            this.GetSelectedAndSupportedRatPreferences(
                                    this.mobileDeviceIdForDeviceSettings,
                                    out supportedRatPreferences,
                                    out ratPreference);
                            var ratPreferenceIsEditable = this.mobileCore.IsSettingCurrentRatPreferenceAllowed(
                                    this.mobileDeviceIdForDeviceSettings);

                            this.logger.Log(TraceLevel.Info, "{0}: updating GUI", "DeviceModel.OnRatPreferencesChanged");
                            this.secondaryWindows.UpdateDeviceSettingsRatPreferences(
                                supportedRatPreferences,
                                ratPreference,
                                ratPreferenceIsEditable);
                        }
                        catch (Exception e)
                        {
                            this.logger.Log(TraceLevel.Error, e);
                        }
                    });

                this.synchronization.Post(threadCommand);
            }
            catch (Exception e)
            {
                this.logger.Log(TraceLevel.Error, e);
            }
        }

        /// <summary>
        /// Called when some ultra card option is updated in ultra card module.
        /// </summary>
        private void OnUltraCardOptionsUpdated()
        {
            var threadCommand = new SendOrPostCallback(
                delegate
                    {
                        try
                        {
                            var ultraCardToolIsVisible = this.ultraCardModel.UltraCardToolVisible;
                            var ultraCardSimIsConfiguredAsMaster = this.ultraCardModel.ConfiguredAsSmsUltraCard;
                            var ultraCardSimNotificationIsNeeded = this.ultraCardModel.ShowUltraCardNotification;
                            var ultraCardSimIsPresent = this.ultraCardModel.IsUltraCardPresent;
                            var simIsCurrent = this.GetSimIsCurrent();

                            this.secondaryWindows.UpdateDeviceSettingsUltraCardOptions(
                                ultraCardToolIsVisible,
                                ultraCardSimIsConfiguredAsMaster,
                                ultraCardSimNotificationIsNeeded,
                                ultraCardSimIsPresent,
                                simIsCurrent);
                        }
                        catch (Exception e)
                        {
                            this.logger.Log(TraceLevel.Error, e);
                        }
                    });

            this.synchronization.Post(threadCommand);
        }

        /// <summary>
        /// Sets and resets the "isWorkingOnDevice" flag.
        /// </summary>
        /// <param name="value"> if set to <c>true</c> set the flag.</param>
        private void SetIsWorkingOnDevice(bool value)
        {
            // Only a real transition does anything. Going to false stops ultra card resolving.
            if (this.isWorkingOnDevice != value)
            {
                this.isWorkingOnDevice = value;

                if (!this.isWorkingOnDevice)
                {
                    this.ultraCardModel.StopResolving();
                }
            }
        }

        private void DisplayInformationMessageInGuiThread(String message)
        {
            var arguments = new DisplayMessageArguments(MessageType.OneOptionButton);

            arguments.MessageBoxCaption = this.coreGuiSeparation.OpcoProfileDisplayApplicationName;
            arguments.MessageBoxText = message;
            arguments.Icon = MessageBoxIcon.Information;
            arguments.TopMost = false;
            arguments.OptionButton1Text = Strings.ButtonOK;

            this.commonDialogs.DisplayMessage(arguments);
        }

        private bool AskWarningMessageInGuiThread(String message, String buttonText)
        {
            var arguments = new DisplayMessageArguments(MessageType.OneOptionButton);

            arguments.MessageBoxCaption = this.coreGuiSeparation.OpcoProfileDisplayApplicationName;
            arguments.MessageBoxText = message;
            arguments.Icon = MessageBoxIcon.Warning;
            // The warning is TopMost so that it appears even when it is raised from a background
            // timeout.
            arguments.TopMost = true;
            arguments.OptionButton1Text = buttonText;
            arguments.CancelButtonText = Strings.ButtonCancel;
          
            this.commonDialogs.DisplayMessage(arguments);

            var option1IsChosen = arguments.Option1IsChosen;

            return option1IsChosen;
        }

        #endregion

        #region Variable declarations without accessors

        #region Rat preference select comboBox specific

        /// <summary>
        /// This mask is used for removing the DEFAULT value from supported preference values.
        /// </summary>
        private const PreferredWanConnection InvertedDefault = PreferredWanConnection.NotSupported - 2; // = 1111 1111 1111 1110

        /// <summary>
        /// This mask is used for making sure that supported preference values do not contain any value,
        /// which is not one of the 8 allowed data values for the 4G application
        /// (the core's bits in ascending order: Default, GPRS, 2.5G, UMTS, LTE, single, dual, triple carrier).
        /// </summary>
        private const PreferredWanConnection EightAllowedValues = PreferredWanConnection.Default
                                                                | PreferredWanConnection.GPRSonly
                                                                | PreferredWanConnection.G3only
                                                                | PreferredWanConnection.GPRSpreferred
                                                                | PreferredWanConnection.G3preferred
                                                                | PreferredWanConnection.G4only
                                                                | PreferredWanConnection.G4G3only
                                                                | PreferredWanConnection.G4preferred; // = 0000 0111 0001 1111

        #endregion

        #region Rat preference generic

        private PreferredWanConnection preferenceBeforeQueryNetworks;

        #endregion

        #region Query Available Mobiles Related

        private bool showAvailableNetworks;

        #endregion

        #region Invoked by GUI (through injected pointers)

        private bool mobileDeviceSettingsAreOpened;

        #endregion

        private ImsiSwitchOptions imsiOptions;

        private bool isI13yRoaming;

        private bool isWorkingOnDevice;

        private GuiMobileDevice mobileDeviceForDeviceSettings;

        private Guid mobileDeviceIdForDeviceSettings;

        #endregion
    }
}
