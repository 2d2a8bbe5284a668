namespace Galrotro.Base.Contracts
{
    /// <summary>
    /// A library, driver or registry version definition within a device lookup table
    /// </summary>
    public interface IL0DeviceLookupTableVersionDefinition
    {
    }
}
