/*
 * Conflicting application categories None, Wlan, Mobile and MobileWlan, numbered 0 to 3.
 */
namespace Galrotro.Base.Contracts
{
    public enum L0ConflictingApplicationType
    {
        None,
        Wlan,
        Mobile,
        MobileWlan
    }
}
