/*
 * Declares the VPN models: whether another VPN is used or configured, with a change event and a
 * client list, and the settings side that selects a VPN and determines its settings or current
 * client.
 */
using System;
using System.Collections;

namespace Galrotro.Gui.Interfaces.Common
{
  public interface IVpnModel
  {
    bool UseOtherVpn { get; set; }
    bool IsVpnConfigured { get; }

    event Action VpnConfigurationChanged;

    ArrayList VpnClientList { get; }
  }

  public interface IVpnSettingsModel
  {
    ArrayList SettingsList { get;  set; }
    string SelectedVpn { get; set; }
    void DetermineVpnSettings(string client);

    bool IncorporateScenario { get; set; }

    string DetermineCurrentVpnClient(string currentVpn);
  }
}
