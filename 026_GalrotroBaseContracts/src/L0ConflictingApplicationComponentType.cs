namespace Galrotro.Base.Contracts
{
    /// <summary>
    /// None is 0, the default value.
    /// </summary>
    public enum L0ConflictingApplicationComponentType
    {
        None,
        Process,
        Service,

        // Names the core/GUI use
        Application = Process,
    }
}
