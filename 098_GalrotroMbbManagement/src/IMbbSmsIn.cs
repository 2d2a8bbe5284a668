using System;

namespace Galrotro.MbbManagement
{
    /// <summary>
    /// A received SMS as read from the device and decoded from its PDU.
    /// </summary>
    public interface IMbbSmsIn
    {
        Guid Guid { get; }
        string SenderNumber { get; }
        string MessageText { get; }
        DateTime TPServiceCentreTimeStamp { get; }
    }
}
