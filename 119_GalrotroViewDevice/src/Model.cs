/*
 * Presents device data to the GUI and passes user actions on to core services. It builds the
 * mobile, WiFi and dial-up device lists, tracks one selected mobile device, reorders mobile
 * devices by priority, and runs the PIN-change and PIN-request toggle dialogs. The mobile list is
 * cached in wwanDevices and reloaded when the device manager raises UpdateWanDevices. A reorder
 * sets sequenceChanged, which blocks reloads until UpdateMobileSequence writes the new order to
 * core. DeviceManager must be assigned before the device lists, removal, enabling or IMSI
 * switching are used. Core PIN results are posted through the UI synchronization provider before
 * any dialog or message is shown.
 */
namespace Galrotro.View.Device
{
	using System.Collections.Generic;
	using System.Diagnostics;
	using System.Windows.Forms;
	using Galrotro.Contracts.Common;
	using Galrotro.Contracts.Model;
	using Galrotro.Core.Contracts;
	using Galrotro.LogEngine;
	using Galrotro.View.SecondaryWindows;
	using Resources = Galrotro.Resources;
	using Galrotro.Data.OPCO;
	using Galrotro.DataAccessor;
	using Galrotro.Data;
	using Galrotro.CommonDialogs;
	using Galrotro.Contracts.Adapter;
	using System;
	using System.Threading;
	using MisaliaAction = Galrotro.Base.Contracts.MisaliaAction;

	/// <summary>
	/// Handles matters concerning devices.
	/// </summary>
	internal sealed class Model : IMoveable<IGuiDevice>, IConnectionPreferencesModel, IDeviceModel, IModel, IPowerOptionsModel, IImsiModel, IPinOptionsModel
	{
		/// <summary>
		/// Event used to notify that the properties of the currently selected device (if any) have been changed.
		/// </summary>
		public event MisaliaAction DevicePropertyChanged;

		/// <summary>
		/// Raised by UpdateWanDevices after it has attempted to reload the mobile list from the
		/// device manager.
		/// </summary>
		public event MisaliaAction DeviceListUpdated;

		/// <summary>
		/// Lock the controls.
		/// </summary>
		public event EventHandler GetLocking;

		/// <summary>
		/// The logger.
		/// </summary>
		private readonly Logger logger = LoggerProvider.GetKnownLogger(KnownLoggerType.Gui);

		/// <summary>
		/// Cached mobile device list, filled lazily by MobileDevices or by a device manager update.
		/// It is a List built by ConvertAll, so ListForDevice can cast it to IList and Move can
		/// reorder it in place.
		/// </summary>
		private IEnumerable<IGuiDevice> wwanDevices;
		/// <summary>
		/// Holds only mobile devices: the SelectedDevice setter turns dial-up and old WiFi devices
		/// into null.
		/// </summary>
		private IGuiDevice selectedDevice;

		private readonly IL2WlanManager wlanManager;
		/// <summary>
		/// Set by Move and cleared once UpdateMobileSequence has sent the order to core. While it
		/// is set, GetWwanDeviceListFromCore keeps the cached list, so an unsaved order is not
		/// overwritten.
		/// </summary>
		private bool sequenceChanged;
		private bool isWorkingOnDevice = false;
		/// <summary>
		/// IMSI option staged by SetRoamI13YData. It only reaches ImsiOptions when SetImsiOptions
		/// copies it.
		/// </summary>
		private Galrotro.Contracts.Model.ImsiSwitchOptions currentImsiOptions;
		private readonly IUltraCardModel ultraCardModel;
		private readonly IUserDialogsModel userDialogsModel;

