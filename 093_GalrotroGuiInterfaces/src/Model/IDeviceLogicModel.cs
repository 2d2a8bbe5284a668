/*
 * Declares the model behind the device list. Events tell views when devices, the delete tool or
 * the IMSI switch tool need refreshing, and when polling or the notification menu should change.
 * Its methods take user actions on devices: enabling, selecting, moving, removing, saving and
 * showing settings. Activate, Suspend and Resume govern its life cycle, and it also drives the
 * available mobile networks window.
 */
using System;
using System.Collections.Generic;
using Galrotro.Core.Contracts;
using Galrotro.Data;
using Galrotro.Gui.Interfaces.Common;

namespace Galrotro.Gui.Interfaces.Model
{
  public interface IDeviceLogicModel : IModel
  {
    event Action<bool> DeleteToolShouldBeUpdated;
    event Action<IUpdateDevicesArguments> DevicesShouldBeUpdated;
    event Action ImsiSwitchToolShouldBeUpdated;

    event Action GetLocking;

    event Action<bool> GuiPollingShouldBeChanged;
    event Action<bool> NotificationMenuVisibilityShouldBeChanged;

    bool DeleteToolShouldBeEnabled { get; }
    bool ImsiSwitchToolVisible { get; }
    bool DialUpDevicesAreAllowed { get; }
    bool QueryAvailableNetworkInProgress { get; set; }
    bool ViewAvailableMobilesIsCanceled { get; set; }

    bool IsWorkingOnDevice { get; }

    /// <summary>
    /// Fills three caller-supplied lists rather than returning collections. The order here is
    /// mobile, WLAN, dial-up, unlike the order in IUpdateDevicesArguments.
    /// </summary>
    void GetDevices(IList<IGuiDevice> mobileDevices, IList<IGuiDevice> wlanDevices, IList<IGuiDevice> dialUpDevices);
    void RemoveDevice();
    void SaveChanges();
    void OnDeviceEnabledChanged(IGuiDevice device, bool enabledChecked);

    void ChooseImsiSwitchMode(ImsiSwitchOptions option, bool value);
    void DisplayDeviceSettings(IGuiDevice device);
    /// <summary>
    /// Returns its three results through out parameters, so each caller must supply all three
    /// variables.
    /// </summary>
    void UpdateImsiOptions(out bool imsiSwitchToolIsVisible, out ImsiSwitchOptions imsiOptions, out bool roaming);
    void MoveSelectedDevice(ISelectOrMoveSelectedDeviceArguments arguments);
    void SelectDevice(ISelectOrMoveSelectedDeviceArguments arguments);

    void Activate();
    void Suspend();
    void Resume();
    void ShowViewAvailableMobilesWindow(IList<Network> networks);
    void RemoveViewAvailableWindow();
    void ViewAvailableMobile();

    void UpdateDeviceDependencies();
      
    void SetRoamI13yMenuEntry(State state, ImsiType imsiType);
  }
}
