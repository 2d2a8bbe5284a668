/*
 * A Windows Forms panel stacks two device group containers top to bottom: one for mobile devices,
 * and one for dial-up devices that is shown only on request. It passes each container's selection
 * and enabled-state events up to its own listeners, and hooks or unhooks those events as
 * containers join or leave its child controls. Before a container's selection changes, the other
 * container is deselected, so only one group holds a selection at a time. The containers are built
 * in the constructor but become children only through Init or UpdateDevices.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using Galrotro.Contracts.Common;
using Galrotro.Contracts.Model;
using Galrotro.Contracts.View;
using Galrotro.Data;
using Galrotro.Resources;
using Galrotro.View.Shared;

namespace Galrotro.View.Device
{
    internal sealed class View : FlowLayoutPanel, IDevicePageView, IMinimumWidthRequired
    {
        /// <summary>
        /// Raised when the sim is enabled or disabled in the device.
        /// The bool represents whether or not the sim is enabled.
        /// </summary>
        public event EventHandler<GenericEventArgs<KeyValuePair<IGuiDevice, bool>>> DeviceEnabledChanged;

        #region IDevicePageView Members

        /// <summary>
        /// Shared by all instances and used only to log selection changes at Info level.
        /// </summary>
        private static UserInterfaceLog logger = UserInterfaceLog.GetLogger();
        public event EventHandler<DeviceEventArgs> SelectedDeviceChanged;

        bool IView.Visible
        {
            get
            {
                return Visible;
            }

            set
            {
                Visible = value;
            }
        }

        bool IView.Enabled
        {
            get
            {
                return Enabled;
            }

            set
            {
                Enabled = value;
            }
        }

        /// <summary>
        /// Checks the dial-up container first and falls back to the mobile one, which returns null
        /// if neither holds a selection.
        /// </summary>
        public IGuiDevice SelectedDevice
        {
            get
            {
                if (dialUpContainer.SelectedItem != null)
                {
                    return dialUpContainer.SelectedItem;
                }

                return mobileContainer.SelectedItem;
            }
        }

        /// <summary>
        /// Reordering is always applied to the mobile container, whatever group the device belongs
        /// to.
        /// </summary>
        public void DeviceMoved(PriorizationDirection direction, IGuiDevice device)
        {
            DeviceGroupContainer tab = mobileContainer;
            tab.Reorder(direction, device);
        }

        /// <summary>
        /// The mobile container is always added. The dial-up container is added only when
        /// showDialUp is true. Adding a container fires OnControlAdded, which subscribes to its
        /// events.
        /// </summary>
        public void Init(IEnumerable<IGuiDevice> mobileDevices, IEnumerable<IGuiDevice> dialUpDevices, bool showDialUp)
        {
            mobileContainer.ShowDevices(mobileDevices);
            this.Controls.Add(mobileContainer);
            if (showDialUp)
            {
                dialUpContainer.ShowDevices(dialUpDevices);
                this.Controls.Add(dialUpContainer);
            }
        }

        /// <summary>
        /// When showDialUp is false, the dial-up container is neither updated nor removed.
        /// </summary>
        public void UpdateDevices(IEnumerable<IGuiDevice> mobileDevices, IEnumerable<IGuiDevice> dialUpDevices, bool showDialUp)
        {
            mobileContainer.UpdateDevices(mobileDevices);

            if (showDialUp)
            {
                dialUpContainer.UpdateDevices(dialUpDevices);
                this.Controls.Add(dialUpContainer);
            }
        }

        /// <summary>
        /// Subscribes to every DeviceGroupContainer as it enters the panel, so event relaying
        /// depends on the container being added as a child.
        /// </summary>
        protected override void OnControlAdded(ControlEventArgs e)
        {
            base.OnControlAdded(e);
            DeviceGroupContainer tab = e.Control as DeviceGroupContainer;
            if (tab != null)
            {
                tab.BeforeSelectedItemChanged += new CancelEventHandler(BeforeSelectedItemChanged);
                tab.SelectedItemChanged += new EventHandler(HandleSelectedDeviceChanged);
                tab.DeviceEnabledChanged += new EventHandler<GenericEventArgs<KeyValuePair<IGuiDevice, bool>>>(OnDeviceEnabledChanged);
            }
        }

        /// <summary>
        /// Removing freshly created delegates works because delegates with the same target and
        /// method compare equal.
        /// </summary>
        protected override void OnControlRemoved(ControlEventArgs e)
        {
            base.OnControlRemoved(e);
            DeviceGroupContainer tab = e.Control as DeviceGroupContainer;
            if (tab != null)
            {
                tab.BeforeSelectedItemChanged -= new CancelEventHandler(BeforeSelectedItemChanged);
                tab.SelectedItemChanged -= new EventHandler(HandleSelectedDeviceChanged);
                tab.DeviceEnabledChanged -= new EventHandler<GenericEventArgs<KeyValuePair<IGuiDevice, bool>>>(OnDeviceEnabledChanged);
            }
        }

        #endregion Private IDevicePageView Members

        #region Non interface members

        /// <summary>
        /// Applies to both containers, even when the dial-up one is not among the children.
        /// </summary>
        public void SetMinimumWidth(int width)
        {
            SetMinimumWidth(dialUpContainer, width);
            SetMinimumWidth(mobileContainer, width);
        }

        private void SetMinimumWidth(DeviceGroupContainer container, int width)
        {
            // Subtracts the container's left plus right margin so that the margin box fits the
            // given width. For example, a width of 640 with margins of 3 and 3 gives 634.
            int newWidth = width - container.Margin.Size.Width;
            // MinimumSize is reassigned only when the width differs, and the minimum height is
            // left at 0.
            if (container.MinimumSize.Width != newWidth)
            {
                container.MinimumSize = new Size(newWidth, 0);
            }
        }

        private void OnDeviceEnabledChanged(object sender, GenericEventArgs<KeyValuePair<IGuiDevice, bool>> e)
        {
            if (DeviceEnabledChanged != null)
            {
                DeviceEnabledChanged(this, e);
            }
        }

        /// <summary>
        /// The sender is the container about to change its selection, and the other container is
        /// cleared first.
        /// </summary>
        private void BeforeSelectedItemChanged(object sender, CancelEventArgs e)
        {
            DeviceGroupContainer tab = (DeviceGroupContainer)sender;

            if (tab == dialUpContainer)
            {
                mobileContainer.Deselect();
            }
            else
            {
                ////we currently switching selection from Dial up to Mobile BB
                dialUpContainer.Deselect();
            }
        }

        private void HandleSelectedDeviceChanged(object sender, EventArgs e)
        {
            // Reports the sender's current item, which may be null.
            DeviceGroupContainer tab = (DeviceGroupContainer)sender;
            OnSelectedDeviceChanged(tab.SelectedItem);
        }

        /// <summary>
        /// Null selections are not logged, but listeners are still notified with a null device.
        /// </summary>
        private void OnSelectedDeviceChanged(IGuiDevice selectedItem)
        {
            if (selectedItem != null)
            {
                logger.Log(TraceLevel.Info, "Selected device changed: {0}", selectedItem);
            }

            if (SelectedDeviceChanged != null)
            {
                this.SelectedDeviceChanged(this, new DeviceEventArgs(selectedItem));
            }
        }
        #endregion Non interface members

        private DeviceGroupContainer dialUpContainer;
        private DeviceGroupContainer mobileContainer;
        public View()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Both containers start with a minimum width of 605 and no minimum height. Only the
        /// dial-up container receives a title string.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.dialUpContainer = new DeviceGroupContainer(DeviceType.DialUp, StringsResolverProxy.GetString(Strings.CurrentDialUpDevices));
            this.dialUpContainer.MinimumSize = new System.Drawing.Size(605, 0);

            this.mobileContainer = new DeviceGroupContainer(DeviceType.Mobile);
            this.mobileContainer.MinimumSize = new System.Drawing.Size(605, 0);

            this.AutoSize = true;
            this.WrapContents = false;
            this.FlowDirection = FlowDirection.TopDown;
            this.BackColor = Color.White;
            this.ResumeLayout();
        }

        /// <summary>
        /// Does nothing. Containers are shown through the overload that takes device lists.
        /// </summary>
        public void Init()
        {

        }
    }
}
