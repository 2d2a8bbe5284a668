/*
 * Device page view: Init takes mobile, dial-up and WLAN device lists plus a flag for showing
 * dial-up, and UpdateDevices refreshes the page. Events report selection, moves, enable changes
 * and settings requests.
 */
using System;
using System.Collections.Generic;
using Galrotro.Core.Contracts;
using Galrotro.Gui.Interfaces.Common;

namespace Galrotro.Gui.Interfaces.View
{
    public interface IDevicePageView : IView
    {
        event Action<ISelectOrMoveSelectedDeviceArguments> SelectedDeviceShouldBeMoved;

        event Action<ISelectOrMoveSelectedDeviceArguments> DeviceShouldBeSelected;

        event Action<IGuiDevice, bool> DeviceEnabledChanged;

        event Action<IGuiDevice> DeviceSettingsShouldBeDisplayed;

        void Init(
            IEnumerable<IGuiDevice> mobileDevices,
            IEnumerable<IGuiDevice> dialUpDevices,
            bool showDialUp,
            IEnumerable<IGuiDevice> wlanDevices);

        void Activate();

        void UpdateDevices(IUpdateDevicesArguments arguments);
    }
}
