/*
 * Startup stages: Init is 0, and the later stages follow implicitly as 1 to 4.
 */
namespace Galrotro.Core.Contracts
{
    public enum MisaliaStartState
    {
        Init = 0,
        InvisiblePart,
        OnRcvThread,
        VisiblePart,
        Exiting
    }
}
