/*
 * No values are given, so Unknown is 0 and is the default for an unset field.
 */
namespace Galrotro.Base.Contracts
{
    public enum L0ConflictManagerType
    {
        Unknown,
        Deactivate,
        Ignore,
        Notify,
        AskUser,
        None
    }
}