		/// <summary>
		/// Initializes a new Model.
		/// </summary>
		public Model(ICoreInstanceProvider coreInstanceProvider, IUserDialogsModel userDialogsModel, IProgressbarAdapter progressbarAdapter)
		{
			// Each service is resolved from the provider once and kept for the object's lifetime.
			// Global WiFi counts as allowed only if that service exists and reports that it is
			// allowed.
			this.coreInstanceProvider = coreInstanceProvider;
			this.ultraCardModel = coreInstanceProvider.GetInstanceOf<IUltraCardModel>();

			var guiVisibles = coreInstanceProvider.GetInstanceOf<IGuiVisibles>();
			this.wlanManager = coreInstanceProvider.GetInstanceOf<IL2WlanManager>();
			var globalWlanManager = coreInstanceProvider.GetInstanceOf<IL2GlobalWifi>();
			this.IsGlobalWiFiAllowed = globalWlanManager != null && globalWlanManager.IsAllowed();
			this.mobileCore = coreInstanceProvider.GetInstanceOf<IL2MobileCore>();
			// Core's PIN-change and PIN-toggle completions arrive in the handlers below. Every PIN
			// request from the PIN/PUK handler goes through OnPinRequired, the same path the
			// toggle flow uses.
			this.mobileCore.ChangingPinFinished += OnChangingPinFinished;
			this.mobileCore.TogglingPinRequestFinished += OnTogglingPinRequestFinished;
			this.pinPukHandler = coreInstanceProvider.GetInstanceOf<IPinPukHandler>();
			this.pinPukHandler.PinRequired += OnPinRequired;
			this.uiSynchronizationProvider = coreInstanceProvider.GetInstanceOf<IUiSynchronizationProvider>();

			this.progressbarAdapter = progressbarAdapter;

			// initialize pin dialogs
			lastDeviceIdForChangingPin = Guid.Empty;
			// While this flag is false, a toggle completion only removes the progress bar.
			// RequestPin sets it so that subscribers are notified.
			notifyAboutFinishedPinToggling = false;

			// Visibility entries are looked up by tool name. ImsiSwitchToolVisible consults the
			// IMSI entry.
			imsiToolVisible = guiVisibles["ImsiTool"];
			ratToolVisible = guiVisibles["DeviceRadioAccessTechnologyTool"];

			this.userDialogsModel = userDialogsModel;

			// deviceManager is still null here. Setting SelectedDevice to null therefore resets
			// the IMSI state and stops the ultra card resolver. Setting IsWorkingOnDevice to false
			// changes nothing, because the field is already false.
			SelectedDevice = null;
			sequenceChanged = false;
			IsWorkingOnDevice = false;

			// currentImsiOptions keeps its default enum value until SetRoamI13YData runs. The
			// published IMSI state starts as RoamGrecoNom with the switch tool hidden.
			ResetImsiOptions();
		}

		#region IMoveable

		/// <summary>
		/// <see cref="IMoveable{T}"/>.
		/// </summary>
		public event EventHandler<PriorizationChangedEventArgs<IGuiDevice>> Moved;

		/// <summary>
		/// <see cref="IMoveable{T}"/>.
		/// </summary>
		public void Move(PriorizationDirection direction, IGuiDevice device)
		{
			if (device == null)
			{
				logger.Log(TraceLevel.Warning, "DEV Cannot move, no device!");
				return;
			}

			// For any non-null device this is the mobile list, whatever the device type. A device
			// that is not in it is caught by the index check below.
			IList<IGuiDevice> deviceList = ListForDevice(device);

			// A single device has nowhere to move. An empty list passes this check, but IndexOf
			// then gives -1 and the bounds check rejects it.
			if (deviceList == null || deviceList.Count == 1)
			{
				logger.Log(TraceLevel.Warning, "DEV Cannot move, device not in any list or only one device exists!");
				return;
			}

			logger.Log(TraceLevel.Verbose, "Trying to move device ... {0}", device);

			var fromIndex = deviceList.IndexOf(device);
			// Up lowers the index and Down raises it. With four devices, the one at index 2 goes
			// to 1 when moved up and to 3 when moved down.
			var toIndex = direction == PriorizationDirection.Up ? (fromIndex - 1) : (fromIndex + 1);

			// Moving the first device up gives -1 and moving the last one down gives Count, so
			// both are rejected. A device not in the list has index -1 and is rejected as well.
			if (fromIndex < 0 || toIndex < 0 || toIndex >= deviceList.Count)
			{
				logger.Log(TraceLevel.Warning, "DEV Moving out of bounds!");
				return;
			}

			// Removing first and then inserting at toIndex works in both directions. With [A,B,C],
			// moving C up removes index 2 and inserts at 1, giving [A,C,B]. Moving B down removes
			// index 1 and inserts at 2 of the shortened list, giving [A,C,B] as well.
			deviceList.RemoveAt(fromIndex);
			deviceList.Insert(toIndex, device);

			// UpdateMobileSequence returns at once unless this flag is set. It clears the flag
			// after core has taken the new order.
			sequenceChanged = true;
			logger.Log(TraceLevel.Verbose, "DEV Device list updated!");

			UpdateMobileSequence();

			// Listeners get the new index only after core has been told the new order.
			OnDeviceMoved(device, direction, toIndex);
		}

		/// <summary>
		/// Dumps the current list of devices to the log (verbose level).
		/// </summary>
		/// <remarks>
		/// Stripped from builds, as it is a debugging method.
		/// </remarks>
		/// <param name="deviceList">The list of devices to log.</param>
		[Conditional("DEBUG")]
		private void DumpDeviceList(IList<IGuiDevice> deviceList)
		{
			var stepCounter = 0;

			logger.Log(TraceLevel.Verbose, "DumpDeviceList:");
			foreach (var dev in deviceList)
			{
				// Entries are numbered from zero, matching the indexes Move uses.
				logger.Log(TraceLevel.Verbose, "{0}. {1}", stepCounter++, dev);
			}
		}

