/*
 * Restart modes for conflicting applications and their components; None is zero, so an unset field
 * reads as None.
 */
namespace Galrotro.Base.Contracts
{
    public enum ConflictingApplicationRestartType
    {
        None,

        Start,
        Continue,
        Normal,
        Ordered,
        Special
    }
}
