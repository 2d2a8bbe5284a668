/*
 * Carries the mobile, dial-up and WLAN device lists to show, plus flags for showing dial-up
 * devices and enabling the up and down arrows.
 */
using System.Collections.Generic;
using Galrotro.Core.Contracts;

namespace Galrotro.Gui.Interfaces.Common
{
  public interface IUpdateDevicesArguments
  {
    IEnumerable<IGuiDevice> MobileDevices { get; }
    IEnumerable<IGuiDevice> DialUpDevices { get; }
    IEnumerable<IGuiDevice> WlanDevices { get; }
    bool DialUpDevicesShouldBeDisplayed { get; }
    bool UpArrowShouldBeEnabled { get; }
    bool DownArrowShouldBeEnabled { get; }
  }
}
