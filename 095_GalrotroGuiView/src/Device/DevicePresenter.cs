/*
 * Connects the device page view with the device logic model and the devices ribbon tab. Activation
 * fetches mobile, WLAN and dial-up devices, initializes the view, wires view requests to model
 * handlers and the model's update event back to the view, then activates model, view and base;
 * deactivation removes those subscriptions. The constructor creates the ribbon tab as this
 * provider's function and keeps its delete and IMSI switch tools, and the enabled state of tab and
 * view, in step with model and locking notifications. Suspend and resume go to the model.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

using Galrotro.Core.Contracts;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Gui.Interfaces.Model;
using Galrotro.Gui.Interfaces.Presenter;
using Galrotro.Gui.Interfaces.View;
using Galrotro.LogEngine;
using Galrotro.View.Shared;

namespace Galrotro.Gui.View.Device
{
    sealed class DevicePresenter : SuspendableFunctionProviderBase<IDevicePageView, IDeviceLogicModel>, IRequiresModelUpdates
    {
        readonly ILockingModel lockingModel;
        readonly DevicesRibbonTab deviceRibbonTab;
        readonly DeviceGroupPresenter deviceGroupPresenter;
        readonly SoftwareGroupPresenter softwareGroupPresenter;

        readonly Logger logger = LoggerProvider.GetKnownLogger(KnownLoggerType.Ui);

        protected override void OnFunctionChanged(IFunction function)
        {
            base.OnFunctionChanged(function);
            // With no function there is nothing to show or hide; otherwise its visibility follows
            // the model's enabled flag.
            if (function == null)
                return;
            function.Visible = Model.IsFunctionEnabled;
        }

        protected override void Activate()
        {
            var mobileDevices = new List<IGuiDevice>();
            var wlanDevices = new List<IGuiDevice>();
            var dialUpDevices = new List<IGuiDevice>();
            Model.GetDevices(mobileDevices, wlanDevices, dialUpDevices);
            View.Init(mobileDevices, dialUpDevices, Model.DialUpDevicesAreAllowed, wlanDevices);
            // Each subscription here has a matching removal in Deactivate; adding one without the
            // other would double the handler after the next activation.
            View.DeviceShouldBeSelected += Model.SelectDevice;
            View.SelectedDeviceShouldBeMoved += Model.MoveSelectedDevice;
            View.DeviceEnabledChanged += Model.OnDeviceEnabledChanged;
            View.DeviceSettingsShouldBeDisplayed += Model.DisplayDeviceSettings;
            Model.DevicesShouldBeUpdated += View.UpdateDevices;
            Model.Activate();
            View.Activate();
            base.Activate();
        }

        protected override void Deactivate()
        {
            base.Deactivate();
            View.DeviceShouldBeSelected -= Model.SelectDevice;
            View.SelectedDeviceShouldBeMoved -= Model.MoveSelectedDevice;
            View.DeviceEnabledChanged -= Model.OnDeviceEnabledChanged;
            View.DeviceSettingsShouldBeDisplayed -= Model.DisplayDeviceSettings;
            Model.DevicesShouldBeUpdated -= View.UpdateDevices;
        }

        public void UpdateModel()
        {
            Model.SaveChanges();
        }

        protected override void DoSuspendSteps()
        {
            Model.Suspend();
        }

        protected override void DoResumeSteps()
        {
            Model.Resume();
        }

        private void LockingChanged()
        {
            // The function is disabled while the locking model locks the "Device" view, and the
            // view copies that state. Both the locking model's event and the device model's
            // GetLocking event trigger this.
            Function.IsEnabled = !lockingModel.LockView("Device");
            View.Enabled = Function.IsEnabled;
        }

        void UpdateDeleteTool(bool deleteToolShouldBeEnabled)
        {
            // Exceptions from updating the tool are logged and swallowed so they do not propagate
            // back into the model's event raise.
            try
            {
                deviceGroupPresenter.UpdateTools(deleteToolShouldBeEnabled);
            }
            catch (Exception e)
            {
                logger.Log(TraceLevel.Error, e);
            }
        }

        private void UpdateImsiSwitchTool()
        {
            bool visible;
            ImsiSwitchOptions options;
            bool tritonSupported;

            // The model fills all three values, which are passed on unchanged to the software
            // group presenter.
            Model.UpdateImsiOptions(out visible, out options, out tritonSupported);
            softwareGroupPresenter.UpdateImsiOptions(visible, options, tritonSupported);
        }

        internal DevicePresenter(IDevicePageView view, IDeviceLogicModel model, string displayName, 
            ILockingModel lockingModel, IToolbar toolbar)
            : base(view, model, displayName)
        {
            this.lockingModel = lockingModel;
            this.lockingModel.LockingChanged += LockingChanged;
            Model.GetLocking += LockingChanged;

            // The ribbon tab must exist before the group presenters, which are built from its
            // tools.
            Function = deviceRibbonTab = new DevicesRibbonTab(toolbar);

            deviceGroupPresenter = new DeviceGroupPresenter(deviceRibbonTab.DeviceRibbonGroup.DeleteDeviceTool);
            Model.DeleteToolShouldBeUpdated += UpdateDeleteTool;
            // Seeds the delete tool with the model's current state, since the event reports only
            // later changes.
            deviceGroupPresenter.UpdateTools(Model.DeleteToolShouldBeEnabled);

            softwareGroupPresenter = new SoftwareGroupPresenter(deviceRibbonTab.SoftwareRibbonGroup.ImsiSwitchTool,
                deviceRibbonTab.SoftwareRibbonGroup, Model.ImsiSwitchToolVisible);
            Model.ImsiSwitchToolShouldBeUpdated += UpdateImsiSwitchTool;
            // Same for the IMSI switch tool: run once now, then on every model notification.
            UpdateImsiSwitchTool();
        }
    }
}
