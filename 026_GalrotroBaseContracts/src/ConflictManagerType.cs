/*
 * Conflict manager kinds; None equals zero, the enum's default value.
 */
namespace Galrotro.Base.Contracts {

    public enum ConflictManagerType {
        None = 0,
        Service = 1,
    }
}
