/*
 * A device model exposing its current preferred WAN connection and the connection preferences it
 * supports, both read-only.
 */
namespace Galrotro.Contracts.Model
{
    using Galrotro.Data;

    public interface IConnectionPreferencesModel : IDeviceModel
    {
        PreferredWanConnection PreferredWanConnection { get; }

        PreferredWanConnection SupportedConnectionPreferences { get; }
    }
}
