/*
 * List item that shows one device with its image and name, sized to span the width of the parent
 * it is placed in. UpdateControl refreshes the name and image from the item and hides the checkbox
 * and selection. Subclasses can override it and SetImageForItem, whose default is the WLAN image.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Galrotro.Core.Contracts;
using Galrotro.Resources;
using Galrotro.View.Shared;

namespace Galrotro.Gui.View.Device
{
    internal class DeviceControl : Galrotro.View.Shared.OrderedListItem<IGuiDevice>
    {
        private const int DefaultHeight = 58;

        internal DeviceControl(IGuiDevice device)
            : base(device)
        {
            ShowSettingsButton = false;
        }

        internal bool ShowSettingsButton { get; set; }

        internal virtual void UpdateControl()
        {
            // With no item attached the method returns early and leaves the previous text and
            // image in place.
            if (Item == null)
                return;

            SetImageForItem();

            Text = Item.Name;
            CheckBoxText = Strings.DeviceEnabled;
            IsCheckboxVisible = false;
            IsSelectable = false;
        }
        protected override void InitializeComponent()
        {
            SuspendLayout();

            base.InitializeComponent();
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            Radius = 10;
            Size = new System.Drawing.Size(605, DefaultHeight);
            IndicatorMode = Galrotro.View.Shared.IndicatorMode.Black;

            ResumeLayout(false);
            PerformLayout();
        }

        protected override void OnParentChanged(EventArgs e)
        {
            base.OnParentChanged(e);

            // Set minimum and maximum size to occupy entire width of parent.
            if (Parent == null)
                return;

            int routePanelWidth = Parent.Width;

            // Setting minimum and maximum to the same size fixes the control at the parent's width
            // when it was attached, with the 58-pixel height from DefaultHeight.
            MinimumSize = new Size(routePanelWidth, DefaultHeight);
            MaximumSize = new Size(routePanelWidth, DefaultHeight);

            // Control is created when parent is set.
            // Ensure that all labels, buttons etc. are placed in
            // the right location.
            RepositionControls();
        }

        private static readonly UserInterfaceLog logger = UserInterfaceLog.GetLogger();

        protected override void OnCheckedChanged()
        {
            // The logged enable value is read before Checked is inverted on the next line.
            logger.Log(System.Diagnostics.TraceLevel.Info, "Enabling/Disabling device {0}; enable={1}", Item, Checked.ToString());

            Checked = !Checked;

            base.OnCheckedChanged();
        }

        protected virtual void SetImageForItem()
        {
            Image = Images.WLAN_40x54;
        }
    }
}
