/*
 * VPN model with calls to start and stop monitoring, a use-other-VPN flag and configured state. It
 * also has a configuration change event and an untyped ArrayList of clients.
 */
using System.Collections;
using Galrotro.Base.Contracts;

namespace Galrotro.Contracts.Common
{
    public interface IVpnModel
    {
        void StopVpnMonitoring();
        void StartVpnMonitoring();
        bool UseOtherVpn { get; set; }
        bool IsVpnConfigured { get; }
        event MisaliaAction VpnConfigurationChanged;
        ArrayList VpnClientList { get; }
    }
}
