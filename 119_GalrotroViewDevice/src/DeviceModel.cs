/*
 * Backs a device-management view for mobile broadband, dial-up and Wi-Fi devices, and talks to the
 * mobile core, the device manager and the WLAN manager through services taken from the instance
 * provider. The mobile device list is cached and reordered in place by Move, and the new order is
 * pushed to the core by UpdateMobileSequence. The selected device controls the
 * international-roaming (IMSI) state and the resolving in the ultra card model. Changing the PIN
 * and toggling the PIN request raise events whose handlers are expected to show a dialog and fill
 * in the result synchronously. The core then reports completion on its own callbacks, which are
 * marshalled to the UI thread before any message box is shown. The DeviceManager setter has to be
 * called before most members work, because they call deviceManager directly.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;
using Galrotro.Base.Contracts;
using Galrotro.CommonDialogs;
using Galrotro.Contracts.Adapter;
using Galrotro.Contracts.Common;
using Galrotro.Contracts.Model;
using Galrotro.Core.Contracts;
using Galrotro.Data;
using Galrotro.DataAccessor;
using Galrotro.LogEngine;
using Galrotro.Platform;
using Galrotro.Platform.OPCO;
using Galrotro.Resources;
using Galrotro.View.SecondaryWindows;

namespace Galrotro.View.Device
{
    /// <summary>
    /// Implements ordering of devices for the priority UI (IMoveable) as well as the device model
    /// contract; only mobile devices take part in the ordering, since ListForDevice always returns
    /// MobileDevices.
    /// </summary>
    sealed class DeviceModel : IMoveable<IGuiDevice>, IDeviceModel
    {
        /// <summary>
        /// Mask with every bit set except Default; ANDing with it clears only the Default flag from
        /// a set of supported preferences.
        /// </summary>
        private const PreferredWanConnection InvertedDefault = ~PreferredWanConnection.Default;
        /// <summary>
        /// Mask of the known RAT preference bits; ANDing a device's supported value with it drops
        /// any other bits before validation.
        /// </summary>
        private const PreferredWanConnection EightAllowedValues = PreferredWanConnection.Default | PreferredWanConnection.M2000 | PreferredWanConnection.MUMTS | PreferredWanConnection.Card2xor3G | PreferredWanConnection.Card2xor3Gandor2000 | PreferredWanConnection.Card2xand3G | PreferredWanConnection.CardPCMCIA | PreferredWanConnection.MGPRS | PreferredWanConnection.LTE;
        private readonly Logger logger;
        /// <summary>
        /// Cached mobile device list. It is filled lazily by MobileDevices and refreshed by
        /// UpdateWanDevices, and Move edits this same list in place.
        /// </summary>
        private IEnumerable<IGuiDevice> wwanDevices;
        private IGuiDevice selectedDevice;
        private readonly IL2WlanManager wlanManager;
        /// <summary>
        /// Set by Move and cleared once UpdateMobileSequence has sent the order to the core; while
        /// it is true GetWwanDeviceListFromCore refuses to replace the cached list, so an unsent
        /// order is not overwritten.
        /// </summary>
        private bool sequenceChanged;
        private bool isWorkingOnDevice;
        private bool imsiSwitchToolVisible;
        /// <summary>
        /// Staged roaming state from the last SetRoamI13YData callback; SetImsiOptions copies it
        /// into the public properties, and ResetImsiOptions clears only the public side, so the
        /// staged values survive a change of selection.
        /// </summary>
        private bool currentIsInternationRoamingSupported;
        private bool currentIsI13yRoaming;
        private ImsiSwitchOptions currentImsiOptions;
        
        private readonly IUltraCardModel ultraCardModel;

        private readonly IUserDialogsModel userDialogsModel;

        private readonly IGuiVisible imsiToolVisible;

        private readonly IGuiVisible ratToolVisible;
        private readonly ICoreInstanceProvider coreInstanceProvider;

        private IDeviceManager deviceManager;

        private readonly IL2MobileCore mobileCore;

        private readonly IUiSynchronizationProvider uiSynchronizationProvider;
        private readonly IProgressbarAdapter progressbarAdapter;
        /// <summary>
        /// Device id of the last PIN change. ChangePinResponse uses it to retry, and OnInfoChanged
        /// uses it to decide whether an open change-PIN dialog must be aborted.
        /// </summary>
        private Guid lastDeviceIdForChangingPin;
        private Guid lastDeviceIdForTogglingPin;
        /// <summary>
        /// Set only by the public RequestPin, and consumed once by OnTogglePinRequiredFinished,
        /// which then raises DevicePropertyChanged.
        /// </summary>
        private bool notifyAboutFinishedPinToggling;

        public event MisaliaAction DevicePropertyChanged;
        public event MisaliaAction DeviceListUpdated;
        public event MisaliaAction GetLocking;

        /// <summary>
        /// Resolves the required services, subscribes to the mobile core's PIN and info callbacks,
        /// and puts the selection and the IMSI state into their empty defaults.
        /// </summary>
        public DeviceModel(ICoreInstanceProvider coreInstanceProvider, IUserDialogsModel userDialogsModel, IProgressbarAdapter progressbarAdapter)
        {
            this.logger = LoggerProvider.GetKnownLogger(KnownLoggerType.GuiDeviceView);
            this.coreInstanceProvider = coreInstanceProvider;
            this.ultraCardModel = coreInstanceProvider.GetInstanceOf<IUltraCardModel>();
            var guiVisibles = coreInstanceProvider.GetInstanceOf<IGuiVisibles>();
            this.wlanManager = coreInstanceProvider.GetInstanceOf<IL2WlanManager>();
            var guiWifi = coreInstanceProvider.GetInstanceOf<IL2GlobalWifi>();
            // Global Wi-Fi counts as allowed only when the service exists and reports that it is
            // allowed.
            IsGlobalWiFiAllowed = guiWifi != null && guiWifi.IsAllowed();
            mobileCore = coreInstanceProvider.GetInstanceOf<IL2MobileCore>();
            this.mobileCore.ChangingPinFinished += OnChangingPinFinished;
            this.mobileCore.TogglingPinRequestFinished += OnTogglingPinRequestFinished;
            this.mobileCore.InfoChanged += OnInfoChanged;
            uiSynchronizationProvider = coreInstanceProvider.GetInstanceOf<IUiSynchronizationProvider>();
            this.progressbarAdapter = progressbarAdapter;
            lastDeviceIdForChangingPin = Guid.Empty;
            lastDeviceIdForTogglingPin = Guid.Empty;
            notifyAboutFinishedPinToggling = false;

            // Visibility settings are looked up by name; these two decide whether the IMSI and RAT
            // tools may be shown at all.
            imsiToolVisible = guiVisibles["ImsiTool"];
            ratToolVisible = guiVisibles["DeviceRadioAccessTechnologyTool"];
            this.userDialogsModel = userDialogsModel;

            // Goes through the setter: the IMSI state is reset, resolving is stopped, and
            // DevicePropertyChanged fires (no handlers can be attached yet).
            SelectedDevice = null;
            sequenceChanged = false;
            // isWorkingOnDevice is already false, so the setter does not call SaveChanges here;
            // deviceManager is also still null, so nothing is forwarded.
            IsWorkingOnDevice = false;

            ResetImsiOptions();
        }

        /// <summary>
        /// True when the profile has no Support ribbon tab setting or that tab is visible.
        /// </summary>
        public bool IsFunctionEnabled 
        { 
            get 
            {
                RibbonTabSetting ribbonSetting = ((CommonGuiSettings)OpcoSettings.Profile.Misc).RibbonSettings[L0RibbonTabType.Support];
                return ribbonSetting == null || ribbonSetting.Visible;
            } 
        }

        public event EventHandler<PriorizationChangedEventArgs<IGuiDevice>> Moved;

        /// <summary>
        /// Moves a mobile device one step up or down, sends the new order to the core and raises
        /// Moved with the new index. Every rejected case is only logged.
        /// </summary>
        public void Move(PriorizationDirection direction, IGuiDevice device)
        {
            if (device == null)
            {
                logger.Log(TraceLevel.Warning, "DEV Cannot move, no device!");
                return;
            }

            IList<IGuiDevice> deviceList = ListForDevice(device);

            // With a single device there is nowhere to move it. A device that is not in the list
            // is rejected below.
            if (deviceList == null || deviceList.Count == 1)
            {
                logger.Log(TraceLevel.Warning, "DEV Cannot move, device not in any list or only one device exists!");
                return;
            }
            
            logger.Log(TraceLevel.Verbose, "Trying to move device ... {0}", device);

            // Example with three devices: the device at index 0 moved Up gives newIndex -1 and is
            // rejected; the device at index 1 moved Down gives newIndex 2, so it is removed and
            // reinserted at the end.
            int index = deviceList.IndexOf(device);
            int newIndex = (direction == PriorizationDirection.Up) ? index - 1 : index + 1;
            if (index < 0 || newIndex < 0 || newIndex >= deviceList.Count)
            {
                logger.Log(TraceLevel.Warning, "DEV Moving out of bounds!");
                return;
            }

            // Removing before inserting keeps newIndex valid, because the list briefly has one
            // entry fewer.
            deviceList.RemoveAt(index);
            deviceList.Insert(newIndex, device);
            // Marks the order as unsent so that a device list refresh cannot replace it before
            // UpdateMobileSequence runs.
            sequenceChanged = true;

            logger.Log(TraceLevel.Verbose, "DEV Device list updated!");

            // Sends the order immediately and clears sequenceChanged again, before listeners hear
            // about the move.
            UpdateMobileSequence();
            OnDeviceMoved(device, direction, newIndex);
        }

        /// <summary>
        /// Calls to this method are removed by the compiler unless DEBUG is defined.
        /// </summary>
        [Conditional("DEBUG")]
        private void DumpDeviceList(IList<IGuiDevice> deviceList)
        {
            int index = 0;

            logger.Log(TraceLevel.Verbose, "DumpDeviceList:");
            foreach (var device in deviceList)
            {
                logger.Log(TraceLevel.Verbose, "{0}. {1}", index++, device);
            }
        }

        public ListPosition PositionOf(IGuiDevice item)
        {
            IList<IGuiDevice> deviceList = ListForDevice(item);
            return PositionOf(deviceList, item);
        }

        /// <summary>
        /// Starts from Middle and ORs in First and/or Last, so a one-item list yields First|Last.
        /// An item missing from an empty list has index -1, which equals Count - 1, so it yields
        /// Last.
        /// </summary>
        public ListPosition PositionOf(IList<IGuiDevice> items, IGuiDevice item)
        {
            ListPosition myPos = ListPosition.Middle;

            if (items.IndexOf(item) == 0)
            {
                myPos |= ListPosition.First;
            }
            if (items.IndexOf(item) == items.Count - 1)
            {
                myPos |= ListPosition.Last;
            }

            return myPos;
        }

        public event MisaliaAction RatPreferencesChanged;

        public bool IsGlobalWiFiAllowed { get; set; }

        /// <summary>
        /// Removing each handler before adding it keeps a single subscription per event when the
        /// same manager is assigned more than once.
        /// </summary>
        public IDeviceManager DeviceManager
        {
            set
            {
                deviceManager = value;
                deviceManager.CheckLocking -= this.CheckLocking;
                deviceManager.CheckLocking += this.CheckLocking;
                deviceManager.UpdateWanDevices -= this.UpdateWanDevices;
                deviceManager.UpdateWanDevices += this.UpdateWanDevices;
                deviceManager.SetRoamI13yData += this.SetRoamI13YData;
                deviceManager.SignalCurrentDeviceChanges -= this.SendSignalUpdateTools;
                deviceManager.SignalCurrentDeviceChanges += this.SendSignalUpdateTools;
            }
            
        }
        
        /// <summary>
        /// Builds a fresh list of new Device wrappers from the WLAN manager's known device names on
        /// each read, and returns null when there is no WLAN manager.
        /// </summary>
        public IEnumerable<IGuiDevice> WiFiDevices
        {
            get
            {
                if (wlanManager == null)
                {
                    return null;
                }

                List<string> devices = new List<string>();
                int count;
                wlanManager.GetKnownDevices(devices, out count);

                var resultList = new List<IGuiDevice>(devices.Count);
                foreach (string device in devices)
                {
                    resultList.Add(new Device(DeviceType.Wifi, device));
                }
                return resultList;
            }
        }

        /// <summary>
        /// Wraps the device manager's RAS device names in new Device objects on each read, and
        /// returns null when the manager has none.
        /// </summary>
        public IEnumerable<IGuiDevice> DialUpDevices
        {
            get 
            {
                if (deviceManager.RasDevices == null)
                {
                    return null;
                }

                List<IGuiDevice> resultList = new List<IGuiDevice>();
                foreach (var device in deviceManager.RasDevices)
                {
                    resultList.Add(new Device(DeviceType.RasDevice, device));
                }
                return resultList;
            }
        }

        /// <summary>
        /// Loads lazily on the first read; later reads return the cached list until
        /// UpdateWanDevices refreshes it.
        /// </summary>
        public IEnumerable<IGuiDevice> MobileDevices
        {
            get
            {
                if (wwanDevices == null)
                {
                    GetWwanDeviceListFromCore();
                }
                return wwanDevices;
            }
        }

        /// <summary>
        /// Both the getter and the setter push the flag to the device manager, so it stays in sync
        /// even if the manager was assigned after the flag was set.
        /// </summary>
        public bool IsWorkingOnDevice
        {
            get
            {
                if (deviceManager != null)
                {
                    deviceManager.IsWorkingOnDevice = isWorkingOnDevice;
                }
                return isWorkingOnDevice;
            }
            set
            {
                if (deviceManager != null)
                {
                    deviceManager.IsWorkingOnDevice = value;
                }
                // Only the change from true to false saves pending device changes and stops
                // resolving; setting the same value again does nothing beyond forwarding it.
                if (isWorkingOnDevice != value) 
                {
                    isWorkingOnDevice = value;
                    if (!isWorkingOnDevice)
                    {
                        SaveChanges();
                        ultraCardModel.StopResolving();
                    }
                }
            }            
        }

        /// <summary>
        /// Order matters: each device first writes its own pending settings to the core, and then
        /// the device order is sent if it changed.
        /// </summary>
        public void SaveChanges()
        {
            DoMobileDeviceActions();
            UpdateMobileSequence();
        }

        /// <summary>
        /// Devices that are not IDeviceEntry are skipped; each other device pushes its edited state
        /// with UpdateCore.
        /// </summary>
        private void DoMobileDeviceActions()
        {
            foreach (var device in MobileDevices)
            {
                var mobileDevice = device as IDeviceEntry;
                if (mobileDevice != null)
                {
                    mobileDevice.UpdateCore();
                }
            }
        }

        /// <summary>
        /// No-op unless Move changed the order. The flag is cleared only after the core call
        /// returns, so an exception leaves it set.
        /// </summary>
        private void UpdateMobileSequence()
        {
            if (!sequenceChanged)
            {
                return;
            }

            mobileCore.UpdateMobileSequence(MobileDevices);
            sequenceChanged = false;
        }

        /// <summary>
        /// Handler for the device manager's UpdateWanDevices event: it reloads the cached list,
        /// which may clear the selection, and then raises DeviceListUpdated.
        /// </summary>
        private void UpdateWanDevices()
        {
            GetWwanDeviceListFromCore();
            var deviceListUpdatedDelegate = DeviceListUpdated;
            if (deviceListUpdatedDelegate != null)
            {
                deviceListUpdatedDelegate();
            }
        }

        /// <summary>
        /// The setter runs side effects even when the value is unchanged. Dial-up and Wi-Fi devices
        /// are stored as null, and DevicePropertyChanged is raised in every case.
        /// </summary>
        public IGuiDevice SelectedDevice
        {
            get { return selectedDevice; }
            set 
            {
                selectedDevice = value;
                if (value != null)
                {
                    // Only mobile devices can be selected here; any other device type leaves the
                    // selection empty.
                    if (value.DeviceType == DeviceType.RasDevice || value.DeviceType == DeviceType.Wifi)
                    {
                        selectedDevice = null;
                    }
                }
                // For the current device the staged roaming state is published only when someone
                // listens to ImsiUpdated. Resolving starts either way, and every other selection
                // resets the roaming state and stops resolving.
                if (selectedDevice != null && selectedDevice.IsCurrent)
                {
                    var imsiUpdatedDelegate = ImsiUpdated;
                    if (imsiUpdatedDelegate != null)
                    {
                        SetImsiOptions();
                        logger.Log(TraceLevel.Verbose, "setSelectedDevice: SetImsiOptions");
                    }

                    ultraCardModel.StartResolving();
                }
                else
                {                    
                    ResetImsiOptions();
                    ultraCardModel.StopResolving();
                }
                TriggerDevicePropertyChanged();
            }
        }

        public IL2MobileDevicePowerOptions GetPowerOptions(Guid deviceId)
        {
            return mobileCore.GetPowerOptions(deviceId);
        }

        public bool IsSettingCurrentRatPreferenceAllowed(Guid deviceId)
        {
            return mobileCore.IsSettingCurrentRatPreferenceAllowed(deviceId);
        }

        public void SetEnableOnStartOption(Guid deviceId, bool deviceShouldBeEnabledAfterStart)
        {
            mobileCore.SetEnableOnStartOption(deviceId, deviceShouldBeEnabledAfterStart);
        }

        public void SetDisableOnExitOption(Guid deviceId, bool deviceShouldBeDisabledBeforeExit)
        {
            mobileCore.SetDisableOnExitOption(deviceId, deviceShouldBeDisabledBeforeExit);
        }
                
        /// <summary>
        /// Removing the device in use is refused with a message. Otherwise a modal confirmation
        /// owned by the main form is shown, and the device manager removes the device only on OK.
        /// </summary>
        public void RemoveDevice(IGuiDevice device)
        {
            // Selecting the device first makes a dial-up or Wi-Fi device null here, so the
            // IsCurrent check is made only for a selected device.
            SelectedDevice = device;
            if (selectedDevice != null && selectedDevice.IsCurrent)
            {
                DisplayMessages.DisplayInformationMessage(Strings.CannotRemoveCurrentDevice);
                return;
            }

            // The dialog shows the device's Name, not the selection, so a dial-up or Wi-Fi device
            // can still be removed even though it is never stored as selected.
            frmRemoveDevice removeDevice = new frmRemoveDevice();
            removeDevice.SelectedDevice = device.Name;
            DialogResult result = removeDevice.ShowDialog(userDialogsModel.MainForm);
            if (result == DialogResult.OK)
            {
                deviceManager.BlRemoveDevice(device);
            }
            // The dialog is disposed after it closes.
            removeDevice.Dispose();
        }

        /// <summary>
        /// Enables a disabled MobileDevice or disables an enabled MobileDevice.
        /// </summary>
        /// <param name="enable">The new state of the device.</param>
        public void EnableDisableMobileDevice(IGuiDevice device, bool enable)
        {
            // Non-mobile devices are ignored without any message.
            var mobileDevice = device as IGuiMobileDevice;
            if (mobileDevice == null)
            {
                return;
            }

            deviceManager.EnableDisableMobileDevice(mobileDevice, enable);
        }

        /// <summary>
        /// Reads the selected device's supported and chosen RAT preferences and normalises them:
        /// unknown bits are dropped, Default is replaced by a concrete value, and an unsupported
        /// choice falls back to the best supported one. Without a selected IDeviceEntry both
        /// results are None.
        /// </summary>
        public void GetSelectedAndSupportedRatPreferences(Guid deviceId, out PreferredWanConnection supportedRatPreferences, out PreferredWanConnection selectedRatPreference)
        {
            supportedRatPreferences = PreferredWanConnection.None;
            selectedRatPreference = PreferredWanConnection.None;

            var dev = selectedDevice as IDeviceEntry;
            if (dev != null)
            {
                supportedRatPreferences = dev.SupportedConnectionPreferences;
                selectedRatPreference = dev.PreferredConnection;
            }

            // remove unknown bits
            supportedRatPreferences &= EightAllowedValues;

            // reset invalid supported preferences
            if (supportedRatPreferences == PreferredWanConnection.Default)
            {
                // A device whose only supported value is Default counts as supporting nothing.
                logger.Log(TraceLevel.Info, "{0}: supported values are reset from Default to 0x00.", "Model.GetSelectedAndSupportedRatPreferences");
                supportedRatPreferences = PreferredWanConnection.None;
            }

            // reset invalid selected preferences
            if (supportedRatPreferences == PreferredWanConnection.None)
            {
                // With no supported values the selection is forced to None, and the remaining
                // steps are skipped.
                selectedRatPreference = PreferredWanConnection.None;
                return;
            }
            else
            {
                // Only the single values listed here pass. Any other value, whether a combination
                // of bits or a value not listed such as Card2xor3Gandor2000, becomes None and
                // later falls back to the best supported preference.
                switch (selectedRatPreference)
                {
                    case PreferredWanConnection.Default:
                    case PreferredWanConnection.M2000:
                    case PreferredWanConnection.MUMTS:
                    case PreferredWanConnection.Card2xor3G:
                    case PreferredWanConnection.Card2xand3G:
                    case PreferredWanConnection.CardPCMCIA:
                    case PreferredWanConnection.MGPRS:
                    case PreferredWanConnection.LTE:
                        break;
                    default:
                        logger.Log(TraceLevel.Info, "{0}: selected value ({1}) is not supported and is reset to 0x00.", "Model.GetSelectedAndSupportedRatPreferences", selectedRatPreference.ToString());
                        selectedRatPreference = PreferredWanConnection.None;
                        break;
                }
            }
            
            // These three flags decide the path: a concrete, supported selection returns unchanged
            // below, and every other case goes through
            // FindDefaultEquivalentAndBestSupportedPreference.
            bool selectedIsNone = (selectedRatPreference == PreferredWanConnection.None);

            // If the selected preference is Default, it has to be replaced with the 'real' preference.
            bool selectedIsDefault = (selectedRatPreference == PreferredWanConnection.Default);

            // If Default is supported, then this supported value has to be replaced with the 'real' preference.
            bool isDefaultSupported = IsSupported(PreferredWanConnection.Default, supportedRatPreferences);

            bool defaultHasToBeReplaced = selectedIsDefault || isDefaultSupported;

            // Fast path: nothing involves Default and a value is selected, so the only check left
            // is whether the device supports it.
            if (!selectedIsNone && !defaultHasToBeReplaced)
            {
                bool selectedIsSupported = IsSupported(selectedRatPreference, supportedRatPreferences);
                if (selectedIsSupported)
                {
                    return;
                }
                else
                {
                    // A concrete but unsupported selection is treated like None, so it is replaced
                    // with the best supported preference below.
                    selectedIsNone = true;
                }
            }

            PreferredWanConnection defaultEquivalent;
            PreferredWanConnection bestSupportedPreference;
            bool defaultEquivalentIsSupported;
            // Example: supported = Default|MUMTS|Card2xor3G and selected = Default. The 3G group
            // matches, so the equivalent is Card2xand3G, which is not supported, and the best
            // value is Card2xor3G. The selection becomes Card2xand3G, and the supported set
            // becomes MUMTS|Card2xor3G|Card2xand3G.
            FindDefaultEquivalentAndBestSupportedPreference(supportedRatPreferences, out defaultEquivalent, out bestSupportedPreference, out defaultEquivalentIsSupported);

            if (defaultHasToBeReplaced)
            {
                if (selectedIsDefault)
                {
                    logger.Log(TraceLevel.Info, "{0}: selected value Default is converted to {1}.", "Model.GetSelectedAndSupportedRatPreferences", defaultEquivalent.ToString());
                    selectedRatPreference = defaultEquivalent;
                }

                if (isDefaultSupported)
                {
                    // Default is removed from the supported set. Its equivalent is then either
                    // already present or added, so the UI never shows Default itself.
                    supportedRatPreferences &= InvertedDefault;
                    if (defaultEquivalentIsSupported)
                    {
                        logger.Log(TraceLevel.Info, "{0}: supported value Default is merged into {1}.", "Model.GetSelectedAndSupportedRatPreferences", defaultEquivalent.ToString());
                    }
                    else
                    {
                        supportedRatPreferences |= defaultEquivalent;
                        logger.Log(TraceLevel.Info, "{0}: supported value Default is replaced with new value {1}.", "Model.GetSelectedAndSupportedRatPreferences", defaultEquivalent.ToString());
                    }
                }
            }

            // Example: supported = MGPRS|LTE and selected = M2000. M2000 is not supported, so the
            // selection is marked None here, and the GPRS group gives MGPRS as the best supported
            // value.
            if (selectedIsNone)
            {
                logger.Log(TraceLevel.Info, "{0}: selected value ({1}) is not supported and is converted to {2}.", "Model.GetSelectedAndSupportedRatPreferences", selectedRatPreference.ToString(), bestSupportedPreference.ToString());
                selectedRatPreference = bestSupportedPreference;
            }
        }

        /// <summary>
        /// Checks three groups in priority order: 3G (Card2xand3G, Card2xor3G, MUMTS), then
        /// GPRS/PCMCIA, then LTE. The first group that matches fixes the equivalent of Default and
        /// the best supported value. The equivalent is flagged unsupported when the best value had
        /// to fall back within its group.
        /// </summary>
        private void FindDefaultEquivalentAndBestSupportedPreference(PreferredWanConnection supportedRatPreferences, out PreferredWanConnection defaultEquivalent, out PreferredWanConnection bestSupportedPreference, out bool defaultEquivalentIsSupported)
        {
            defaultEquivalentIsSupported = true;
            bool supported;
            // IsSupported with a combined mask is true if any member bit is supported, so this
            // tests whether the device has anything from the 3G group.
            supported = IsSupported(PreferredWanConnection.Card2xand3G | PreferredWanConnection.Card2xor3G | PreferredWanConnection.MUMTS, supportedRatPreferences);
            if (supported)
            {
                defaultEquivalent = PreferredWanConnection.Card2xand3G;
                bestSupportedPreference = PreferredWanConnection.Card2xand3G;
                supported = IsSupported(bestSupportedPreference, supportedRatPreferences);
                if (!supported)
                {
                    defaultEquivalentIsSupported = false;
                    bestSupportedPreference = PreferredWanConnection.Card2xor3G;
                    supported = IsSupported(bestSupportedPreference, supportedRatPreferences);
                    if (!supported)
                    {
                        bestSupportedPreference = PreferredWanConnection.MUMTS;
                    }
                }

                return;
            }

            // The GPRS group falls back to CardPCMCIA without testing it, because the group test
            // above already showed that one of the two bits is present.
            supported = IsSupported(PreferredWanConnection.MGPRS | PreferredWanConnection.CardPCMCIA, supportedRatPreferences);
            if (supported)
            {
                defaultEquivalent = PreferredWanConnection.MGPRS;
                bestSupportedPreference = PreferredWanConnection.MGPRS;
                supported = IsSupported(bestSupportedPreference, supportedRatPreferences);
                if (!supported)
                {
                    defaultEquivalentIsSupported = false;
                    bestSupportedPreference = PreferredWanConnection.CardPCMCIA;
                }

                return;
            }

            // With neither group present, LTE is the equivalent; when LTE is not supported either,
            // M2000 is returned without checking it against the supported set.
            defaultEquivalent = PreferredWanConnection.LTE;
            bestSupportedPreference = PreferredWanConnection.LTE;
            supported = IsSupported(bestSupportedPreference, supportedRatPreferences);
            if (!supported)
            {
                defaultEquivalentIsSupported = false;
                bestSupportedPreference = PreferredWanConnection.M2000;
            }
        }

        /// <summary>
        /// True when the two masks share at least one bit; with a single flag as currentValue it is
        /// a plain membership test.
        /// </summary>
        private bool IsSupported(PreferredWanConnection currentValue, PreferredWanConnection supportedValues)
        {
            return !((supportedValues & currentValue) == PreferredWanConnection.None);
        }

        private void InvokeRatPreferencesChanged()
        {
            var ratPreferencesChanged = RatPreferencesChanged;
            if (ratPreferencesChanged != null)
            {
                ratPreferencesChanged();
            }
        }

        /// <summary>
        /// Relays the device manager's CheckLocking event to GetLocking subscribers.
        /// </summary>
        private void CheckLocking()
        {
            var getLockingDelegate = GetLocking;
            if (getLockingDelegate != null)
            {
                getLockingDelegate();
            }
        }

        public event MisaliaAction ImsiUpdated;

        public ImsiSwitchOptions ImsiOptions
        {
            get;

            private set;
        }

        /// <summary>
        /// The tool is shown only when the current device supports international roaming and, if a
        /// visibility setting exists, that setting allows it.
        /// </summary>
        public bool ImsiSwitchToolVisible
        {
            get
            {
                var result = imsiSwitchToolVisible;
                if (imsiToolVisible != null)
                {
                    result = result ? imsiToolVisible.VisibleAllowed : result;
                }

                return result;
            }
        }

        public bool IsI13yRoaming
        {
            get;

            private set; 
        }

        /// <summary>
        /// Only the international-roaming option has an effect; it asks the device manager to
        /// switch roaming on or off.
        /// </summary>
        public void ChooseImsiSwitchMode(ImsiSwitchOptions option, bool value)
        {
            if (option == ImsiSwitchOptions.I13yRoaming)
            {
                deviceManager.RoamI13y(value);
            }
        }

        /// <summary>
        /// Callback from the device manager with the connection state and the roaming support type.
        /// It stages the new state and publishes it right away only for a current, selected device
        /// with ImsiUpdated listeners.
        /// </summary>
        private void SetRoamI13YData(State connectionState, ImsiType internationalRoaming)
        {
            logger.Log(TraceLevel.Info, "I13yRoaming: " + internationalRoaming);
            switch (internationalRoaming)
            {
                case ImsiType.I13YEnable:
                case ImsiType.I13YDisable:
                    // I13YEnable maps to the Default option and I13YDisable maps to the
                    // I13yRoaming option; every other type resets to Default with roaming
                    // inactive.
                    this.currentImsiOptions = internationalRoaming == ImsiType.I13YEnable ? ImsiSwitchOptions.Default : ImsiSwitchOptions.I13yRoaming;
                     // Roaming counts as active in any of the listed states, including while
                     // connecting or disconnecting, and is false for other states.
                     this.currentIsI13yRoaming = connectionState == State.Connected || connectionState == State.Oncelon || connectionState == State.Oncloff || connectionState == State.Connecting || connectionState == State.Disconnecting;
                    break;
                default:
                    this.currentImsiOptions = ImsiSwitchOptions.Default;
                    this.currentIsI13yRoaming = false;
                    break;
            }

            // Support is reported for every type except NotSupported, including types that fall
            // into the default branch above.
            this.currentIsInternationRoamingSupported = internationalRoaming != ImsiType.NotSupported;
            
            var imsiUpdated = ImsiUpdated;
            // When this condition fails, the staged values wait until SelectedDevice is set to the
            // current device again.
            if (selectedDevice != null && selectedDevice.IsCurrent && imsiUpdated != null)
            {
                SetImsiOptions();
                imsiUpdated();
            }
        }

        /// <summary>
        /// Copies the staged roaming values into the public properties that the view reads.
        /// </summary>
        public void SetImsiOptions()
        {            
            this.IsI13yRoaming = currentIsI13yRoaming;
            imsiSwitchToolVisible = currentIsInternationRoamingSupported;
            ImsiOptions = currentImsiOptions;            
        }

        /// <summary>
        /// Clears only the public properties; the staged current* fields keep the last values
        /// reported by the device manager.
        /// </summary>
        private void ResetImsiOptions()
        {
            IsI13yRoaming = false;
            imsiSwitchToolVisible = false;
            ImsiOptions = ImsiSwitchOptions.Default;
        }

        /// <summary>
        /// Handler for SignalCurrentDeviceChanges; it refreshes the view only while a mobile device
        /// is selected.
        /// </summary>
        private void SendSignalUpdateTools()
        {
            if (selectedDevice != null) 
            {
                TriggerDevicePropertyChanged();
            }
        }

        /// <summary>
        /// Applies the preference to the selected mobile device only; nothing happens when no
        /// IDeviceEntry is selected.
        /// </summary>
        public void SetCurrentRatPreference(PreferredWanConnection ratPreference)
        {
            var device = selectedDevice as IDeviceEntry;
            if (device == null)
            {
                return;
            }

            device.SetPreferredConnection(ratPreference);
        }

        public void EditRasDevice()
        {
            deviceManager.EditRasDevice();
        }

        private void PinOptionsUpdated()
        {
            TriggerDevicePropertyChanged();
        }

        /// <summary>
        /// True only when the selection is the current device, is an IDeviceEntry and its Status is
        /// Enabled.
        /// </summary>
        public bool SelectedMobileDeviceIsCurrentAndActive
        {
            get
            {
                if (selectedDevice == null || !selectedDevice.IsCurrent)
                {
                    return false;
                }

                var selectedMobileDevice = selectedDevice as IDeviceEntry;
                if (selectedMobileDevice == null || selectedMobileDevice.Status != ActivityMode.Enabled)
                {
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// False when the core has no current SIM; otherwise true for any security setting other
        /// than None.
        /// </summary>
        public bool CurrentSimHasSecurity
        {
            get
            {
                var currentSim = mobileCore.CurrentSim;
                if (currentSim == null)
                {
                    return false;
                }

                SimSecurity simSecurity = currentSim.SimSecurity;
                return !(simSecurity == SimSecurity.None);
            }
        }

        public event MisaliaAction PinOptionsChanged;

        public IL2MobileSimPinOptions GetPinOptions(Guid deviceId)
        {
            return mobileCore.GetPinOptions(deviceId);
        }

        public void SetSavePinOption(Guid deviceId, bool pinShouldBeSaved)
        {
            mobileCore.SetSavePinOption(deviceId, pinShouldBeSaved);
        }

        private void InvokePinOptionsChanged()
        {
            var pinOptionsChangedDelegate = PinOptionsChanged;
            if (pinOptionsChangedDelegate != null)
            {
                pinOptionsChangedDelegate();
            }
        }

        public event Action<IChangePinArguments> ChangePinRequested;
        public event MisaliaAction AbortChangePinRequested;

        /// <summary>
        /// Entry point for changing the PIN. If the core refuses, a warning asks the user to
        /// disconnect first; otherwise the device id is remembered for retries and the dialog is
        /// started.
        /// </summary>
        public void ChangePinCode(Guid deviceId)
        {
            int remainingPinAttempts;
            bool isChangePinAllowed = mobileCore.IsChangingPinAllowed(deviceId, out remainingPinAttempts);
            if (!isChangePinAllowed)
            {
                logger.Log(TraceLevel.Warning, "{0}: The user cannot change the PIN because it is not allowed.", "Model.ChangePinCode");
                DisplayMessages.DisplayWarningMessage(Strings.DisconnBeforeChangePIN);
                return;
            }

            lastDeviceIdForChangingPin = deviceId;
            ChangePin(deviceId, remainingPinAttempts);
        }

        /// <summary>
        /// Raises ChangePinRequested synchronously, so the handler must have shown the dialog and
        /// set arguments.Result before this method continues. Any exception is reported to the user
        /// instead of being thrown.
        /// </summary>
        private void ChangePin(Guid deviceId, int remainingPinAttempts)
        {
            string argument = string.Format("deviceId={0}; remainingPinAttempts={1}", deviceId.ToString(), remainingPinAttempts.ToString());
            using (new Tracer(argument))
            {
                try
                {
                    // The remaining attempt count is passed to the dialog; on a retry it is the
                    // core's updated value.
                    IChangePinArguments arguments = new ChangePinArguments(remainingPinAttempts);

                    // Invoke the delegate which will show the 'change PIN' dialog
                    InvokeChangePinRequested(arguments);

                    ChangedPinEntered(deviceId, arguments.Result);
                }
                catch (Exception e)
                {
                    DisplayMessages.ReportError(e);
                }
            }
        }

        private void InvokeChangePinRequested(IChangePinArguments arguments)
        {
            var changePinRequestedDelegate = ChangePinRequested;
            if (changePinRequestedDelegate != null)
            {
                changePinRequestedDelegate(arguments);
            }
        }

        /// <summary>
        /// A cancelled dialog ends the flow. Otherwise the core starts the change asynchronously,
        /// and the outcome arrives later in OnChangingPinFinished.
        /// </summary>
        private void ChangedPinEntered(Guid deviceId, IChangePinResult result)
        {
            // Check whether even a new PIN was given.
            if (!result.PinGiven)
            {
                logger.Log(TraceLevel.Warning, "{0}: The user has cancelled changing the PIN.", "Model.ChangedPinEntered");
                return;
            }

             logger.Log(TraceLevel.Info, "{0}: The user has started action in core to change PIN.", "Model.ChangedPinEntered");
            mobileCore.ChangePin(deviceId, result.OldPin, result.NewPin);
        }

        /// <summary>
        /// Core callback; exceptions are logged here so that they do not propagate back into the
        /// core.
        /// </summary>
        private void OnChangingPinFinished(bool success)
        {
            try
            {
                logger.Log(TraceLevel.Verbose, "Model.OnChangingPinFinished: success={0}", success.ToString());
                ChangePinResponse(success);
            }
            catch (Exception exception)
            {
                logger.Log(TraceLevel.Error, exception);
            }
        }

        /// <summary>
        /// Runs on the UI thread. Success shows a message; failure reopens the dialog for the same
        /// device while the core still allows changing, so the user can retry until success, cancel
        /// or refusal.
        /// </summary>
        private void ChangePinResponse(bool success)
        {
            SendOrPostCallback changedPinResponseHandler = delegate
            {
                if (success)
                {
                    logger.Log(TraceLevel.Info, "{0}: PIN was changed with success.", "Model.ChangePinResponse");
                    DisplayMessages.DisplayInformationMessage(Strings.PinChanged);
                    return;
                }

                int remainingPinAttempts;
                // Checks the core again, because the allowed state and the attempt count may have
                // changed after the failed attempt.
                bool isChangePinAllowed = mobileCore.IsChangingPinAllowed(lastDeviceIdForChangingPin, out remainingPinAttempts);
                if (!isChangePinAllowed)
                {
                    logger.Log(TraceLevel.Warning, "{0}: We cannot again try to change the PIN because it is not allowed.", "Model.ChangePinResponse");
                    return;
                }

                ChangePin(lastDeviceIdForChangingPin, remainingPinAttempts);
            };
            // Posting to the UI synchronization provider marshals the dialog and the message boxes
            // onto the UI thread.
            uiSynchronizationProvider.Post(changedPinResponseHandler);
        }

        private void InvokeAbortChangePinRequested()
        {
            var abortChangePinRequestedDelegate = AbortChangePinRequested;
            if (abortChangePinRequestedDelegate != null)
            {
                abortChangePinRequestedDelegate();
            }
        }

        public event Action<IPinRequiredArguments> TogglePinRequested;
        public event MisaliaAction AbortTogglePinRequested;

        /// <summary>
        /// User-initiated toggle: it sets the flag that makes the finish handler raise
        /// DevicePropertyChanged once.
        /// </summary>
        public void RequestPin(Guid deviceId, bool pinShouldBeEnabled)
        {
            notifyAboutFinishedPinToggling = true;
            ToggleRequestPin(deviceId, pinShouldBeEnabled);
        }

        /// <summary>
        /// Validates the toggle with the core, collects the PIN through the TogglePinRequested
        /// handler, confirms disabling with the user, and then starts the asynchronous core
        /// request. Errors are only logged.
        /// </summary>
        private void ToggleRequestPin(Guid deviceId, bool pinShouldBeEnabled)
        {
            logger.Log(TraceLevel.Verbose, "ToggleRequestPin: enter");
            try
            {
                bool savePin;
                int attemptsRemaining;
                bool savePinAllowed;
                bool isPinSet;

                // One core call returns the current request state in savePin, together with the
                // attempt count, whether saving is allowed and whether a PIN is set; these fill
                // the dialog arguments.
                bool isTogglingAllowed = mobileCore.IsTogglingPinAllowed(deviceId, out savePin, out attemptsRemaining, out savePinAllowed, out isPinSet);

                if (!isTogglingAllowed)
                {
                    DisplayMessages.DisplayInformationMessage(Strings.StringReqPinNotChanged);
                    return;
                }

                // Asking for the state the device already has shows the "not changed" message
                // instead of opening the dialog.
                if (savePin == pinShouldBeEnabled)
                {
                    // The PIN request for device is already in the required state, therefore a change cannot be performed.
                    DisplayMessages.DisplayInformationMessage(Strings.StringReqPinNotChanged);
                    return;
                }

                // Remembered so that OnInfoChanged can abort this dialog if toggling becomes
                // disallowed while it is open.
                lastDeviceIdForTogglingPin = deviceId;

                IPinRequiredArguments pinRequiredArguments = new PinRequiredArguments { SavePinAllowed = savePinAllowed, SavePin = isPinSet, AttemptsRemaining = attemptsRemaining, IsToggleRequestPin = true };

                // Invoke the delegate which will show the 'pin required' dialog
                InvokeTogglePinRequested(pinRequiredArguments);

                // The handler must have filled Result synchronously; a cancelled dialog stops here
                // with no message.
                IPinRequiredResult result = pinRequiredArguments.Result;
                if (!result.PinGiven)
                {
                    return;
                }

                // If PIN is first going to be turned off, then show an additional question
                if (!pinShouldBeEnabled)
                {
                    // Disabling the PIN request needs an extra yes/no confirmation; declining ends
                    // the flow silently.
                    bool toggleRequestPin = DisplayMessages.DisplayQuestion(Strings.StringReqPinWarning);
                    if (!toggleRequestPin)
                    {
                        return;
                    }
                }

                logger.Log(TraceLevel.Info, "TogglePinRequest: {0}", pinShouldBeEnabled.ToString());
                // Signal the start - the ProgressBar to be shown before the request, whose result may arrive at once
                OnTogglePinRequiredStart();
                mobileCore.TogglePinRequest(deviceId, result.Pin, pinShouldBeEnabled);
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex, "ToggleRequestPin");
            }
        }

        private void InvokeTogglePinRequested(IPinRequiredArguments arguments)
        {
            var togglePinRequestedDelegate = TogglePinRequested;
            if (togglePinRequestedDelegate != null)
            {
                togglePinRequestedDelegate(arguments);
            }
        }

        private void OnTogglePinRequiredStart()
        {
            try
            {
                logger.Log(TraceLevel.Verbose, "Model.OnTogglePinRequiredStart");
                progressbarAdapter.ShowGenericProgressBar(ProgressbarType.Progress_TogglePinRequired, Strings.ProgressBarTogglePinRequired);
            }
            catch (Exception exception)
            {
                logger.Log(TraceLevel.Error, exception);
            }
        }

        /// <summary>
        /// Core callback: it removes the progress bar and refreshes device properties, then posts
        /// the success or failure message to the UI thread.
        /// </summary>
        private void OnTogglingPinRequestFinished(bool success)
        {
            try
            {
                logger.Log(TraceLevel.Verbose, "OnTogglingPinRequestFinished: {0}", success);
                OnTogglePinRequiredFinished(success);
                // The message is shown on every completion, whether or not the toggle started
                // through RequestPin.
                uiSynchronizationProvider.Post(state =>
                {
                    if (success)
                    {
                        DisplayMessages.DisplayInformationMessage(Strings.StringReqPinChanged);
                    }
                    else
                    {
                        DisplayMessages.DisplayWarningMessage(Strings.StringReqPinNotChanged);
                    }
                });
            }
            catch (Exception exception)
            {
                logger.Log(TraceLevel.Error, exception);
            }
        }

        /// <summary>
        /// Always removes the progress bar; DevicePropertyChanged fires only when RequestPin set
        /// the notify flag, and the flag is then reset.
        /// </summary>
        private void OnTogglePinRequiredFinished(bool success)
        {
            try
            {
                logger.Log(TraceLevel.Verbose, "Model.OnTogglePinRequiredFinished");
                progressbarAdapter.RemoveProgressbarSynchronized(ProgressbarType.Progress_TogglePinRequired);
                if (!notifyAboutFinishedPinToggling)
                {
                    return;
                }
                notifyAboutFinishedPinToggling = false;
                PinOptionsUpdated();
            }
            catch (Exception exception)
            {
                logger.Log(TraceLevel.Error, exception);
            }
        }

        private void InvokeAbortTogglePinRequested()
        {
            var abortTogglePinRequestedDelegate = AbortTogglePinRequested;
            if (abortTogglePinRequestedDelegate != null)
            {
                abortTogglePinRequestedDelegate();
            }
        }

        /// <summary>
        /// Reacts to core change flags: PIN-related flags raise PinOptionsChanged, RAT or locking
        /// flags raise RatPreferencesChanged, and an open PIN dialog is aborted when the core no
        /// longer allows its action.
        /// </summary>
        private void OnInfoChanged(L2MobileCoreChange change)
        {
            try
            {
                bool pinOptions = (change & L2MobileCoreChange.SavePinOptionChanged) != L2MobileCoreChange.None;
                bool ratPreferences = (change & L2MobileCoreChange.RatPreferencesChanged) != L2MobileCoreChange.None;

                bool removePinStatus = (change & L2MobileCoreChange.PinValidationStatusChanged) != L2MobileCoreChange.None;
                bool locking = (change & L2MobileCoreChange.CurrentSimCardLocked) != L2MobileCoreChange.None;

                // Changes that carry none of the four flags are ignored without logging.
                if (!pinOptions && !ratPreferences && !removePinStatus && !locking)
                {
                    return;
                }

                logger.Log(TraceLevel.Verbose, "{0}: change={1}", "Device.Model.OnInfoChanged", change.ToString());

                // Both a save-PIN option change and a PIN validation status change count as PIN
                // option changes.
                if (pinOptions || removePinStatus)
                {
                    InvokePinOptionsChanged();
                }

                // A locked current SIM is reported as a RAT preference change so that the RAT tool
                // refreshes.
                if (ratPreferences || locking)
                {
                    InvokeRatPreferencesChanged();
                }

                // Checked for the device of the last PIN change; if the core now refuses, the
                // change-PIN dialog is told to close.
                if (pinOptions)
                {
                    int remainingPinAttempts;
                    bool isChangePinAllowed = mobileCore.IsChangingPinAllowed(lastDeviceIdForChangingPin, out remainingPinAttempts);
                    if (!isChangePinAllowed)
                    {
                        // change of PIN is no longer allowed - the change PIN dialog has to be closed
                        InvokeAbortChangePinRequested();
                    }
                }

                // Checked for the device of the last toggle request; if toggling is now refused,
                // the PIN dialog is told to close.
                if (removePinStatus)
                {
                    bool savePin;
                    int attemptsRemaining;
                    bool savePinAllowed;
                    bool isPinSet;
                    bool isTogglingAllowed = mobileCore.IsTogglingPinAllowed(lastDeviceIdForTogglingPin, out savePin, out attemptsRemaining, out savePinAllowed, out isPinSet);
                    if (!isTogglingAllowed)
                    {
                        // toggling of the PIN request is no longer allowed - the PIN dialog has to be closed
                        InvokeAbortTogglePinRequested();
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
        }

        /// <summary>
        /// Replaces the cached mobile list with the device manager's entries and then reconciles
        /// the selection with the new list.
        /// </summary>
        private void GetWwanDeviceListFromCore()
        {
            logger.Log(TraceLevel.Verbose, "DEV Getting new device list!");
            
            // A reorder that has not yet been sent would be lost, so the refresh is skipped and
            // the old list stays cached.
            if (sequenceChanged)
            {
                logger.Log(TraceLevel.Warning, "Sequence was changed and is not saved!");
                return;
            }

            var devices = new List<IDeviceEntry>();
            // The device manager fills the list that is passed in.
            deviceManager.GetalvoZoDevices(devices);
            // ConvertAll returns a List, which is what lets ListForDevice cast MobileDevices to
            // IList for Move.
            wwanDevices = devices.ConvertAll(device => (IGuiDevice) device);
            
            var distinctDevices = new List<IGuiDevice>(wwanDevices);

            // Uses the list's Contains, so the selection survives only if it compares equal to an
            // entry in the fresh list. A null selection is never contained, so the setter runs
            // again, resets the roaming state and raises DevicePropertyChanged.
            if (!distinctDevices.Contains(SelectedDevice))
            {
                SelectedDevice = null;
            }

            // A surviving selection gets a property refresh here; a cleared one was already
            // refreshed by the setter.
            if (SelectedDevice != null)
            {
                TriggerDevicePropertyChanged();
            }
        }

        /// <summary>
        /// Raises DevicePropertyChanged through a local copy of the delegate, so a handler removed
        /// concurrently cannot cause a null call.
        /// </summary>
        private void TriggerDevicePropertyChanged()
        {
            var devicePropertyChanged = DevicePropertyChanged;
            if (devicePropertyChanged == null)
            {
                return;
            }

            devicePropertyChanged();
        }

        /// <summary>
        /// Returns null only for a null device; every other device maps to the mobile list, whether
        /// or not it is in it, and Move rejects a device that is missing.
        /// </summary>
        private IList<IGuiDevice> ListForDevice(IGuiDevice device)
        {
            if (device == null)
            {
                return null;
            }
            return (IList<IGuiDevice>)MobileDevices;
        }

        #region Moved event

        /// <summary>
        /// Raises Moved with the direction and the index the device now occupies in the mobile
        /// list.
        /// </summary>
        private void OnDeviceMoved(IGuiDevice device, PriorizationDirection direction, int newIndex)
        {
            var handler = Moved;
            if (handler != null)
            {
                handler(this, new PriorizationChangedEventArgs<IGuiDevice>(direction, device, newIndex));
            }
        }

        #endregion  
    }
}
