using Galrotro.DeviceAccess.Contracts;

namespace Galrotro.MbbManagement
{
    /// <summary>
    /// The PIN unblock that the NT service runs on its own: its MbbDirect loads this assembly from
    /// its folder and creates the first type implementing IMbbDirect.
    /// </summary>
    public class MbbDirect : IMbbDirect
    {
        /// <summary>
        /// Unblocks PIN1 of the device whose interface id (DeviceId) or IMEI (Imei) is deviceIdent.
        /// Returns the request id of the unblock, 0 when no such device is found or the request
        /// was not started.
        /// </summary>
        public long PinUnblock(string puk, string pinNew, string deviceIdent, MbbDeviceIdentMeaning meaning)
        {
            MbbManager manager = MbbManager.GetObject(null);
            foreach (IMbbDevice device in manager.Devices)
            {
                string ident = device.DeviceId;
                if (meaning == MbbDeviceIdentMeaning.Imei)
                {
                    ident = device.Capabilities == null ? null : device.Capabilities.DeviceId;
                }

                if (ident == deviceIdent)
                {
                    return (long)manager.PINUnblock(puk, pinNew, device.DeviceId);
                }
            }

            return 0;
        }
    }
}
