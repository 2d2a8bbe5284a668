/*
 * Shows one group of devices as a list of device controls and keeps it in step with fresh device
 * lists. ShowDevices rebuilds the list from scratch. UpdateDevices removes controls whose device
 * is gone, refreshes the rest and inserts controls for new devices, then lays the group out again
 * and hides it when empty. Each control's checkbox toggle is re-raised as DeviceEnabledChanged,
 * and its settings button passes the device to the base container's settings notification.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Forms;

using Galrotro.Core.Contracts;
using Galrotro.LogEngine;
using Galrotro.View.Shared;
using Appearance = Galrotro.View.Shared.Appearance;

namespace Galrotro.Gui.View.Device
{
    sealed class DeviceGroupContainer : ListGroupContainer<IGuiDevice>
    {
        readonly Logger logger = LoggerProvider.GetKnownLogger(KnownLoggerType.Ui, "*DevV*");

        /// <summary>
        /// When true, SetCheckBoxVisibility leaves every checkbox as it is.
        /// </summary>
        readonly bool isMobileDeviceGroupContainer;

        /// <summary>
        /// Raised with the device and its new checked state whenever a control created by Add
        /// toggles its checkbox.
        /// </summary>
        internal event Action<IGuiDevice, bool> DeviceEnabledChanged;

        /// <summary>
        /// A null sequence leaves the group empty and skips the checkbox rule; positioning and
        /// visibility are not recomputed here, unlike UpdateDevices.
        /// </summary>
        internal void ShowDevices(IEnumerable<IGuiDevice> devices)
        {
            Clear();

            if (devices == null)
                return;
            
            foreach (IGuiDevice device in devices)
            {
                Add(device);
            }

            SetCheckBoxVisibility();
        }

        internal void UpdateDevices(IEnumerable<IGuiDevice> devices)
        {
            // Removal runs first so stale controls are gone before AddNewDevices computes
            // insertion positions; every step matches devices by reference.
            RemoveDevices(devices);
            UpdateExistingDevices(devices);
            AddNewDevices(devices);

            SetCheckBoxVisibility();
            PositionControls();
            AdjustIndicators();
            Visible = Count > 0;
        }

        /// <summary>
        /// Attaches the click handler only when the control offers a settings button; the return
        /// value becomes the button's visibility.
        /// </summary>
        bool ActivateSettingsButton(IGuiDevice device, DeviceControl dc)
        {
            if (!dc.ShowSettingsButton)
            {
                return false;
            }
            dc.ButtonClick += (sender, e) => OnSettingsButtonClick(device);
            return true;
        }

        void AddNewDevices(IEnumerable<IGuiDevice> devices)
        {
            if (devices == null)
                return;

            // Index tracks where each device should sit among the child controls, starting at 1
            // and advancing for every device that has a control. Example: with A existing and B
            // new, A is counted at 1, then B is appended by Add and moved to child index 2; a
            // device whose control cannot be created is skipped without advancing.
            int index = 1;
            foreach (var device in devices)
            {
                var deviceControl = (DeviceControl)ControlOf(device);
                if (deviceControl == null)
                {
                    deviceControl = Add(device);
                    if (deviceControl == null)
                        continue;
                    Controls.SetChildIndex(deviceControl, index);
                }
                deviceControl.UpdateControl();
                // Existing controls are not wired again here; their click handler was attached
                // once in Add.
                deviceControl.IsButtonVisible = deviceControl.ShowSettingsButton;

                index++;
            }
        }

        void UpdateExistingDevices(IEnumerable<IGuiDevice> devices)
        {
            foreach (IGuiDevice device in devices)
            {
                var deviceControl = (DeviceControl)ControlOf(device);
                if (deviceControl != null)
                    deviceControl.UpdateControl();
            }
        }

        void RemoveDevices(IEnumerable<IGuiDevice> devices)
        {
            // Removals are collected first and applied afterwards so Controls is not changed while
            // ItemControls is still being enumerated.
            var removedDeviceControls = new List<ListItem<IGuiDevice>>();
            foreach (ListItem<IGuiDevice> deviceControl in ItemControls)
            {
                bool found = false;
                var controlDevice = deviceControl.Item;
                foreach (var device in devices)
                {
                    // Reference comparison: a different instance describing the same device counts
                    // as absent, so its control is removed.
                    if (ReferenceEquals(device, controlDevice))
                    {
                        found = true;
                        break;
                    }
                }
                if (!found)
                    removedDeviceControls.Add(deviceControl);
            }
            foreach (ListItem<IGuiDevice> deviceControl in removedDeviceControls)
            {
                Controls.Remove(deviceControl);
            }
        }

        void SetCheckBoxVisibility()
        {
            if (isMobileDeviceGroupContainer)
            {
                return;
            }
            // The loop returns as soon as a second item control appears, so the checkbox is hidden
            // only when the group holds exactly one device; with none, nothing changes.
            bool first = true;
            DeviceControl licensedDeviceControl = null;
            foreach (DeviceControl control in ItemControls)
            {
                if (!first)
                {
                    return;
                }
                licensedDeviceControl = control;
                first = false;
            }
            if (licensedDeviceControl != null)
            {
                licensedDeviceControl.IsCheckboxVisible = false;
            }
        }

        DeviceControl Add(IGuiDevice device)
        {
            // A device without a matching control is logged and skipped, and callers treat the
            // null result as no control.
            DeviceControl deviceControl = DeviceControlFactory.CreateControl(device);
            if (deviceControl == null)
            {
                logger.Log(TraceLevel.Warning, "No device control for device {0}", device.Name);
                return null;
            }
            deviceControl.CheckedChanged += OnDeviceEnabledChanged;
            Controls.Add(deviceControl);
            int index = Controls.IndexOf(deviceControl);
            logger.Log(TraceLevel.Info, "Add device control {0}, at index: {1}", device.Name, index);

            deviceControl.UpdateControl();
            deviceControl.IsButtonVisible = ActivateSettingsButton(device, deviceControl);
            
            return deviceControl;
        }

        /// <summary>
        /// Copying the delegate to a local before the null check keeps a concurrent unsubscribe
        /// from turning the invoke into a null call.
        /// </summary>
        void OnDeviceEnabledChanged(object sender, EventArgs e)
        {
            var deviceControl = sender as DeviceControl;

            if (deviceControl == null)
                return;

            var device = deviceControl.Item;
            var enabled = deviceControl.Checked;

            var deviceEnabledChanged = DeviceEnabledChanged;
            if (deviceEnabledChanged != null)                
                deviceEnabledChanged(device, enabled);
        }

        void OnSettingsButtonClick(IGuiDevice device)
        {
            OnSelectedItemChangeSettings(device);
        }

        /// <summary>
        /// Clears both the control's highlight and the container's selection; does nothing when
        /// nothing is selected.
        /// </summary>
        public void Deselect()
        {
            if (SelectedItem != null)
            {
                var selectedDeviceControl = ControlOf(SelectedItem);
                selectedDeviceControl.Selected = false;
                SelectedItem = null;
            }
        }

        internal DeviceGroupContainer(bool isMobileDeviceGroupContainer, string devName)
            : base(devName)
        {
            TitleFont = Appearance.Fonts.NormalBold;
            AutomaticIndicator = true;
            IndicationOffset = 0;
            Dock = DockStyle.Top;
            this.isMobileDeviceGroupContainer = isMobileDeviceGroupContainer;
        }
    }
}
