/*
 * Kinds of component in a conflicting application; None is zero, so an unset field reads as None.
 */
namespace Galrotro.Base.Contracts
{
    public enum ConflictingApplicationComponentType
    {
        None,

        Process,
        Service
    }
}
