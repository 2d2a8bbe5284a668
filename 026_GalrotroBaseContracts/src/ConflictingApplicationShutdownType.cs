/*
 * Shutdown modes for conflicting applications and their components; None is zero, so an unset
 * field reads as None.
 */
namespace Galrotro.Base.Contracts
{
    public enum ConflictingApplicationShutdownType
    {
        None,

        Kill,
        Close,
        Stop,
        Pause,
        Normal,
        Ordered,
        Special
    }
}
