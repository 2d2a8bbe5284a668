namespace Galrotro.View.Device
{
    using System;
    using System.Windows.Forms;
    using Resources;
    using Galrotro.Contracts.Model;
    using Galrotro.Core.Contracts;

    /// <summary>
    /// Provides a user control for the device power management options, on device setting dialog.
    /// </summary>
    internal partial class DeviceSettingsPowerMgmPage : UserControl
    {
        IDeviceModel deviceModel;
        Guid deviceId;

        /// <summary>
        /// Initializes a new instance of the DeviceSettingsPowerMgmPage class.
        /// </summary>
        internal DeviceSettingsPowerMgmPage()
            : this(false, false)
        {
        }

        /// <summary>
        /// Initialize resources in this control.
        /// </summary>
        private void InitResources()
        {
            AddItem(chkEnableSoftware, (string)Strings.StrEnableOnStart);
            AddItem(chkDisableSoftware, (string)Strings.StrDisableOnExit);
        }

        /// <summary>
        /// Sets the state of the power options.
        /// </summary>
        /// <param name="enableOnStart">Whether the device is enabled after start</param>
        /// <param name="disableOnExit">Whether the device is disabled before exit</param>
        private void SelectConnection(bool enableOnStart, bool disableOnExit)
        {
            chkEnableSoftware.Checked = enableOnStart;
            chkDisableSoftware.Checked = disableOnExit;
        }

        /// <summary>
        /// Adds a item with text on the panel.
        /// </summary>
        /// <param name="control">The control what should be added.</param>
        /// <param name="text">The text of control.</param>
        protected void AddItem(Control control, string text)
        {
            // The caption goes into a separate label in the third column, so the control keeps no
            // text of its own; the right anchor keeps it against that label.
            control.Text = string.Empty;
            control.Anchor = AnchorStyles.Top | AnchorStyles.Right;

            FlowIntegrationPanel.RowCount += 1;
            FlowIntegrationPanel.RowStyles.Add(new RowStyle());
            FlowIntegrationPanel.Controls.Add(control, 1, FlowIntegrationPanel.RowCount);
            FlowIntegrationPanel.Controls.Add(Content(text), 2, FlowIntegrationPanel.RowCount);
        }

        /// <summary>
        /// Adds a space on the panel.
        /// </summary>
        protected void AddSpace()
        {
            FlowIntegrationPanel.RowCount += 1;
            FlowIntegrationPanel.RowStyles.Add(new RowStyle());

            // Zero margin keeps the empty row from taking the 14 pixels (2 top plus 12 bottom) a
            // text label adds.
            Label placeholder = Content(string.Empty);
            placeholder.Margin = new Padding(0);

            FlowIntegrationPanel.Controls.Add(placeholder, 2, FlowIntegrationPanel.RowCount);
        }

        /// <summary>
        /// Creates a new label.
        /// </summary>
        /// <param name="text">The text of label</param>
        /// <returns>A new label.</returns>
        private Label Content(string text)
        {
            return new Label()
            {
                AutoSize = true,
                Text = text,
                Margin = new Padding(0, 2, 0, 12),
                Dock = DockStyle.Fill,
                Anchor = (AnchorStyles.Left)
            };
        }

        /// <summary>
        /// Must be called before UpdateGuiElements or any check change, since both use deviceModel
        /// and deviceId.
        /// </summary>
        internal void SetInformation(IDeviceModel deviceModel, Guid deviceId)
        {
            this.deviceModel = deviceModel;
            this.deviceId = deviceId;            
        }

        internal void UpdateGuiElements()
        {
            // deviceModel is used without a null check, so SetInformation has to come first.
            IL2MobileDevicePowerOptions currSetup = deviceModel.GetPowerOptions(deviceId);
            
            bool enableOnStart = false;
            bool disableOnStart = false;
            
            // With no saved options, both boxes show unchecked.
            if(currSetup!=null)
            {
                enableOnStart = currSetup.DeviceIsEnabledAfterStart;
                disableOnStart = currSetup.DeviceIsDisabledBeforeExit;
            }

            chkEnableSoftware.CheckedChanged -=new EventHandler(OnEnabledCheckedChanged);
            chkDisableSoftware.CheckedChanged -=new EventHandler(OnDisabledCheckedChanged);
            chkEnableSoftware.Checked = enableOnStart;
            chkDisableSoftware.Checked = disableOnStart;

            // Handlers are attached only after the saved values are set above, so loading them
            // does not write them back to the model.
            chkEnableSoftware.CheckedChanged +=new EventHandler(OnEnabledCheckedChanged);
            chkDisableSoftware.CheckedChanged +=new EventHandler(OnDisabledCheckedChanged);
        }

        void OnEnabledCheckedChanged(object sender, EventArgs args)
        {
            // Detached while the option is stored, so a CheckedChanged raised on this box during
            // the store call does not store it again.
            chkEnableSoftware.CheckedChanged -=new EventHandler(OnEnabledCheckedChanged);
            bool onOrOff = chkEnableSoftware.Checked;
            deviceModel.SetEnableOnStartOption(deviceId, onOrOff);
            chkEnableSoftware.CheckedChanged +=new EventHandler(OnEnabledCheckedChanged);
        }

        void OnDisabledCheckedChanged(object sender, EventArgs args)
        {
            // Same guard as in OnEnabledCheckedChanged, for the exit option.
            chkDisableSoftware.CheckedChanged -=new EventHandler(OnDisabledCheckedChanged);
            bool onOrOff = chkDisableSoftware.Checked;
            deviceModel.SetDisableOnExitOption(deviceId, onOrOff);
            chkDisableSoftware.CheckedChanged +=new EventHandler(OnDisabledCheckedChanged);
        }
    }
}
