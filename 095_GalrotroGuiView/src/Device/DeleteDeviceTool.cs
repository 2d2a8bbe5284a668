/*
 * Defines the ribbon button that deletes a device, registered under the device group of the
 * devices tab. Its caption, image and tooltip come from resources, and it starts disabled.
 */
using System.Drawing;
using Galrotro.Gui.Interfaces;
using Galrotro.Gui.Interfaces.View;
using Galrotro.Resources;
using Galrotro.View.Shared;

namespace Galrotro.Gui.View.Device
{
    internal sealed class DeleteDeviceTool : ToolbarButton
    {
        /// <summary>
        /// Passed to the ToolbarButton base together with the toolbar.
        /// </summary>
        private const string MyKey = "DevicesRibbonTab.Device.Delete";

        internal DeleteDeviceTool(IToolbar toolbar) : base(MyKey, toolbar)
        {
            Decoration.Caption = Strings.StrDeleteDevice;
            Decoration.Image = Images.ImgDeleteDevice;
            Decoration.TooltipTitle = Strings.DeleteDeviceTooltipTitle;
            Decoration.Tooltip = Strings.DeleteDeviceTooltip;
            // by default no device is selected
            Enabled = false;
        }
    }
}
