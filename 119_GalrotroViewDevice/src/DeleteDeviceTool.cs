/*
 * Defines the delete-device toolbar button. The base receives a fixed key and the toolbar, the
 * constructor fills in the caption, image and tooltip from resources, and the button starts
 * disabled until Enabled is set.
 */
using System.Drawing;
using Galrotro.View.Shared;
using Galrotro.Resources;
using Galrotro.Contracts.View;

namespace Galrotro.View.Device
{
  internal sealed class DeleteDeviceTool : ToolbarButton
  {
    private const string MyKey = "DevicesRibbonTab.Device.Delete";

    internal DeleteDeviceTool( IToolbar toolbar )
      : base(MyKey, toolbar)
    {
      Decoration.Caption = Strings.StrDeleteDevice;
      Decoration.Image = Images.ImgDeleteDevice;
      Decoration.TooltipTitle = Strings.DeleteDeviceTooltipTitle;
      Decoration.Tooltip = Strings.DeleteDeviceTooltip;
      Enabled = false;
    }
  }
}
