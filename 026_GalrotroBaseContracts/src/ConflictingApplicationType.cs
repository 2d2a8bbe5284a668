/*
 * Categories of conflicting application; None is zero, so it is the default for an unset field.
 */
namespace Galrotro.Base.Contracts
{
    public enum ConflictingApplicationType
    {
        None,

        Wlan,
        Mobile,
        MobileWlan
    }
}
