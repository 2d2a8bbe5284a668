namespace Galrotro.MbbManagement
{
    /// <summary>
    /// Network registration of a device: the provider it is registered with, the state and mode of
    /// the registration and the data class in use.
    /// </summary>
    public interface IMbbRegistration : IMbbObject
    {
        string ProviderId { get; }
        string ProviderName { get; }
        MbbRegisterState RegisterState { get; }
        MbbRegisterMode RegisterMode { get; }
        MbbDataClass CurrentDataClass { get; }

        /// <summary>
        /// Registers automatically or manually with the given provider and data class; returns the
        /// request id (0 on failure), the result comes with OnSetRegisterModeComplete.
        /// </summary>
        ulong SetRegisterMode(MbbRegisterMode registerMode, string providerId, MbbDataClass dataClass);
    }
}