		public ListPosition PositionOf(IGuiDevice item)
		{
			// Positions are always measured in the mobile list.
			IList<IGuiDevice> deviceList = ListForDevice(item);
			return PositionOf(deviceList, item);
		}

		/// <summary>
		/// Evaluates if an item is at the top of the given list, at the bottom or somewhere in between.
		/// </summary>
		/// <param name="items">The list containing the item.</param>
		/// <param name="item">The item to check position of.</param>
		/// <returns>Where the given item is in the list.</returns>
		public ListPosition PositionOf(IList<IGuiDevice> items, IGuiDevice item)
		{
			// Flags are combined, so a one-element list yields Top and Bottom together. In a list
			// of three, index 0 gives Top, index 2 gives Bottom and index 1 gives neither.
			var result = default(ListPosition);

			if (items.IndexOf(item) == 0)
			{
				result |= ListPosition.Top;
			}

			if (items.IndexOf(item) == items.Count - 1)
			{
				result |= ListPosition.Bottom;
			}

			return result;
		}

		#endregion

		public bool IsFunctionEnabled
		{
			get
			{
				// Assumes Misc holds CommonGuiSettings. The function counts as enabled when the
				// settings tab has no ribbon entry or that entry is visible.
				var ribbonSetting = ((CommonGuiSettings)OpcoSettings.Profile.Misc).RibbonSettings[RibbonTabType.SettingsTab];
				return ribbonSetting == null || ribbonSetting.Visible;
			}
		}

		public bool IsGlobalWiFiAllowed { get; set; }

		public IDeviceManager DeviceManager
		{
			set
			{
				deviceManager = value;

				// Removing before adding keeps a repeated assignment of the same manager from
				// subscribing these handlers twice.
				deviceManager.CheckLocking -= CheckLocking;
				deviceManager.CheckLocking += CheckLocking;

				deviceManager.UpdateWanDevices -= UpdateWanDevices;
				deviceManager.UpdateWanDevices += UpdateWanDevices;

				deviceManager.SetRoamI13yData += SetRoamI13YData;

				deviceManager.SignalCurrentDeviceChanges -= SendSignalUpdateTools;
				deviceManager.SignalCurrentDeviceChanges += SendSignalUpdateTools;
			}
		}

		/// <summary>
		/// Gets the known WiFi devices.
		/// </summary>
		public IEnumerable<IGuiDevice> WiFiDevices
		{
			get
			{
				// Returns null without a WLAN manager. Otherwise each read wraps every known name
				// in a new WlanOldDevice object, so results from two reads are different
				// instances.
				if (wlanManager == null)
				{
					return null;
				}

				var devices = new List<IGuiDevice>();

				var deviceNames = new List<string>();
				int resultCount;

				wlanManager.GetKnownDevices(deviceNames, out resultCount);

				foreach (var deviceName in deviceNames)
				{
					devices.Add(new Galrotro.View.Device.Device(DeviceType.WlanOldDevice, deviceName));
				}

				return devices;
			}
		}

		/// <summary>
		/// Gets the known DialUp devices.
		/// </summary>
		public IEnumerable<IGuiDevice> DialUpDevices
		{
			get
			{
				// Each read wraps every RAS device name in a new RasDevice object. This requires
				// DeviceManager to have been assigned.
				if (deviceManager.RasDevices == null)
				{
					return null;
				}

				var devices = new List<IGuiDevice>();

				foreach (string deviceName in deviceManager.RasDevices)
				{
					devices.Add(new Galrotro.View.Device.Device(DeviceType.RasDevice, deviceName));
				}

				return devices;
			}
		}

		/// <summary>
		/// Gets the known mobile devices.
		/// </summary>
		public IEnumerable<IGuiDevice> MobileDevices
		{
			get
			{
				// The list is loaded on first access only. Later reloads come from
				// UpdateWanDevices.
				if (wwanDevices == null)
				{
					this.GetWwanDeviceListFromCore();
				}

				return wwanDevices;
			}
		}

		public bool IsWorkingOnDevice
		{
			get
			{
				// The getter also pushes the cached flag to the device manager, which keeps a
				// manager assigned after the flag was set in step.
				if (deviceManager != null)
				{
					deviceManager.IsWorkingOnDevice = isWorkingOnDevice;
				}

				return isWorkingOnDevice;
			}
			set
			{
				// The value is forwarded to the manager even when it is unchanged.
				if (deviceManager != null)
				{
					deviceManager.IsWorkingOnDevice = value;
				}

				if (isWorkingOnDevice != value)
				{
					isWorkingOnDevice = value;

					// Only the change from working to not working commits pending device actions
					// and the new order, and stops the ultra card resolver.
					if (!isWorkingOnDevice)
					{
						SaveChanges();
						ultraCardModel.StopResolving();
					}
				}
			}
		}

