namespace Galrotro.DeviceAccess.Contracts
{
    /// <summary>
    /// Provides device information functions that are platform specific.
    /// </summary>
    /// <remarks>
    /// Functions in this interface must be implemented in a platform dependent way.
    /// </remarks>
    public interface IMbbDirect
    {
        /// <summary>
        /// Unblocks the blocked SIM PIN of the device by using the puk provided and changes it to the pinNew.
        /// </summary>
        long PinUnblock(string puk, string pinNew, string deviceIdent, MbbDeviceIdentMeaning meaning);
    }
}
