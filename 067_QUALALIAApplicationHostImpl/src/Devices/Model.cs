/*
 * Backs the device-management screens. It caches the mobile WAN device list obtained from the
 * service manager's DeviceManager, tracks one selected device, and exposes that device's power,
 * preferred-bearer, PIN and IMSI roaming settings through several model interfaces. The
 * ServiceManager property is assigned after construction and subscribes to ServiceStateChanged, so
 * every service state change refreshes the list and raises DeviceListUpdated. Setting edits set
 * the changed flag and reordering sets sequenceChanged. SaveChanges, run when IsWorkingOnDevice
 * turns false, applies pending device actions and writes the on-screen order back to the profile
 * WAN indices. Add, remove, enable and PIN requests just raise events for other handlers.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Galrotro.Contracts.Common;
using Galrotro.Contracts.Model;
using Galrotro.Data;
using Galrotro.Core.Contracts;
using Galrotro.Contracts.Adapter;
using Galrotro.DataAccessor;
using Galrotro.LogEngine;
using Galrotro.CommonDialogs;

namespace QUALALIA.ApplicationHost.Impl.Devices
{
    /// <summary>
    /// The public interface to this <c>Model</c> class.
    /// </summary>
    sealed class Model : IDeviceAdapter, IMoveable<IGuiDevice>, IConnectionPreferencesModel, IDeviceModel, IModel, IPowerOptionsModel, IImsiModel, IPinOptionsModel
    {
        /// <summary>
        /// Shared by all instances of the model.
        /// </summary>
        private static readonly Logger logger = LoggerProvider.GetKnownLogger(KnownLoggerType.QualaliaServiceManager);

        #region IDeviceAdapter Members

        /// <summary>
        /// Raised when the selected device or one of its settings changes, including on every
        /// SelectedDevice assignment.
        /// </summary>
        public event EventHandler DevicePropertyChanged;

        /// <summary>
        /// Raised by UpdateWanDevices after each refresh attempt, also when the refresh returned
        /// early.
        /// </summary>
        public event EventHandler DeviceListUpdated;

        #endregion

        #region Changes for EmbeddedView

        /// <summary>
        /// Raised by CheckLocking with empty event data; the model does nothing else with it.
        /// </summary>
        public event EventHandler GetLocking;

        #endregion


        #region Constructor

        /// <summary>
        /// The card model and the three visibility entries are resolved once here; if the indexer
        /// yields null for a key, the matching getter falls back to its own default.
        /// </summary>
        public Model(ICoreInstanceProvider coreInstanceProvider, IUserDialogsAdapter userDialogsAdapter)
        {
            ultraCardModel = coreInstanceProvider.GetInstanceOf<IUltraCardModel>();
            IGuiVisibles mainGuiTreeNodes = coreInstanceProvider.GetInstanceOf<IGuiVisibles>();
            imsiToolVisible = mainGuiTreeNodes["ImsiTool"];
            ratToolVisible = mainGuiTreeNodes["DeviceRadioAccessTechnologyTool"];
            addToolVisible = mainGuiTreeNodes["AddDeviceTool"];
            
            this.userDialogsAdapter = userDialogsAdapter;
            // Goes through the setter, so with ultraCardModel already assigned it resets the IMSI
            // options and calls StopResolving; assigning ultraCardModel after this line would make
            // the setter dereference null.
            SelectedDevice = null;
            changed = false;
            sequenceChanged = false;
            isWorkinOnDevice = false;
            ShowAvailableNetworks = false;
            // Default bearer until a refresh reads it from the current WAN profile.
            prefWwanOption = PreferredWanConnection.mobilebroadband;

            ResetImsiOptions();
        }

        #endregion Constructor

        #region IMoveable members

        public event EventHandler<PriorizationChangedEventArgs<IGuiDevice>> Moved;

        /// <summary>
        /// Swaps the device with its neighbour in the shared mobile list, in place, so
        /// MobileDevices shows the new order at once. Example: [A,B,C] with Move(Up,B) gives index
        /// 1 and newIndex 0; RemoveAt(1) leaves [A,C] and Insert(0,B) gives [B,A,C]. Move(Up,A)
        /// gives newIndex -1 and is rejected.
        /// </summary>
        public void Move(PriorizationDirection direction, IGuiDevice device)
        {
            if (device == null)
            {
                logger.Log(TraceLevel.Warning, "DEV Cannot move, no device!");
                return;
            }

            IList<IGuiDevice> theList = ListForDevice(device);
            // theList is null when MobileDevices is null; a one-element list has nothing to swap
            // with.
            if (theList == null || theList.Count == 1)
            {
                logger.Log(TraceLevel.Warning, "DEV Cannot move, device not in any list or only one device avlbl!");
                return;
            }

            logger.Log(TraceLevel.Verbose, "Trying to move device ... {0}", device);

            // IndexOf returns -1 for a device not in the list, which the bounds check below
            // rejects.
            int index = theList.IndexOf(device);
            int newIndex = (direction == PriorizationDirection.Up) ? (index - 1) : (index + 1);
            if (index < 0 || newIndex < 0 || newIndex >= theList.Count)
            {
                logger.Log(TraceLevel.Warning, "DEV Moving out of bounds!");
                return;
            }

            theList.RemoveAt(index);
            theList.Insert(newIndex, device);
            // Blocks UpdateWwanDeviceList from replacing the reordered list until SaveChanges
            // writes the order to the profile and clears this flag.
            sequenceChanged = true;
            logger.Log(TraceLevel.Verbose, "DEV Device list updated!");

            OnDeviceMoved(device, direction, newIndex);
        }

        #endregion

        #region Debugging helpers

        /// <summary>
        /// Calls to this method are compiled away unless DEBUG is defined; it logs each device
        /// prefixed with its zero-based position.
        /// </summary>
        [Conditional("DEBUG")]
        private void DumpDeviceList(IList<IGuiDevice> deviceList)
        {
            int index = 0;
            foreach (IGuiDevice d in deviceList)
            {
                logger.Log(TraceLevel.Verbose, "{0}. {1}", index++, d);
            }
        }

        #endregion

        #region Position helpers

        /// <summary>
        /// Determines the position of a device.
        /// </summary>
        public ListPosition PositionOf(IGuiDevice item)
        {
            // Every device is looked up in the mobile list; a null item yields a null list, which
            // the overload below dereferences, so item must not be null.
            IList<IGuiDevice> items = ListForDevice(item);
            return PositionOf(items, item);
        }

        /// <summary>
        /// Helper function to determine the position of a device.
        /// </summary>
        public ListPosition PositionOf(IList<IGuiDevice> items, IGuiDevice item)
        {
            // Starts from Middle and ORs in First and/or Last. A one-item list gives First|Last.
            // An item missing from a non-empty list has IndexOf -1 and stays Middle, while in an
            // empty list -1 equals Count-1, so Last is set.
            ListPosition position = ListPosition.Middle;

            if (items.IndexOf(item) == 0)
            {
                position |= ListPosition.First;
            }
            if (items.IndexOf(item) == items.Count - 1)
            {
                position |= ListPosition.Last;
            }

            return position;
        }

        #endregion

        #region Device lists

        /// <summary>
        /// Returns all dialup connections that are currently available on the system.
        /// (Should be retrieved from an appropriate service.)
        /// </summary>
        /// 
        /// <returns type="List`1">
        /// List of dialup connections that are currently available
        /// </returns>
        /// 
        public IEnumerable<IGuiDevice> DialUpDevices
        {
            // Builds a new Device per RAS device name on each read and needs serviceManager to be
            // set. It returns null rather than an empty list when the dial-up feature is off, so
            // callers must handle null.
            get
            {
                if (OpcoSettings.Profile.Features.DialUp)
                {
                    List<IGuiDevice> dialUpConnections = new List<IGuiDevice>();

                    System.Collections.ObjectModel.ReadOnlyCollection<String> devicenames = this.serviceManager.RasApi.RasDeviceNames;
                    foreach (string title in devicenames)
                    {
                        dialUpConnections.Add(new Device(DeviceType.DialUp, title));
                    }
                    return dialUpConnections;
                }

                return null;
            }
        }

        /// <summary>
        /// Returns all mobile broadband connections that are currently available on the system.
        /// (Should be retrieved from an appropriate service.)
        /// </summary>
        /// 
        /// <returns type="List`1">
        /// List of mobile broadband connections that are currently available
        /// </returns>
        /// 
        public IEnumerable<IGuiDevice> MobileDevices
        {
            get
            {
                // Loads lazily. The result stays null, and is retried on the next read, when no
                // service manager is set, when the manager returns null, or when an unsaved
                // reorder makes the refresh return early.
                if (wwanDevices == null)
                {
                    UpdateWwanDeviceList();
                }
                return wwanDevices;
            }
        }

        public bool IsWorkingOnDevice
        {
            get { return isWorkinOnDevice; }
            set
            {
                // Only a change of value acts. When work on a device ends (true to false), pending
                // edits are saved and ultra card resolving stops; starting work does nothing more.
                if(isWorkinOnDevice != value)
                {
                    isWorkinOnDevice = value;
                    
                    //stop refreshing of device and interfaceindex of each device, if necessary
                    if(!isWorkinOnDevice)
                    {
                        SaveChanges();
                        ultraCardModel.StopResolving();
                    }
                }
            }
        }

        /// <summary>
        /// True only for the current device while the service manager reports an open WAN
        /// connection; a null device or a missing manager gives false.
        /// </summary>
        public bool IsDeviceConnected(IWanDevice wanDevice)
        {
            if (wanDevice == null) { return false; }
            if (this.serviceManager == null) { return false; }
            return wanDevice.IsCurrent && this.serviceManager.IsWanConnectionOpen();
        }

        /// <summary>
        /// Each step is a no-op unless its flag is set, so repeated calls cost little; device
        /// actions run before the order is written.
        /// </summary>
        public void SaveChanges()
        {
            DoMobileDeviceActions();
            UpdateMobileSequence();
        }

        private void DoMobileDeviceActions()
        {
            // Only DeviceEntry items with a pending action are processed, and other IGuiDevice
            // types are skipped. The flag is cleared afterwards, so the actions run once per batch
            // of edits.
            if (changed)
            {
                foreach (IGuiDevice dev in MobileDevices)
                {
                    DeviceEntry network = dev as DeviceEntry;
                    if (network != null && network.Action != WanDeviceAction.none)
                    {
                        network.doActions();
                    }
                }
                changed = false;
            }
        }

        private void UpdateMobileSequence()
        {
            if (sequenceChanged)
            {
                // Reads the WAN entries through ReadCloned, sets their indices below, and hands
                // them to UpdateIndices.
                WanDevices wandevices = MisaliaSettings.Profile.Wans.ReadCloned();

                //The order of wan entries in settings must be the same as the order of the devices in the connection list
                int index = 0;

                foreach (IGuiDevice currentalvoZoDevice in MobileDevices)
                {
                    DeviceEntry currentalvoZoEntry = currentalvoZoDevice as DeviceEntry;
                    if (currentalvoZoEntry == null)
                    {
                        // index also counts non-DeviceEntry items, so each WAN index equals the
                        // device's position in the list: with [D1, X, D2], D1 gets 0 and D2 gets
                        // 2.
                        index++;
                        continue;
                    }

                    foreach (WanDevice wandevice in wandevices)
                    {
                        // Matched by Id; WAN entries with no device in the list keep their
                        // previous Index.
                        if (currentalvoZoEntry.Id.Equals(wandevice.Id))
                        {
                            wandevice.Index = index;
                            break;
                        }
                    }

                    index++;
                }

                MisaliaSettings.Profile.Wans.UpdateIndices(wandevices);

                // Clearing the flag lets UpdateWwanDeviceList refresh the list again.
                sequenceChanged = false;
            }
        }

        /// <summary>
        /// Public refresh entry point, also used for every service state change.
        /// </summary>
        public void UpdateWanDevices()
        {
            UpdateWwanDeviceList();

            //update UI
            if (DeviceListUpdated != null)
            {
                DeviceListUpdated(this, EventArgs.Empty);
            }
        }

        #endregion

        #region Device

        /// <summary>
        /// Provides the selected device for changes and marks the model as changed.
        /// </summary>
        /// <returns></returns>
        private DeviceEntry GetSelectedDeviceForUpdate()
        {
            // Sets changed before any edit is made, so the next SaveChanges runs the device
            // actions even if the caller then changes nothing. The cast requires the selection to
            // be a DeviceEntry.
            changed = true;
            return (DeviceEntry)selectedDevice;
        }

        /// <summary>
        /// Sets the item which is selected in device list.
        /// Note that, if <c>item</c> is <c>null</c>, no property is selected.
        /// </summary>
        public IGuiDevice SelectedDevice
        {
            get
            {
                return selectedDevice;
            }
            set
            {
                selectedDevice = value;

                // Dial-up devices cannot be selected and are stored as null.
                if (value != null && value.DeviceType == DeviceType.DialUp)
                {
                    selectedDevice = null;
                }

                // A current device publishes the staged IMSI values (only when ImsiUpdated has
                // subscribers) and starts ultra card resolving. Any other value, null included,
                // resets the IMSI options and stops resolving.
                if (selectedDevice != null && selectedDevice.IsCurrent)
                {
                    if (this.ImsiUpdated != null)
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

                //update UI
                if (DevicePropertyChanged != null)
                {
                    // Fires on every assignment, even when the same value is assigned again.
                    DevicePropertyChanged(this, EventArgs.Empty);
                }
            }
        }

        #endregion Device

        #region Add device

        public bool AddDeviceToolVisible
        {
            get
            {
                // Starts true, so the tool is shown unless a visibility entry exists and disallows
                // it.
                bool result = true;

                if (result && addToolVisible != null)
                {
                    result = addToolVisible.VisibleAllowed;
                }

                return result;
            }
        }

        public void AddDevice()
        {
            // Nothing else happens here; without a BlAddDevice subscriber the request is dropped.
            if (BlAddDevice != null)
            {
                BlAddDevice(this, EventArgs.Empty);
            }
        }

        #endregion Add device

        #region Remove device
        public void RemoveDevice(IGuiDevice device)
        {
            // Selecting first runs the setter's side effects; a dial-up device ends up as a null
            // selection, yet the event still carries the device passed in.
            this.SelectedDevice = device;
            if (BlRemoveDevice != null)
            {
                BlRemoveDevice(this, new GenericEventArgs<IGuiDevice>(device));
            }
        }
        #endregion Remove device

        #region Enable device

        public void EnableDeviceOrSetAsDefault(IGuiDevice device, bool enable)
        {
            // Only IWanDevice instances are forwarded, paired with the enable flag; other device
            // types are ignored.
            if (device is IWanDevice)
            {
                if (EnableDisableWanDevice != null)
                {
                    EnableDisableWanDevice(this, new GenericEventArgs<KeyValuePair<IWanDevice, bool>>(new KeyValuePair<IWanDevice, bool>((IWanDevice)device, enable)));
                }
            }
        }

        #endregion Enable device

        #region IConnectionPreferencesModel Members

        /// <summary>
        /// Model-level bearer held in prefWwanOption; it can differ from the selected device's
        /// PreferredWanConnection until SetPreferredBearer or a refresh aligns them.
        /// </summary>
        public PreferredWanConnection PreferredBearer
        {
            get { return prefWwanOption; }
        }

        public void CheckLocking()
        {
            if (GetLocking != null)
            {
                GetLocking(this, new EventArgs());
            }
        }
        #endregion

        #region events for Manage Mobile Broadband screen

        public event EventHandler BlAddDevice;
        public event EventHandler<GenericEventArgs<IGuiDevice>> BlRemoveDevice;
        public event EventHandler<GenericEventArgs<bool>> BlRequestPin;
        public event EventHandler<GenericEventArgs<KeyValuePair<IWanDevice, bool>>> EnableDisableWanDevice;
        #endregion

        #region IServiceManagerClient Members

        public IServiceManager ServiceManager
        {
            get
            {
                return this.serviceManager;
            }
            set
            {
                this.serviceManager = value;
                // Each assignment adds a handler to the new manager without removing the one on a
                // previous manager; value must not be null.
                this.serviceManager.ServiceStateChanged += new EventHandler<GenericEventArgs<IService>>(this.WwanStateChanged);
            }
        }

        #endregion

        #region IImsiModel Members

        public event EventHandler ImsiUpdated;

        /// <summary>
        /// Set only by SetImsiOptions and ResetImsiOptions.
        /// </summary>
        public ImsiSwitchOptions ImsiOptions
        {
            get;
            private set;
        }

        public bool ImsiSwitchToolVisible
        {
            get
            {
                // Combines the roaming-support flag published by SetImsiOptions with the GUI
                // permission for the IMSI tool.
                bool result = imsiSwitchToolVisible;

                if (result && imsiToolVisible != null)
                {
                    result = imsiToolVisible.VisibleAllowed;
                }

                return result;
            }
        }

        public bool IsI13yRoaming
        {
            get;
            private set;
        }

        public void ChooseImsiSwitchMode(ImsiSwitchOptions option, bool value)
        {
            switch (option)
            {
                // Only the international roaming option is acted on; other options fall through
                // without effect.
                case ImsiSwitchOptions.I13yRoaming:
                    this.serviceManager.RoamI13y(value);
                    break;
            }
        }

        /// <summary>
        /// Stages the IMSI state in the current* fields and publishes it only when a current device
        /// is selected and ImsiUpdated has subscribers. Otherwise the SelectedDevice setter
        /// publishes it once a current device is selected.
        /// </summary>
        public void SetRoamI13yData(ConnectionData sd, ImsiType internationalRoaming)
        {
            logger.Log(TraceLevel.Info, "I13yRoaming: " + internationalRoaming);
            // Any type other than STANDARD counts as roaming support and makes the IMSI switch
            // tool visible once published.
            this.currentIsInternationRoamingSupported = internationalRoaming != ImsiType.STANDARD;

            switch (internationalRoaming)
            {
                case ImsiType.INTERNATIONAL_ROAMING:
                case ImsiType.NATIONAL_ROAMING:
                    // INTERNATIONAL_ROAMING maps to Standard and NATIONAL_ROAMING to I13yRoaming.
                    // Example: NATIONAL_ROAMING with a Connected session gives option I13yRoaming,
                    // IsI13yRoaming true and a visible tool.
                    this.currentImsiOptions = internationalRoaming == ImsiType.INTERNATIONAL_ROAMING ? ImsiSwitchOptions.Standard : ImsiSwitchOptions.I13yRoaming;
                    // True for any of the five listed connection states; any other state gives
                    // false.
                    this.currentIsI13yRoaming = (sd.ConnectionState == State.Connected || sd.ConnectionState == State.ConnectionPending || sd.ConnectionState == State.Authenticating || sd.ConnectionState == State.Disconnecting || sd.ConnectionState == State.Disconnected);
                    break;
                default:
                    this.currentImsiOptions = ImsiSwitchOptions.Standard;
                    this.currentIsI13yRoaming = false;
                    break;
            }

            if (selectedDevice != null && selectedDevice.IsCurrent && this.ImsiUpdated != null)
            {
                SetImsiOptions();
                this.ImsiUpdated(this, EventArgs.Empty);
            }
        }

        private void SetImsiOptions()
        {
            IsI13yRoaming = this.currentIsI13yRoaming;
            this.imsiSwitchToolVisible = this.currentIsInternationRoamingSupported;
            ImsiOptions = this.currentImsiOptions;
        }

        /// <summary>
        /// Neutral state used while no current device is selected: not roaming, tool hidden,
        /// Standard option.
        /// </summary>
        private void ResetImsiOptions()
        {
            IsI13yRoaming = false;
            this.imsiSwitchToolVisible = false;
            ImsiOptions = ImsiSwitchOptions.Standard;
        }

        #endregion

        #region IRatModel Members

        public bool RatSelectionToolVisible
        {
            get
            {
                // Same rule as AddDeviceToolVisible, applied to the radio access technology tool.
                bool result = true;

                if (result && ratToolVisible != null)
                {
                    result = ratToolVisible.VisibleAllowed;
                }

                return result;
            }
        }

        #endregion

        #region IPowerOptionsModel members

        public PowerOptions PowerOptions
        {
            get
            {
                // Disabled means no device is selected; with a selection the flags start at none.
                // Example: DisableOnExit and EnableOnStart both true give
                // ResetOnStop|StartOnStart.
                PowerOptions powerOptions = PowerOptions.Disabled;

                if (selectedDevice != null)
                {
                    powerOptions = PowerOptions.none;
                    DeviceEntry entry = (DeviceEntry)selectedDevice;

                    if (entry.DisableOnExit)
                    {
                        powerOptions |= PowerOptions.ResetOnStop;
                    }

                    if (entry.EnableOnStart)
                    {
                        powerOptions |= PowerOptions.StartOnStart;
                    }
                }

                return powerOptions;
            }
        }

        public void SetPowerMode(PowerOptions option, bool value)
        {
            if (selectedDevice == null)
            {
                return;
            }

            // Marks the model changed before the switch, so an unsupported option also flags
            // pending actions without altering the entry.
            DeviceEntry entry = GetSelectedDeviceForUpdate();

            switch (option)
            {
                case PowerOptions.ResetOnStop:
                    entry.DisableOnExit = value;
                    break;
                case PowerOptions.StartOnStart:
                    entry.EnableOnStart = value;
                    break;
                default:
                    break;
            }
        }

        #endregion

        #region IConnectionPreferencesModel Members

        public PreferredWanConnection PreferredWanConnection
        {
            get
            {
                // Both getters here report none without a selection; the casts require the
                // selection to be a DeviceEntry.
                if (selectedDevice == null)
                {
                    return PreferredWanConnection.none;
                }
                else
                {
                    DeviceEntry entry = (DeviceEntry)selectedDevice;
                    return entry.PreferredConnection;
                }
            }
            // Ignored when nothing is selected.
            private set
            {
                if (selectedDevice != null)
                {
                    DeviceEntry entry = (DeviceEntry)selectedDevice;
                    entry.PreferredConnection = value;
                }
            }
        }
        public PreferredWanConnection SupportedConnectionPreferences
        {
            get
            {
                if (selectedDevice == null)
                {
                    return PreferredWanConnection.none;
                }
                else
                {
                    DeviceEntry entry = (DeviceEntry)selectedDevice;
                    return entry.SupportedConnectionPreferences;
                }
            }
        }

        public void ResetPreferredBearer(PreferredWanConnection option)
        {
            SetPreferredBearer(option);
            // Notifies only when a device is selected, since SetPreferredBearer does nothing
            // otherwise.
            if (selectedDevice != null && DevicePropertyChanged != null)
            {
                DevicePropertyChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// While true, refreshes keep prefWwanOption instead of reloading it from the current WAN
        /// profile.
        /// </summary>
        public bool ShowAvailableNetworks { get; set; }
        
        /// <summary>
        /// Reapplies the model-level bearer to the selected device and notifies listeners.
        /// </summary>
        public void ResetPreferredBearer()
        {
            ResetPreferredBearer(prefWwanOption);
        }

        public void SetPreferredBearer(PreferredWanConnection option)
        {
            if (selectedDevice != null)
            {
                // The selected entry, the model-level option and the current WAN profile all
                // receive the same value; going through GetSelectedDeviceForUpdate queues the
                // entry's actions for SaveChanges.
                GetSelectedDeviceForUpdate().PreferredConnection = option;
                prefWwanOption = option;
                this.PreferredWanConnection = option;
                if (MisaliaSettings.Profile.Wans.Current != null)
                {
                    // The profile is written before the refresh below because the refresh reloads
                    // prefWwanOption from Wans.Current (unless ShowAvailableNetworks is set), so
                    // it reads back the new value instead of reverting it.
                    MisaliaSettings.Profile.Wans.Current.PreferredConnection = prefWwanOption;
                    // Without a current WAN profile no refresh happens and DeviceListUpdated is
                    // not raised.
                    UpdateWanDevices();
                }
            }
        }

        #endregion

        #region IBackupPreferencesModel members

        public void SavePin(YesNoOptions option)
        {
            if (selectedDevice == null)
            {
                return;
            }
            // Every profile WAN with the selected entry's Id is updated; settings are saved even
            // when none matched.
            foreach (WanDevice wd in MisaliaSettings.Profile.Wans)
            {
                if (wd.Id.Equals(((DeviceEntry)selectedDevice).Id))
                {
                    wd.SavePin = (option == YesNoOptions.Yes);
                }
            }
            MisaliaSettings.Save();
        }

        public void RequestPin(YesNoOptions option)
        {
            if (BlRequestPin != null)
            {
                // Yes becomes true, No becomes false.
                BlRequestPin(this, new GenericEventArgs<bool>
                    (option == YesNoOptions.Yes));
            }
        }

        public void PinOptionsUpdated()
        {
            if (DevicePropertyChanged != null)
            {
                this.DevicePropertyChanged(this, new EventArgs());
            }
        }

        /// <summary>
        /// Change the SIM PIN.
        /// </summary>
        /// <param name="option">N/A</param>
        public void ChangePinCode(ChangePinOptions option)
        {
            // When the service manager disallows a PIN change, a warning is shown instead of the
            // dialog; EnterNewPin opens the dialog with true.
            if (!serviceManager.ChangePinAllowed)
            {
                DisplayMessages.
                    DisplayWarningMessage(Galrotro.Resources.Strings.DisconnBeforeChangePIN);
            }
            else
            {
                userDialogsAdapter.ToolsChangePIN(option == ChangePinOptions.EnterNewPin);
            }
        }
        #endregion IBackupPreferencesModel members

        #region IPinOptionsModel Members

        public bool IsSimSecuritySupported
        {
            get
            {
                // Requires, in order: a selected device that is current, a DeviceEntry with
                // Connected status, and a current SIM whose security is not NeverLoggedIN. Any
                // failed check yields false.
                if (selectedDevice == null)
                {
                    return false;
                }

                if (!selectedDevice.IsCurrent)
                {
                    return false;
                }

                if (((DeviceEntry)selectedDevice).Status != ActivityMode.Connected)
                {
                    return false;
                }

                if (MisaliaSettings.Profile.Sims.Current == null)
                {
                    return false;
                }

                return MisaliaSettings.Profile.Sims.Current.SimSecurity != SimSecurity.NeverLoggedIN;

            }
        }

        public bool IsSimPresent
        {
            get
            {
                if (!IsSimSecuritySupported)
                {
                    return false;
                }

                // IsSimSecuritySupported has already ensured that Sims.Current is not null here.
                return MisaliaSettings.Profile.Sims.Current.SimSecurity != SimSecurity.none
                    && MisaliaSettings.Profile.Sims.Current.SimSecurity != SimSecurity.NoSIM;
            }
        }

        public bool IsSavePinEnabled
        {
            get { return MisaliaSettings.Profile.Wans.Current != null && MisaliaSettings.Profile.Wans.Current.SavePin; }
        }

        public bool IsSavePinAllowed
        {
            get { return OpcoSettings.Profile.Features.SavePIN; }
        }

        public YesNoOptions PinRequestOptions
        {
            get
            {
                // The answer is Yes without a SIM or when SIM security is anything but PINneeded;
                // PINneeded gives No.
                if (!IsSimPresent)
                {
                    return YesNoOptions.Yes;
                }

                if (MisaliaSettings.Profile.Sims.Current.SimSecurity == SimSecurity.PINneeded)
                {
                    return YesNoOptions.No;
                }
                else
                {
                    return YesNoOptions.Yes;
                }
            }
        }

        public YesNoOptions PinSaveOptions
        {
            get
            {
                // No when there is no current WAN profile or the profile does not save the PIN.
                if (MisaliaSettings.Profile.Wans.Current == null || !MisaliaSettings.Profile.Wans.Current.SavePin)
                {
                    return YesNoOptions.No;
                }
                else
                {
                    return YesNoOptions.Yes;
                }
            }
        }

        #endregion

        #region Service events

        private void UpdateWwanDeviceList()
        {
            logger.Log(TraceLevel.Verbose, "DEV Getting new device list!");

            // Refusing to reload while a reorder is unsaved keeps the moved list from being
            // replaced before UpdateMobileSequence persists it.
            if (sequenceChanged)
            {
                logger.Log(TraceLevel.Warning, "Sequence was changed and is not saved!");
                return;
            }

            wwanDevices = (serviceManager == null) ? null : this.serviceManager.DeviceManager.WanDevices;

            // With no device list the selection is cleared and the bearer falls back to mobile
            // broadband.
            if (wwanDevices == null)
            {
                SelectedDevice = null;
                prefWwanOption = PreferredWanConnection.mobilebroadband;
            }
            else
            {
                List<IGuiDevice> list = new List<IGuiDevice>(wwanDevices);
                // Contains uses the devices' equality, so a selection missing from the new list is
                // dropped. A null selection is assigned null again unless the list holds null,
                // which re-raises DevicePropertyChanged.
                if (!list.Contains(SelectedDevice))
                {
                    SelectedDevice = null;
                }

                if (!ShowAvailableNetworks)	//	should not change the value when show available networks is enabled, the network is not saved yet
                {
                    // The bearer comes from the current WAN profile, or is mobile broadband when
                    // there is none.
                    prefWwanOption = MisaliaSettings.Profile.Wans.Current != null ? MisaliaSettings.Profile.Wans.Current.PreferredConnection : PreferredWanConnection.mobilebroadband;
                }
            }

            //check if its needed to update selected device preferred connection
            if (SelectedDevice != null && DevicePropertyChanged != null)
            {
                ((DeviceEntry)selectedDevice).PreferredConnection = prefWwanOption;
                // Reached only with a selection and a subscriber. The entry's bearer has just been
                // overwritten with prefWwanOption, so without a subscriber the entry keeps its old
                // bearer.
                DevicePropertyChanged(this, EventArgs.Empty);
            }
        }


        /// <summary>
        /// Any service state change, whatever the service, triggers a full refresh.
        /// </summary>
        private void WwanStateChanged(object sender, EventArgs e)
        {
            UpdateWanDevices();
        }

        #endregion

        #region Private methods

        private IList<IGuiDevice> ListForDevice(IGuiDevice device)
        {
            if (device == null)
            {
                return null;
            }

            // Every device maps to the one mobile list. The cast yields null when MobileDevices is
            // null and throws InvalidCastException if the manager's enumerable is not an
            // IList<IGuiDevice>.
            return (IList<IGuiDevice>)MobileDevices;
        }

        private void OnDeviceMoved(IGuiDevice device, PriorizationDirection direction, int newIndex)
        {
            if (Moved != null)
            {
                Moved(this, new PriorizationChangedEventArgs<IGuiDevice>(direction, device, newIndex));
            }
        }

        #endregion Private methods

        #region Private members

        /// <summary>
        /// <c>IUltraCardModel</c>
        /// </summary>
        private readonly IUltraCardModel ultraCardModel;

        /// <summary>
        /// <c>IUserDialogsAdapter</c>
        /// </summary>
        private readonly IUserDialogsAdapter userDialogsAdapter;

        /// <summary>
        /// Visibility of GUI elements
        /// </summary>
        private readonly IGuiVisible imsiToolVisible;

        /// <summary>
        /// Visibility of GUI elements
        /// </summary>
        private readonly IGuiVisible ratToolVisible;

        /// <summary>
        /// Visibility of GUI elements
        /// </summary>
        private readonly IGuiVisible addToolVisible;
        
        /// <summary>
        /// Filled by UpdateWwanDeviceList; null means not loaded or unavailable, and MobileDevices
        /// then retries.
        /// </summary>
        private IEnumerable<IGuiDevice> wwanDevices = null;
        private IGuiDevice selectedDevice = null;
        /// <summary>
        /// Set by any setting edit through GetSelectedDeviceForUpdate and cleared once
        /// DoMobileDeviceActions has run the actions.
        /// </summary>
        private bool changed;
        /// <summary>
        /// Set by Move; while true, list refreshes are refused.
        /// </summary>
        private bool sequenceChanged;
        private bool isWorkinOnDevice;
        private IServiceManager serviceManager = null;

        /// <summary>
        /// Model-level preferred bearer, reloaded from the current WAN profile on each refresh.
        /// </summary>
        private PreferredWanConnection prefWwanOption;

        /// <summary>
        /// Published copy of the roaming-support flag, read by ImsiSwitchToolVisible.
        /// </summary>
        private bool imsiSwitchToolVisible;
        /// <summary>
        /// Staged by SetRoamI13yData and published by SetImsiOptions.
        /// </summary>
        private bool currentIsInternationRoamingSupported;
        private bool currentIsI13yRoaming;
        private ImsiSwitchOptions currentImsiOptions;

        #endregion Private members
    }
}
