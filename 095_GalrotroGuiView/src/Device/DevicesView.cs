/*
 * Lays out the device page: a top-down stack of group containers for mobile, dial-up and WLAN
 * devices beside an up/down panel for reordering mobile devices. Containers are wired to this view
 * when they are added to the inner panel, and their enable toggles, selection changes and settings
 * requests are re-raised as this view's events. Selection and move requests carry an argument
 * object whose Result the handler fills; a successful result reorders the mobile list or changes
 * the arrow states. Init places the containers once, and UpdateDevices later refreshes their
 * contents.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

using Galrotro.Core.Contracts;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Gui.Interfaces.Model;
using Galrotro.Gui.Interfaces.View;
using Galrotro.Resources;
using Galrotro.View.Shared;

namespace Galrotro.Gui.View.Device
{
    sealed class DevicesView : FlowLayoutPanel, IDevicePageView, IMinimumWidthRequired
    {
        readonly UserInterfaceLog logger;

        DeviceGroupContainer wlanContainer;
        DeviceGroupContainer dialUpContainer;
        DeviceGroupContainer mobileContainer;

        FlowLayoutPanel containerPanel;

        UpDownPanel upDownPanel;

        readonly IDisplayResolution displayDimensions;
        readonly IManagedToolTipLogicModel managedToolTip;

        public event Action<IGuiDevice, bool> DeviceEnabledChanged;

        public event Action<IGuiDevice> DeviceSettingsShouldBeDisplayed;

        public event Action<ISelectOrMoveSelectedDeviceArguments> SelectedDeviceShouldBeMoved;

        public event Action<ISelectOrMoveSelectedDeviceArguments> DeviceShouldBeSelected;

        /// <summary>
        /// Builds the three containers, each with a minimum width of 605 scaled by the display's
        /// horizontal factor plus 10; a factor of 1.5 gives (int)907.5 + 10 = 917 pixels.
        /// Containers enter the inner top-down panel later, in Init, and that panel's add and
        /// remove handlers attach and detach this view's handlers for each container. The outer
        /// panel flows left to right, so the up/down panel sits to the right of the stacked
        /// containers.
        /// </summary>
        void InitializeComponent()
        {
            SuspendLayout();

            dialUpContainer = new DeviceGroupContainer(false, StringsResolverProxy.GetString(Strings.CurrentDialUpDevices));

            const float startSize = 605;
            var mimNoSize = (int)(startSize * displayDimensions.GuiScaleFactor.Width) + 10;

            dialUpContainer.MinimumSize = new Size(mimNoSize, 0);

            mobileContainer = new DeviceGroupContainer(true, Strings.CurrentalvoZoDevices);
            mobileContainer.MinimumSize = new Size(mimNoSize, 0);

            mobileContainer.SelectedItemChangeSettings += OnSelectedItemChangeSettings;
            dialUpContainer.SelectedItemChangeSettings += OnSelectedItemChangeSettings;

            wlanContainer = new DeviceGroupContainer(false, StringsResolverProxy.GetString(Strings.CurrentWLANDevices));
            wlanContainer.MinimumSize = new Size(mimNoSize, 0);

            upDownPanel = new UpDownPanel(managedToolTip);
            upDownPanel.Visible = true;

            containerPanel = new FlowLayoutPanel
                {
                    Dock = DockStyle.Fill,
                    AutoSize = true,
                    FlowDirection = FlowDirection.TopDown,
                    WrapContents = false
                };

            containerPanel.ControlAdded += OnControlAdded;
            containerPanel.ControlRemoved += OnControlRemoved;

            AutoSize = true;
            WrapContents = false;
            FlowDirection = FlowDirection.LeftToRight;
            BackColor = Color.White;

            Controls.AddRange(new Control[] { containerPanel, upDownPanel });

            ResumeLayout();
        }

        public void Init()
        {
        }

        /// <summary>
        /// Reorders the mobile container's device; called once the model has accepted the move.
        /// </summary>
        void DeviceMoved(PriorizationDirection direction, IGuiDevice device)
        {
            // Only the mobile devices container can move items
            var groupControl = mobileContainer;
            groupControl.Reorder(direction, device);
        }

        /// <summary>
        /// Adding a container to the inner panel subscribes this view to its events, so a dial-up
        /// container skipped because showDialUp is false raises nothing here. The order of adding
        /// sets the top-to-bottom order: mobile, dial-up, WLAN.
        /// </summary>
        public void Init(IEnumerable<IGuiDevice> mobileDevices, IEnumerable<IGuiDevice> dialUpDevices, bool showDialUp, IEnumerable<IGuiDevice> wlanDevices)
        {
            containerPanel.Controls.Add(mobileContainer);
            mobileContainer.ShowDevices(mobileDevices);

            if (showDialUp)
            {
                containerPanel.Controls.Add(dialUpContainer);
                dialUpContainer.ShowDevices(dialUpDevices);
            }

            containerPanel.Controls.Add(wlanContainer);
            wlanContainer.ShowDevices(wlanDevices);
        }

        public void Activate()
        {
            // Nothing is selected yet, so both arrows start disabled.
            UpdateUpDownPanel(false, false);
        }

        /// <summary>
        /// Devices are refreshed before the arrows so the panel's visibility and height use the
        /// updated mobile count.
        /// </summary>
        public void UpdateDevices(IUpdateDevicesArguments arguments)
        {
            IEnumerable<IGuiDevice> mobileDevices = arguments.MobileDevices;
            IEnumerable<IGuiDevice> dialUpDevices = arguments.DialUpDevices;
            IEnumerable<IGuiDevice> wlanDevices = arguments.WlanDevices;
            bool showDialUp = arguments.DialUpDevicesShouldBeDisplayed;
            bool upArrowShouldBeEnabled = arguments.UpArrowShouldBeEnabled;
            bool downArrowShouldBeEnabled = arguments.DownArrowShouldBeEnabled;

            UpdateDevices(mobileDevices, dialUpDevices, showDialUp, wlanDevices);
            UpdateUpDownPanel(upArrowShouldBeEnabled, downArrowShouldBeEnabled);
        }

        protected override void OnControlAdded(ControlEventArgs e)
        {
            base.OnControlAdded(e);
            var control = e.Control as DeviceGroupContainer;
            if (control != null)
            {
                control.BeforeSelectedItemChanged += OnBeforeSelectedItemChanged;
                control.SelectedItemChanged += OnSelectedItemChanged;
                control.DeviceEnabledChanged += OnDeviceEnabledChanged;
            }
        }

        protected override void OnControlRemoved(ControlEventArgs e)
        {
            base.OnControlRemoved(e);
            var control = e.Control as DeviceGroupContainer;
            if (control != null)
            {
                control.BeforeSelectedItemChanged -= OnBeforeSelectedItemChanged;
                control.SelectedItemChanged -= OnSelectedItemChanged;
                control.DeviceEnabledChanged -= OnDeviceEnabledChanged;
            }
        } 

        public void SetMinimumWidth(int width)
        {
            // Subtracts the mobile container's left and right margins and a fixed 100 pixels;
            // width 800 with margins of 3 on each side gives 800 - 6 - 100 = 694, applied to all
            // three containers.
            var minWidth = width - mobileContainer.Margin.Size.Width - 100;
            if (containerPanel.MinimumSize.Width == minWidth)
                return;

            mobileContainer.MinimumSize = new Size(minWidth, 0);
            dialUpContainer.MinimumSize = new Size(minWidth, 0);
            wlanContainer.MinimumSize = new Size(minWidth, 0);
        }

        void OnControlAdded(object sender, ControlEventArgs e)
        {
            base.OnControlAdded(e);
            var control = e.Control as DeviceGroupContainer;
            // Subscribes only device group containers; the removal handler below detaches the same
            // three handlers so a removed container no longer reaches this view.
            if (control != null)
            {
                control.BeforeSelectedItemChanged += OnBeforeSelectedItemChanged;
                control.SelectedItemChanged += OnSelectedItemChanged;
                control.DeviceEnabledChanged += OnDeviceEnabledChanged;
            }
        }

        void OnControlRemoved(object sender, ControlEventArgs e)
        {
            base.OnControlRemoved(e);
            var control = e.Control as DeviceGroupContainer;
            if (control != null)
            {
                control.BeforeSelectedItemChanged -= OnBeforeSelectedItemChanged;
                control.SelectedItemChanged -= OnSelectedItemChanged;
                control.DeviceEnabledChanged -= OnDeviceEnabledChanged;
            }
            
        }

        void OnDeviceEnabledChanged(IGuiDevice device, bool enabledChecked)
        {
            var deviceEnabledChanged = DeviceEnabledChanged;
            if (deviceEnabledChanged != null)
                deviceEnabledChanged(device, enabledChecked);
        }

        void OnBeforeSelectedItemChanged(object sender, CancelEventArgs e)
        {
            // deselect in the other container
            var senderContainer = sender as DeviceGroupContainer;
            // Keeps one selection across the mobile and dial-up lists: a dial-up selection clears
            // the mobile one, and any other sender, the WLAN container included, clears the
            // dial-up one.
            if (ReferenceEquals(senderContainer, dialUpContainer))
            {
                mobileContainer.Deselect();
            }
            else
            {
                dialUpContainer.Deselect();
            }
        }

        void OnSelectedItemChanged(object sender, EventArgs e)
        {
            var deviceGroupContainer = sender as DeviceGroupContainer;
            // The selected item may be null after a deselection and is passed on as such.
            OnSelectedDeviceChanged(deviceGroupContainer.SelectedItem);
        }

        void OnSelectedDeviceChanged(IGuiDevice selectedItem)
        {
            if (selectedItem != null)
                logger.Log(TraceLevel.Info, "Selected device changed: {0}", selectedItem.ToString());

            var selectedDeviceChanged = DeviceShouldBeSelected;
            if (selectedDeviceChanged == null)
                return;

            // The handler fills Result synchronously; on failure the arrows keep their current
            // state.
            var args = new SelectOrMoveSelectedDeviceArguments(selectedItem);
            selectedDeviceChanged(args);
            var result = args.Result;
            if (!result.Success)
                return;

            UpdateUpDownPanel(result.UpArrowShouldBeEnabled, result.DownArrowShouldBeEnabled);
        }

        void OnSelectedItemChangeSettings(IGuiDevice device)
        {
            var deviceSettingsChanged = DeviceSettingsShouldBeDisplayed;
            if (deviceSettingsChanged != null)
                deviceSettingsChanged(device);
        }

        void OnMoveSelectedItem(PriorizationDirection direction)
        {
            var moveSelectedDeviceChanged = SelectedDeviceShouldBeMoved;
            if (moveSelectedDeviceChanged == null)
                return;

            // Moves act on the mobile container's selection, which may be null when nothing is
            // selected there.
            var device = mobileContainer.SelectedItem;

            var args = new SelectOrMoveSelectedDeviceArguments(device, direction);
            moveSelectedDeviceChanged(args);
            var result = args.Result;
            if (!result.Success)
                return;

            // The local reorder happens only after the model has accepted the move, so the list
            // follows the model's order.
            DeviceMoved(direction, device);
            UpdateUpDownPanel(result.UpArrowShouldBeEnabled, result.DownArrowShouldBeEnabled);
        }

        void UpdateUpDownPanel(bool upEnabled, bool downEnabled)
        {
            upDownPanel.UpEnabled = upEnabled;
            upDownPanel.DownEnabled = downEnabled;

            // With zero or one mobile device there is nothing to reorder, so the panel is hidden;
            // the enabled flags are still stored.
            if (mobileContainer.Count <= 1)
            {
                upDownPanel.Visible = false;
            }
            else
            {
                upDownPanel.Visible = true;
            }

            // Caps the panel's height at the mobile list's height so the arrows stay beside that
            // list.
            int panelHeight = mobileContainer.ListGroupContainerHeight;
            upDownPanel.MaximumSize = new Size(upDownPanel.Width, panelHeight);
        }

        void UpdateDevices(IEnumerable<IGuiDevice> mobileDevices, IEnumerable<IGuiDevice> dialUpDevices,
            bool showDialUp, IEnumerable<IGuiDevice> wlanDevices)
        {
            mobileContainer.UpdateDevices(mobileDevices);

            // When dial-up is not shown, its container keeps its previous contents.
            if (showDialUp)
                dialUpContainer.UpdateDevices(dialUpDevices);

            wlanContainer.UpdateDevices(wlanDevices);
        }

        internal DevicesView(IDisplayResolution displayResolutionProvider, IManagedToolTipLogicModel managedToolTip)
        {
            // Fields are set before InitializeComponent, which reads the display resolution and
            // tooltip model; the move handler is attached afterwards because the up/down panel
            // exists only then.
            logger = UserInterfaceLog.GetLogger();
            displayDimensions = displayResolutionProvider;
            this.managedToolTip = managedToolTip;
            InitializeComponent();
            upDownPanel.MoveSelectedItem += OnMoveSelectedItem;
        }


        #region IView Members

        /// <summary>
        /// Explicit IView members forward to the control's own Visible and Enabled.
        /// </summary>
        bool IView.Visible
        {
            get { return Visible; }
            set { Visible = value; }
        }

        bool IView.Enabled
        {
            get { return Enabled; }
            set { Enabled = value; }
        }

        #endregion

    }
}
