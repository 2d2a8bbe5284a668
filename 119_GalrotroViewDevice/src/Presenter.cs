/*
 * Drives the device page, linking the device view, the device model, locking, PIN options and the
 * UltraCard model. The constructor builds the ribbon tab and its two group presenters and
 * subscribes to model events for the presenter's lifetime. Activate adds the view and model
 * handlers that Deactivate later removes. Model.IsWorkingOnDevice is true while the page is active
 * and not suspended. User actions on the view call the model, and model events feed back into the
 * view or into a settings dialog that is open.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using Galrotro.Base.Contracts;
using Galrotro.Contracts.Common;
using Galrotro.Contracts.Model;
using Galrotro.Contracts.Presenter;
using Galrotro.Contracts.View;
using Galrotro.Core.Contracts;
using Galrotro.Data;
using Galrotro.DataAccessor;
using Galrotro.LogEngine;
using Galrotro.Resources;
using Galrotro.View.Shared;

namespace Galrotro.View.Device
{
    internal sealed class Presenter : SuspendableFunctionProviderBase<IDevicePageView, IDeviceModel>, IPriorizable, IDevicePresenter, IRequiresModelUpdates
    {

        private readonly Logger logger;
        private readonly ILockingModel lockingModel;
        private readonly IPinOptionsModel pinOptionsModel;
        private readonly IUltraCardModel ultraCardModel;
        /// <summary>
        /// Set only while ShowSettingsDialog has its dialog open, and null otherwise. The PIN
        /// option, RAT preference and UltraCard handlers check it before forwarding.
        /// </summary>
        private DeviceSettingsBase settingsView;
        private readonly DevicesRibbonTab deviceRibbonTab;
        private readonly DeviceGroupPresenter deviceGroupPresenter;
        private readonly SoftwareGroupPresenter softwareGroupPresenter;
        private readonly IUiSynchronizationProvider synchronizer;

        public event Action<ServiceEventArgs> SelectionChanged;

        /// <summary>
        /// Throws ArgumentNullException when pinOptionsModel is null or when the provider returns
        /// no IUltraCardModel. The event subscriptions made here are never removed.
        /// </summary>
        public Presenter(IDevicePageView view, IDeviceModel model, IImsiModel imsiModel, IPinOptionsModel pinOptionsModel, string displayName, ILockingModel lockingModel, ICoreInstanceProvider coreInstanceProvider, IToolbar toolbar)
            : base(view, model, displayName)
        {
            logger = LoggerProvider.GetKnownLogger(KnownLoggerType.DatabaseSQLite);
            this.lockingModel = lockingModel;
            this.lockingModel.LockingChanged += LockingChanged;
            // The model's GetLocking event triggers the same lock recompute as a locking change.
            Model.GetLocking += LockingChanged;
            if (pinOptionsModel == null)
                throw new ArgumentNullException("pinOptionsModel");
            this.pinOptionsModel = pinOptionsModel;
            ultraCardModel = coreInstanceProvider.GetInstanceOf<IUltraCardModel>();
            if (ultraCardModel == null)
                throw new ArgumentNullException("ultraCardModel");

            // The tab is kept both as Function and in a field, so its ribbon groups and tools can
            // be passed to the group presenters.
            Function = deviceRibbonTab = new DevicesRibbonTab(toolbar);
            deviceGroupPresenter = new DeviceGroupPresenter(Model, coreInstanceProvider, deviceRibbonTab.DeviceRibbonGroup.DeleteDeviceTool);
            softwareGroupPresenter = new SoftwareGroupPresenter(imsiModel, Model, this.deviceRibbonTab.SoftwareRibbonGroup.ImsiSwitchTool, this.deviceRibbonTab.SoftwareRibbonGroup);
            synchronizer = coreInstanceProvider.GetInstanceOf<IUiSynchronizationProvider>();
            this.pinOptionsModel.PinOptionsChanged += OnPinOptionsChanged;
            Model.RatPreferencesChanged += OnRatPreferencesChanged;
        }

        protected override void OnFunctionChanged(IFunction function)
        {
            base.OnFunctionChanged(function);
            if (function == null)
            {
                return;
            }
            // The tab is shown only when the model reports the function as enabled. A null
            // function is skipped.
            function.Visible = Model.IsFunctionEnabled;
        }

        /// <summary>
        /// The view is filled before any handlers are attached. Each subscription here is removed
        /// in Deactivate, so a handler added here without a matching removal would fire once more
        /// for every activation. The page starts with no selected device and the move panel set to
        /// ListPosition.OnlyElement.
        /// </summary>
        protected override void Activate()
        {
            Model.IsWorkingOnDevice = true;
            View.Init(Model.MobileDevices, Model.DialUpDevices, OpcoSettings.Profile.Features.DialUp, Model.IsGlobalWiFiAllowed, Model.WiFiDevices);
            UpdateView();
            var moveable = (IMoveable<IGuiDevice>)Model;
            moveable.Moved += DeviceMoved;
            View.SelectedDeviceChanged += SelectedDeviceChanged;
            Model.DeviceListUpdated += UpdateView;
            View.DeviceEnabledChanged += DeviceEnabledChanged;
            View.MoveSelectedItem += Move;
            View.ShowSettingsDialog += ShowEditSettingsDialog;
            ultraCardModel.UltraCardOptionsUpdated += UpdateUltraCardOptions;
            Model.SelectedDevice = null;
            View.UpdateUpDownPanel(ListPosition.OnlyElement);
            base.Activate();
        }

        protected override void Deactivate()
        {
            // Base deactivation runs first; the handlers removed below mirror the ones Activate
            // added.
            base.Deactivate();
            Model.IsWorkingOnDevice = false;
            var moveable = (IMoveable<IGuiDevice>)Model;
            moveable.Moved -= DeviceMoved;
            View.ShowSettingsDialog -= ShowEditSettingsDialog;
            View.SelectedDeviceChanged -= SelectedDeviceChanged;
            Model.DeviceListUpdated -= UpdateView;
            View.DeviceEnabledChanged -= DeviceEnabledChanged;
            View.MoveSelectedItem -= Move;
            ultraCardModel.UltraCardOptionsUpdated -= UpdateUltraCardOptions;
        }

        public void UpdateModel()
        {
            Model.SaveChanges();
        }

        /// <summary>
        /// Suspend and resume toggle only the working flag and leave the event subscriptions in
        /// place.
        /// </summary>
        protected override void DoSuspendSteps()
        {
            Model.IsWorkingOnDevice = false;
        }

        protected override void DoResumeSteps()
        {
            Model.IsWorkingOnDevice = true;
        }

        /// <summary>
        /// The view is not touched here. It follows through DeviceMoved when the model raises
        /// Moved.
        /// </summary>
        public void Move(PriorizationDirection direction)
        {
            ((IMoveable<IGuiDevice>)Model).Move(direction, View.SelectedDevice);
        }

        public void RemoveDevice()
        {
            Model.RemoveDevice(View.SelectedDevice);
        }

        public void ChooseImsiSwitchMode(ImsiSwitchOptions option, bool value)
        {
            pinOptionsModel.ChooseImsiSwitchMode(option, value);
        }

        private void UpdateView()
        {
            var moveable = (IMoveable<IGuiDevice>)Model;
            View.UpdateDevices(Model.MobileDevices, Model.DialUpDevices, moveable, OpcoSettings.Profile.Features.DialUp, Model.WiFiDevices);
        }

        private void DeviceEnabledChanged(IGuiDevice device, bool enabledChecked)
        {
            // The checkbox value is negated before it reaches the model: enabledChecked true gives
            // enable false, and false gives true.
            bool enable = !enabledChecked;
            Model.EnableDisableMobileDevice(device, enable);
            Model.SelectedDevice = device;
        }

        private void DeviceMoved(object sender, PriorizationChangedEventArgs<IGuiDevice> pe)
        {
            // RAS and home Wi-Fi devices are ignored here, so the view does not move them and the
            // up/down panel stays as it was.
            switch (pe.Item.DeviceType)
            {
                case DeviceType.RasDevice:
                case DeviceType.HomeWiFi:
                    return;
            }
            var moveable = (IMoveable<IGuiDevice>)Model;
            View.DeviceMoved(pe.Direction, pe.Item);
            View.UpdateUpDownPanel(moveable.PositionOf(pe.Item));
        }

        private void SelectedDeviceChanged(IGuiDevice device)
        {
            // Selecting a RAS or home Wi-Fi device does not change Model.SelectedDevice or the
            // up/down panel.
            switch (device.DeviceType)
            {
                case DeviceType.RasDevice:
                case DeviceType.HomeWiFi:
                    return;
            }
            var moveable = (IMoveable<IGuiDevice>)Model;
            Model.SelectedDevice = device;
            View.UpdateUpDownPanel(moveable.PositionOf(device));
            Model.SelectedDevice = device;
        }

        private void LockingChanged()
        {
            // The page is enabled only while the lock for "Device" is off, and the view follows
            // the function's state.
            Function.IsEnabled = !lockingModel.LockView("Device");
            View.Enabled = Function.IsEnabled;
        }

        /// <summary>
        /// Exceptions from the open dialog are logged and swallowed, so the code that raised
        /// PinOptionsChanged never sees them.
        /// </summary>
        private void OnPinOptionsChanged()
        {
            try
            {
                if (settingsView != null)
                {
                    logger.Log(TraceLevel.Info, "{0}: updating GUI", "Presenter.OnPinOptionsChanged");
                    settingsView.OnPinOptionsChanged();
                }
                else
                {
                    logger.Log(TraceLevel.Info, "{0}: no GUI", "Presenter.OnPinOptionsChanged");
                }
            }
            catch (Exception e)
            {
                logger.Log(TraceLevel.Error, e);
            }
        }

        private void OnRatPreferencesChanged()
        {
            try
            {
                if (settingsView != null)
                {
                    logger.Log(TraceLevel.Info, "{0}: updating GUI", "Presenter.OnRatPreferencesChanged");
                    settingsView.OnRatPreferencesChanged();
                }
                else
                {
                    logger.Log(TraceLevel.Info, "{0}: no GUI", "Presenter.OnRatPreferencesChanged");
                }
            }
            catch (Exception e)
            {
                logger.Log(TraceLevel.Error, e);
            }
        }

        /// <summary>
        /// Called directly before FinishingPreferredWanConnectionChange in the dialog's handler, so
        /// the flag always ends true.
        /// </summary>
        private void CausingPreferredWanConnectionChange()
        {
            Model.IsWorkingOnDevice = false;
        }

        private void FinishingPreferredWanConnectionChange()
        {
            Model.IsWorkingOnDevice = true;
        }

        /// <summary>
        /// A null device is ignored. Otherwise the device becomes the selection before dispatch.
        /// RAS devices open the model's own editor, home Wi-Fi opens nothing, and every other type
        /// goes to ShowSettingsDialog. If such a device is not an IDeviceEntry, the as cast yields
        /// null and nothing is shown.
        /// </summary>
        private void ShowEditSettingsDialog(IGuiDevice device)
        {
            if (device == null)
            {
                return;
            }
            Model.SelectedDevice = device;
            switch (device.DeviceType)
            {
                case DeviceType.RasDevice:
                    Model.EditRasDevice();
                    break;
                case DeviceType.HomeWiFi:
                    break;
                default:
                    ShowSettingsDialog(device as IDeviceEntry);
                    break;
            }
        }

        private void ShowSettingsDialog(IDeviceEntry entry)
        {
            if (entry == null)
            {
                return;
            }
            // The cast throws InvalidCastException for an entry that is not an IGuiMobileDevice.
            var deviceId = ((IGuiMobileDevice)entry).Id;
            var dialog = new DeviceSettingsBase(Model, pinOptionsModel, ultraCardModel, deviceId, entry);
            using (dialog)
            {
                settingsView = dialog;
                // While the dialog is open, device list updates do not redraw the page. The
                // subscription is restored after the dialog closes, and pending changes are saved
                // before the dialog fills its controls.
                Model.DeviceListUpdated -= UpdateView;
                UpdateModel();
                dialog.UpdateGuiElements();
                dialog.OnPreferredWanConnectionChanged += () =>
                {
                    CausingPreferredWanConnectionChange();
                    FinishingPreferredWanConnectionChange();
                };

                // ShowDialog blocks until the dialog closes, and Result is true only when the user
                // accepted.
                dialog.ShowDialog();
                if (dialog.Result)
                {
                    if (ultraCardModel != null && ultraCardModel.UltraCardToolVisible)
                    {
                        // Set SMS Show UltraCard Notification property
                        bool showNotification = (dialog.UltraCardOptions & DeviceSettingsBase.UltraCardOptions.SMS) != 0;
                        ultraCardModel.ShowUltraCardNotification = showNotification;
                        MisaliaSettings.Profile.Notification.ShowUltraCardNotification = ultraCardModel.ShowUltraCardNotification;
                        // Set SMS Use as UltraCard Master property
                        bool configMaster = ((dialog.UltraCardOptions & DeviceSettingsBase.UltraCardOptions.UltraCard) != 0);
                        if (configMaster && !ultraCardModel.ConfiguredAsSmsUltraCard)
                        {
                            ultraCardModel.ConfigureUltraCardAsMaster();
                        }

                    }

                    // Changes made in the accepted dialog are saved.
                    UpdateModel();
                }
                settingsView = null;
                Model.DeviceListUpdated += UpdateView;
            }
        }

        private void UpdateUltraCardOptions()
        {
           // The update is posted through the synchronizer. settingsView is checked inside the
           // delegate, because the dialog may have closed before the delegate runs.
           synchronizer.Post(delegate
               {
                   if (settingsView != null)
                   {
                       settingsView.SetSimUltraCardOptions();
                       settingsView.Refresh();
                   }
               });
        }

    }
}
