using System.Collections.ObjectModel;

namespace Galrotro.MbbManagement
{
    /// <summary>
    /// A mobile broadband device with what was last read from it. MbbManager refreshes the values
    /// on each device event before it raises its own event.
    /// </summary>
    public interface IMbbDevice
    {
        /// <summary> Interface id of the device. </summary>
        string DeviceId { get; }
        MbbDeviceState State { get; }
        IMbbDeviceCapabilities Capabilities { get; }
        IMbbConnection Connection { get; }
        IMbbProvider HomeProvider { get; }
        IMbbRadio Radio { get; }
        IMbbRegistration Registration { get; }
        IMbbSignal Signal { get; }
        IMbbPin Pin { get; }
        IMbbPinInfo PinInfo { get; }

        /// <summary> The default connection profile, or null when the device has none. </summary>
        IMbbProfile DefaultProfile { get; }

        IMbbNetwork GetNetwork();

        /// <summary> Starts reading the stored SMS; they arrive with OnSmsReadComplete. </summary>
        ulong ReadSmsMsgs();

        /// <summary> The SMS read from the device that pass the filter. </summary>
        ReadOnlyCollection<IMbbSmsIn> GetSmsMsgs(MbbSmsMessageFilter messageFilter);

        /// <summary> Sends an SMS; returns the request id, 0 when it was not sent. </summary>
        ulong SendSmsMsg(MbbSmsOut smsOut);
    }
}
