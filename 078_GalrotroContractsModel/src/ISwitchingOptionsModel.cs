/*
 * Holds one SwitchingOptions value per mode (VPN, data, roaming and web sessions). Each value is
 * read through a getter and written only through its paired Set method, because the properties
 * have no setters.
 */
namespace Galrotro.Contracts.Model
{
    /// <summary>
    /// Model for offering mode options (for switch control)
    /// </summary>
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
