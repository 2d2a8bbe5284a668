namespace Galrotro.MbbManagement
{
    /// <summary>
    /// Hardware and software radio state of a device.
    /// </summary>
    public interface IMbbRadio : IMbbObject
    {
        MbbRadioState HardwareRadioState { get; }
        MbbRadioState SoftwareRadioState { get; }

        /// <summary>
        /// Switches the software radio; returns the request id (0 on failure), the result comes
        /// with OnSetSoftwareRadioStateComplete.
        /// </summary>
        ulong SetSoftwareRadioState(MbbRadioState radioState);
    }
}
