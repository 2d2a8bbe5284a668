namespace Galrotro.Base.Contracts
{
    /// <summary>
    /// An device support option by maximal version value within the registry
    /// </summary>
    public interface IL0DeviceSupportOptionMaximalVersion : IL0DeviceSupportOptionPrecondition
    {
        /// <summary>
        /// The name of the registry value
        /// </summary>
        string Name { get; }

        /// <summary>
        /// The content as a string
        /// </summary>
        string Content { get; }
    }
}
