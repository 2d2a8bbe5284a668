/*
 * Holds four SwitchingOptions values for VPN, data, roaming and web sessions. Each is read-only
 * here and changes only through its matching Set method.
 */
using Galrotro.Gui.Interfaces.Common;

namespace Galrotro.Gui.Interfaces.Model
{
    public interface ISwitchingOptionsModel
    {
        SwitchingOptions VpnMode { get; }

        SwitchingOptions DataMode { get; }

        SwitchingOptions RoamingMode { get; }

        SwitchingOptions WebSessionsMode { get; }

        void SetVpnOptions(SwitchingOptions options);

        void SetDataOptions(SwitchingOptions options);

        void SetRoamingOptions(SwitchingOptions options);

        void SetWebSessionsOptions(SwitchingOptions options);
    }
}
