namespace Galrotro.Base.Contracts
{
    /// <summary>
    /// A registry version definition within a device lookup table
    /// </summary>
    public interface IL0DeviceLookupTableRegistryValue : IL0DeviceLookupTableVersionDefinition
    {
        /// <summary>
        /// The name of the registry value to request
        /// </summary>
        string Name { get; }

        /// <summary>
        /// The content to be compared to in order to consider a positiv match
        /// </summary>
        string Content { get; }
    }
}
