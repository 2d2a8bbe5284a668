/*
 * VPN settings state: an untyped settings list, the selected VPN name and two flags. Its methods
 * determine settings for a client and resolve the current client from a name.
 */
using System.Collections;

namespace Galrotro.Contracts.Common
{
    public interface IVpnSettingsModel
    {
        ArrayList SettingsList { get; set; }
        string SelectedVpn { get; set; }
        bool SettingsVisible { get; set; }
        void DetermineVpnSettings(string client);
        bool IncorporateScenario { get; set; }
        string DetermineCurrentVpnClient(string currentVpn);
    }

}