		public bool ChangingRatPreferenceIsAllowed
		{
			get
			{
				return mobileCore.ChangingRatPreferenceIsAllowed;
			}
		}

		#region Business logic

		public void SaveChanges()
		{
			// Per-device actions run before the sequence update. Both work on the cached mobile
			// list.
			DoMobileDeviceActions();
			UpdateMobileSequence();
		}

		private void DoMobileDeviceActions()
		{
			// Only entries that implement IDeviceEntry can push their changes to core.
			foreach (IGuiDevice device in MobileDevices)
			{
				var entry = device as IDeviceEntry;

				if (entry != null)
				{
					// Actions are performed in core.
					entry.UpdateCore();
				}
			}
		}

		/// <summary>
		/// Updates the mobile device sequence in core.
		/// </summary>
		private void UpdateMobileSequence()
		{
			if (!sequenceChanged)
			{
				return;
			}

			// Sends the cached list in its current order, as rearranged by Move.
			mobileCore.UpdateMobileSequence(MobileDevices);

			sequenceChanged = false;
		}

		private void UpdateWanDevices()
		{
			// If an unsaved reorder is pending, the reload is skipped, but listeners are still
			// notified.
			this.GetWwanDeviceListFromCore();

			if (this.DeviceListUpdated != null)
			{
				DeviceListUpdated();
			}
		}

		#endregion

		/// <summary>
		/// <see cref="IDeviceModel"/>.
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

				if (value != null)
				{
					// Dial-up and old WiFi devices cannot be selected. Assigning one clears the
					// selection.
					if (value.DeviceType == DeviceType.RasDevice || value.DeviceType == DeviceType.WlanOldDevice)
					{
						selectedDevice = null;
					}
				}

				if (selectedDevice != null && selectedDevice.IsCurrent)
				{
					// We cannot start resolving the selected device without results
					// from the list resolver. The ImsiUpdated event also updates IMSI grid.
					if (ImsiUpdated != null)
					{
						// Update IMSI grid (option tool).
						// Less concurrency in core.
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

				// Raised on every assignment, even when the same device is assigned again.
				TriggerDevicePropertyChanged();
			}
		}

		/// <summary>
		/// <see cref="IDeviceModel"/>.
		/// </summary>
		public void RemoveDevice(IGuiDevice device)
		{
			// This goes through the SelectedDevice setter. A dial-up or old WiFi device leaves
			// selectedDevice null, so the IsCurrent check below is made only for a selected device.
			SelectedDevice = device;
			// Assigning the device changes the selection and raises DevicePropertyChanged before
			// the removal dialog appears. The connected device is refused.
			if (selectedDevice != null && selectedDevice.IsCurrent)
			{
				DisplayMessages.DisplayInformationMessage(Resources.Strings.CannotRemoveCurrentDevice);
				return;
			}

			using (var frm = new frmRemoveDevice())
			{
				frm.SelectedDevice = device.Name;
				// The dialog is owned by the main form. The device is removed only when the user
				// confirms with OK.
				DialogResult dlgRes = frm.ShowDialog(userDialogsModel.MainForm);

				if (dlgRes == DialogResult.OK)
				{
					deviceManager.BlRemoveDevice(device);
				}
			}
		}

		/// <summary>
		/// Enables or disables a mobile device.
		/// </summary>
		/// <param name="device">The device to enable or disable.</param>
		/// <param name="enable">true to enable, false to disable.</param>
		public void EnableDisableMobileDevice(IGuiDevice device, bool enable)
		{
			var mobile = device as IGuiMobileDevice;
			// Devices that are not mobile devices are ignored silently.
			if (mobile == null)
			{
				return;
			}

			deviceManager.EnableDisableMobileDevice(mobile, enable);
		}

