using System;

namespace Galrotro.MbbManagement
{
    /// <summary>
    /// One stored message as read from the device, raw and as PDU text.
    /// </summary>
    public interface IMbbSmsReadMsgPdu
    {
        uint Index { get; }
        Array Message { get; }
        string PduData { get; }
        MbbSmsStatus Status { get; }
    }
}
