/*
 * Shutdown kinds numbered None 0 through Special 7. Each alias shares its target's value; for
 * example, CloseMeanly equals Kill, which is 1, and CloseGracefully equals Close, which is 2. So
 * comparing against an alias is the same as comparing against its target. A switch cannot list
 * both an alias and its target as separate cases.
 */
namespace Galrotro.Base.Contracts
{
    public enum L0ConflictingApplicationShutdownType
    {
        None = 0,
        Kill,
        Close,
        Stop,
        Pause,
        Normal,
        Ordered,
        Special,

        // Names the core/GUI use
        CloseMeanly = Kill,
        CloseGracefully = Close,
        TerminateManually = Stop,
        PauseManually = Pause,
        IndividuallyInSequence = Normal,
        IndividuallyByOrder = Ordered,
        InTransaction = Special,
    }
}