		private void CheckLocking()
		{
			if (GetLocking != null)
			{
				// Passes the device manager's locking check on to GetLocking subscribers, with
				// this model as the sender.
				GetLocking(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// <see cref="IDeviceModel"/>.
		/// </summary>
		public event EventHandler ImsiUpdated;
		/// <summary>
		/// Published IMSI option. It changes only through SetImsiOptions or ResetImsiOptions.
		/// </summary>
		public ImsiSwitchOptions ImsiOptions { get; private set; }

		private readonly IGuiVisible imsiToolVisible;
		private IDeviceManager deviceManager;
		/// <summary>
		/// Published copy of the staged roaming-support flag.
		/// </summary>
		private bool imsiSwitchToolVisible = false;

		private readonly IGuiVisible ratToolVisible;

		public bool ImsiSwitchToolVisible
		{
			get
			{
				// The result is false while the published flag is false. If the flag is true and
				// no visibility entry exists, the result is true. Otherwise the entry's
				// VisibleAllowed decides.
				bool result = imsiSwitchToolVisible;
				if (imsiToolVisible != null)
				{
					if (result)
					{
						result = imsiToolVisible.VisibleAllowed;
					}
				}

				return result;
			}
		}

		public bool IsI13yRoaming { get; private set; }

		public void ChooseImsiSwitchMode(ImsiSwitchOptions option, bool value)
		{
			// Only RoamI13y has an action. Any other option is ignored.
			switch (option)
			{
				case ImsiSwitchOptions.RoamI13y:
					{
						deviceManager.RoamI13y(value);
						break;
					}
			}
		}

		/// <summary>
		/// Values staged by SetRoamI13YData and published by SetImsiOptions.
		/// </summary>
		private bool currentIsInternationRoamingSupported = false;
		private bool currentIsI13yRoaming = false;

		private void SetRoamI13YData(State connectionState, ImsiType internationalRoaming)
		{
			logger.Log(TraceLevel.Info, "I13yRoaming: " + internationalRoaming);

			switch (internationalRoaming)
			{
				case ImsiType.International:
				case ImsiType.I13y:
					{
						// International maps to RoamGrecoNom and I13y maps to RoamI13y. For
						// example, I13y while Connected gives RoamI13y with roaming active.
						currentImsiOptions = internationalRoaming ==
							ImsiType.International ? Galrotro.Contracts.Model.ImsiSwitchOptions.RoamGrecoNom : Galrotro.Contracts.Model.ImsiSwitchOptions.RoamI13y;

						// Roaming counts as active only in the five listed connection states. Any
						// other state, such as a disconnected one, leaves it false.
						currentIsI13yRoaming = connectionState == State.Connected || connectionState == State.Connecting ||
							connectionState == State.Disconnecting || connectionState == State.InOeration || connectionState == State.Suspended;

						break;
					}
				default:
					{
						currentImsiOptions = Galrotro.Contracts.Model.ImsiSwitchOptions.RoamGrecoNom;
						currentIsI13yRoaming = false;
						break;
					}
			}

			// Support is assumed for every type except Unknown. Unknown yields RoamGrecoNom, no
			// roaming and a hidden switch tool.
			currentIsInternationRoamingSupported = internationalRoaming != ImsiType.Unknown;

            // The delegate is copied to a local, so a handler removed between the null check and
            // the call cannot cause a null call. Values are published only for the current
            // selected device. Otherwise they stay staged until the SelectedDevice setter
            // publishes them.
            var imsiUpdatedEvent = ImsiUpdated;
            if (selectedDevice != null && selectedDevice.IsCurrent && imsiUpdatedEvent != null)
            {
                SetImsiOptions();
                imsiUpdatedEvent(this, EventArgs.Empty);
            }
		}

		/// <summary>
		/// <see cref="IImsiModel"/>.
		/// </summary>
		public void SetImsiOptions()
		{
			// Copies the staged roaming values into the published properties that the IMSI tool
			// reads.
			IsI13yRoaming = currentIsI13yRoaming;
			imsiSwitchToolVisible = currentIsInternationRoamingSupported;
			ImsiOptions = currentImsiOptions;
		}

		private void ResetImsiOptions()
		{
			// Restores the published defaults but leaves the staged values alone. Selecting the
			// current device again can therefore republish them.
			IsI13yRoaming = false;
			imsiSwitchToolVisible = false;
			ImsiOptions = Galrotro.Contracts.Model.ImsiSwitchOptions.RoamGrecoNom;
		}

		/// <summary>
		/// <see cref="IPowerOptionsModel"/>.
		/// </summary>
		public void SetPowerMode(PowerOptions option, bool value)
		{
			// Does nothing without a selection. Options other than the two below are ignored.
			if (selectedDevice == null)
			{
				return;
			}

			var entry = selectedDevice as IDeviceEntry;

			switch (option)
			{
				case Galrotro.Contracts.Model.PowerOptions.DisableOnExit:
					{
						entry.SetDisableOnExit(value);
						break;
					}
				case Galrotro.Contracts.Model.PowerOptions.EnableOnStart:
					{
						entry.SetEnableOnStart(value);
						break;
					}
			}
		}

		public PreferredWanConnection PreferredWanConnection
		{
			get
			{
				// Reports None when no device is selected. Otherwise the selection is read as an
				// IDeviceEntry.
				if (selectedDevice == null)
				{
					return PreferredWanConnection.None;
				}

				return ((IDeviceEntry)selectedDevice).PreferredConnection;
			}
			private set
			{
				// Assignments without a selection are dropped.
				if (selectedDevice == null)
				{
					return;
				}

				((IDeviceEntry)selectedDevice).SetPreferredConnection(value);
			}
		}

		public PreferredWanConnection SupportedConnectionPreferences
		{
			get
			{
				if (selectedDevice == null)
				{
					return PreferredWanConnection.None;
				}

				return ((IDeviceEntry)selectedDevice).SupportedConnectionPreferences;
			}
		}

		private void SendSignalUpdateTools()
		{
			// A change signal from the device manager reaches listeners only while a device is
			// selected.
			if (this.selectedDevice != null)
			{
				this.TriggerDevicePropertyChanged();
			}
		}

		public void SetPreferredBearer(PreferredWanConnection option)
		{
			// Goes through the private setter, so it has no effect without a selection.
			PreferredWanConnection = option;
		}

		public void EditRasDevice()
		{
			deviceManager.EditRasDevice();
		}

		private void PinOptionsUpdated()
		{
			// Called after a toggle completes, so the option tools re-read the PIN state.
			this.TriggerDevicePropertyChanged();
		}

		/// <summary>
		/// Used by ConvertAll to turn core entries into GUI devices. IDeviceEntry converts
		/// implicitly, so the same objects are returned.
		/// </summary>
		static System.Converter<IDeviceEntry, IGuiDevice> ToGuiDevice = delegate(IDeviceEntry device)
		{
			return device;
		};

		public bool SelectedMobileDeviceIsCurrentAndActive
		{
			get
			{
				// True only for a selected device that is current and whose entry reports
				// ActivityMode.Up.
				if (selectedDevice == null || !selectedDevice.IsCurrent)
				{
					return false;
				}

				var mobile = selectedDevice as IDeviceEntry;
				if (mobile == null || mobile.Status != ActivityMode.Up)
				{
					return false;
				}

				return true;
			}
		}

		public bool CurrentSimHasSecurity
		{
			get
			{
				// With no SIM the result is false. Any security level other than None counts as
				// security.
				var sim = mobileCore.CurrentSim;

				if (sim == null)
				{
					return false;
				}

				var security = sim.SimSecurity;

				return security != SimSecurity.None;
			}
		}

		public IL2MobileSimPinOptions GetPinOptions(Guid deviceId)
		{
			return mobileCore.GetPinOptions(deviceId);
		}

		public void SetSavePinOption(Guid deviceId, bool pinShouldBeSaved)
		{
			mobileCore.SetSavePinOption(deviceId, pinShouldBeSaved);
		}

		#region NEW PIN METHODS

		public void ChangePinCode(Guid deviceId)
		{
			int remainingPinAttempts;
			// Core decides whether the PIN may change and reports the attempts left. A refusal
			// shows the disconnect-first warning.
			bool success = mobileCore.IsChangingPinAllowed(deviceId, out remainingPinAttempts);
			if (!success)
			{
				logger.Log(TraceLevel.Warning, "{0}: The user cannot change the PIN because it is not allowed.", "Model.ChangePinCode");
				DisplayMessages.DisplayWarningMessage(Resources.Strings.DisconnBeforeChangePIN);
				return;
			}

			// Stored so that a failed change, reported later by core, can be retried on the same
			// device.
			lastDeviceIdForChangingPin = deviceId;
			ChangePin(deviceId, remainingPinAttempts);
		}

		private void ChangePin(Guid deviceId, int remainingPinAttempts)
		{
			var parameters = string.Format("deviceId={0}; remainingPinAttempts={1}", deviceId.ToString(), remainingPinAttempts.ToString());

			using (new Tracer(parameters))
			{
				try
				{
					// ChangePinRequested handlers fill in arguments.Result during the call. The
					// result is read immediately after the event returns.
					IChangePinArguments arguments = new ChangePinArguments(remainingPinAttempts);

					InvokeChangePinRequestedInGui(arguments);
					ChangedPinEnteredInGui(deviceId, arguments.Result);
				}
				catch (Exception ex)
				{
					// Any failure in the dialog or in handing off to core is reported to the user,
					// not thrown.
					DisplayMessages.ReportError(ex);
				}
			}
		}

		public event Action<IChangePinArguments> ChangePinRequested;

		private void InvokeChangePinRequestedInGui(IChangePinArguments arguments)
		{
			if (ChangePinRequested != null)
			{
				ChangePinRequested(arguments);
			}
		}

		private void ChangedPinEnteredInGui(Guid deviceId, IChangePinResult result)
		{
			// Cancelling ends the flow without contacting core.
			if (result.PinGiven == false)
			{
				logger.Log(TraceLevel.Warning, "{0}: The user has cancelled changing the PIN.", "Model.ChangedPinEnteredInGui");
				// Just close everything then in that case
				return;
			}

			logger.Log(TraceLevel.Info, "{0}: The user has started action in core to change PIN.", "Model.ChangedPinEnteredInGui");
			// The change runs in core. Its outcome arrives later through OnChangingPinFinished.
			mobileCore.ChangePin(deviceId, result.OldPin, result.NewPin);
		}

		private Guid lastDeviceIdForChangingPin;

		private void OnChangingPinFinished(bool success)
		{
			// Runs as a core event handler, so exceptions are logged instead of being passed back
			// into core.
			try
			{
				logger.Log(TraceLevel.Verbose, "Model.OnChangingPinFinished: success={0}", success.ToString());
				ChangePinResponseInGui(success);
			}
			catch (Exception ex)
			{
				logger.Log(TraceLevel.Error, ex);
			}
		}

		private void ChangePinResponseInGui(bool success)
		{
			// Runs on the UI thread once posted. Success shows a message. Failure checks the
			// stored device again and reopens the dialog with the new attempt count. This repeats
			// until the change succeeds, the user cancels or core refuses.
			SendOrPostCallback callback = delegate
				{
					if (success)
					{
						logger.Log(TraceLevel.Info, "{0}: PIN was changed with success.", "Model.ChangePinResponseInGui");
						DisplayMessages.DisplayInformationMessage(Resources.Strings.PinChanged);
					}
					else
					{
						int remainingPinAttempts;
						bool success1 = mobileCore.IsChangingPinAllowed(lastDeviceIdForChangingPin, out remainingPinAttempts);
						if (!success1)
						{
							logger.Log(TraceLevel.Warning, "{0}: We cannot again try to change the PIN because it is not allowed.", "Model.ChangePinResponseInGui");
							return;
						}

						ChangePin(lastDeviceIdForChangingPin, remainingPinAttempts);
					}
				};

			uiSynchronizationProvider.Post(callback);
		}

		public event Action<IPinRequiredArguments> PinRequired;
		public event Action<bool> TogglePinRequiredFinished;

		public bool RequestPin(Guid deviceId, bool pinShouldBeEnabled)
		{
			// Marks this toggle so that its completion notifies TogglePinRequiredFinished and the
			// option tools.
			notifyAboutFinishedPinToggling = true;
			bool result = ToggleRequestPin(deviceId, pinShouldBeEnabled);
			return result;
		}

		private bool ToggleRequestPin(Guid deviceId, bool pinShouldBeEnabled)
		{
			logger.Log(TraceLevel.Verbose, "ToggleRequestPin: enter");
			try
			{
				bool isPinEnabled;
				int remainingPinAttempts;
				bool savePinAllowed;
				bool savePin;
				// Core reports whether toggling is allowed, the current PIN-request state, the
				// attempts left and the save-PIN options used to prepare the dialog.
				bool success = mobileCore.IsTogglingPinAllowed(deviceId, out isPinEnabled, out remainingPinAttempts, out savePinAllowed, out savePin);

				// Nothing changes when core refuses or when the PIN request is already in the
				// wanted state, for example already enabled when enabling is asked for.
				if (success == false || isPinEnabled == pinShouldBeEnabled)
				{
					DisplayMessages.DisplayInformationMessage(Resources.Strings.StringReqPinNotChanged);

					return false;
				}

				IPinRequiredArguments arguments = new PinRequiredArguments
				{
					SavePinAllowed = savePinAllowed,
					SavePin = savePin,
					AttemptsRemaining = remainingPinAttempts,
					IsToggleRequestPin = true
				};
				// Goes through the same path as PIN requests from the PIN/PUK handler. Handlers
				// fill in arguments.Result before it is read below.
				OnPinRequired(arguments);

				IPinRequiredResult result = arguments.Result;
				if (result.PinGiven == false)
				{
					return false;
				}

				bool continueToggle = true;

				// Disabling the PIN request needs a second confirmation from the user. Enabling
				// does not.
				if (pinShouldBeEnabled == false)
				{
					bool answer = DisplayMessages.DisplayQuestion((Resources.Strings.StringReqPinWarning));

					if (answer == false)
					{
						continueToggle = false;
					}
				}

				if (continueToggle == false)
				{
					return false;
				}

				logger.Log(TraceLevel.Info, "TogglePinRequest: {0}", pinShouldBeEnabled.ToString());
				// The progress bar appears before the core call, as its result may arrive at once.
				// OnTogglePinRequiredFinished removes it.
				OnTogglePinRequiredStart();
				mobileCore.TogglePinRequest(deviceId, result.Pin, pinShouldBeEnabled);
			}
			catch (Exception ex)
			{
				logger.Log(TraceLevel.Error, ex, "ToggleRequestPin");
				return false;
			}

			// True means the request was sent to core. The actual outcome comes later in
			// OnTogglingPinRequestFinished.
			return true;
		}

		private void OnPinRequired(IPinRequiredArguments arguments)
		{
			try
			{
				logger.Log(TraceLevel.Verbose, "Model.OnPinRequired: arguments={0}", arguments.ToString());

				// Any pending PIN progress bar is removed before the PIN dialog opens.
				progressbarAdapter.RemoveProgressbar(ProgressbarType.PinRequired);

				InvokePinRequired(arguments);
			}
			catch (Exception ex)
			{
				logger.Log(TraceLevel.Error, ex);
			}
		}

		private void InvokePinRequired(IPinRequiredArguments arguments)
		{
			if (PinRequired != null)
			{
				PinRequired(arguments);
			}
		}

		private void OnTogglePinRequiredStart()
		{
			try
			{
				logger.Log(TraceLevel.Verbose, "Model.OnTogglePinRequiredStart");

				progressbarAdapter.ShowGenericProgressBar(ProgressbarType.TogglePinRequired, Resources.Strings.ProgressBarTogglePinRequired);
			}
			catch (Exception ex)
			{
				logger.Log(TraceLevel.Error, ex);
			}
		}

		/// <summary>
		/// Core's toggle completion first clears the progress bar and notifies listeners. It then
		/// posts the user message to the UI thread.
		/// </summary>
		private void OnTogglingPinRequestFinished(bool success)
		{
			try
			{
				logger.Log(TraceLevel.Verbose, "OnTogglingPinRequestFinished: {0}", success);

				OnTogglePinRequiredFinished(success);

				uiSynchronizationProvider.Post(delegate
					{
						if (success)
						{
							DisplayMessages.DisplayInformationMessage(Resources.Strings.StringReqPinChanged);
						}
						else
						{
							DisplayMessages.DisplayWarningMessage(Resources.Strings.StringReqPinNotChanged);
						}
					});
			}
			catch (Exception ex)
			{
				logger.Log(TraceLevel.Error, ex);
			}
		}

		private void OnTogglePinRequiredFinished(bool success)
		{
			try
			{
				logger.Log(TraceLevel.Verbose, "Model.OnTogglePinRequiredFinished");

				// The progress bar is removed even for toggles that were not started by
				// RequestPin.
				progressbarAdapter.RemoveProgressbarSynchronized(ProgressbarType.TogglePinRequired);

				if (notifyAboutFinishedPinToggling == false)
				{
					return;
				}

				// The flag is cleared before notifying, so each RequestPin produces at most one
				// notification.
				notifyAboutFinishedPinToggling = false;

				if (TogglePinRequiredFinished != null)
				{
					TogglePinRequiredFinished(success);
				}

				PinOptionsUpdated();
			}
			catch (Exception ex)
			{
				logger.Log(TraceLevel.Error, ex);
			}
		}

		private bool notifyAboutFinishedPinToggling;

		#region Tools

		/// <summary>
		/// Reads the mobile device list from the device manager.
		/// </summary>
		private void GetWwanDeviceListFromCore()
		{
			logger.Log(System.Diagnostics.TraceLevel.Verbose, "DEV Getting new device list!");

			// Reloading now would discard the order set by Move before core has stored it.
			if (sequenceChanged)
			{
				logger.Log(TraceLevel.Warning, "Sequence was changed and is not saved!");
				return;
			}

			var tempList = new List<IDeviceEntry>();
			// The device manager fills the list. The converted List replaces the cache, so
			// previously returned lists are no longer updated.
			deviceManager.GetalvoZoDevices(tempList);
			wwanDevices = tempList.ConvertAll(ToGuiDevice);

			var wanDevices = new List<IGuiDevice>(this.wwanDevices);

			// Sometimes a selected device is removed during device updates (see DE2098). 
			if (!wanDevices.Contains(SelectedDevice))
			{
				// The setter resets the IMSI state, stops the resolver and raises
				// DevicePropertyChanged. With no selection, Contains(null) is false, so this also
				// runs.
				SelectedDevice = null;
			}

			if (SelectedDevice != null)
			{
				// A selection that survived the reload makes listeners refresh its properties.
				TriggerDevicePropertyChanged();
			}
		}

		private void TriggerDevicePropertyChanged()
		{
			var propertyChanged = DevicePropertyChanged;
			if (propertyChanged != null)
			{
				propertyChanged();
			}
		}

		/// <summary>
		/// Gets the list for the provided device.
		/// Returns null if the device could not be found in any list.
		/// </summary>
		private IList<IGuiDevice> ListForDevice(IGuiDevice device)
		{
			if (device == null)
			{
				return null;
			}

			// Casts the cached mobile list so that Move and PositionOf can work with indexes.
			return (IList<IGuiDevice>)MobileDevices;
		}

		private void OnDeviceMoved(IGuiDevice device, PriorizationDirection direction, int newIndex)
		{
			if (this.Moved != null)
			{
				// Tells listeners the direction, the device and its new index after a successful
				// move.
				Moved(this, new PriorizationChangedEventArgs<IGuiDevice>(direction, device, newIndex));
			}
		}

		private readonly ICoreInstanceProvider coreInstanceProvider;

		#endregion

		private readonly IL2MobileCore mobileCore;
		private readonly IPinPukHandler pinPukHandler;
		private readonly IUiSynchronizationProvider uiSynchronizationProvider;
		private readonly IProgressbarAdapter progressbarAdapter;

		#endregion
	}
}
