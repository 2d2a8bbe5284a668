/*
 * User settings: a settable conflict manager type and a WLAN section.
 */
namespace Galrotro.Base.Contracts
{
    public interface IL0UserSettings
    {
        L0ConflictManagerType ConflictManagerType { get; set; }
        IL0UserSettingsForWlan Wlan { get; }
    }
}
