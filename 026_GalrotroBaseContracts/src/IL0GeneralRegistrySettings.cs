/*
 * Exposes a single read-only setting: the conflict manager type.
 */
namespace Galrotro.Base.Contracts
{
    public interface IL0GeneralRegistrySettings
    {
        L0ConflictManagerType ConflictManagerType { get; }
    }
}
