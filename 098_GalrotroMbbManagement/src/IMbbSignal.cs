namespace Galrotro.MbbManagement
{
    /// <summary>
    /// Signal of a device.
    /// </summary>
    public interface IMbbSignal
    {
        /// <summary> Signal strength as the device reports it (0..31, 99 when unknown). </summary>
        int GetSignalStrength();
    }
}
