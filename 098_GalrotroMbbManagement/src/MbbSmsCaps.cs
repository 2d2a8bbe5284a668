using System;

namespace Galrotro.MbbManagement
{
    /// <summary>
    /// SMS capabilities of a device as bits; the values are those of MBN_SMS_CAPS.
    /// </summary>
    [Flags]
    public enum MbbSmsCaps
    {
        NONE = 0x00000000,
        PDU_RECEIVE = 0x00000001,
        PDU_SEND = 0x00000002,
        TEXT_RECEIVE = 0x00000004,
        TEXT_SEND = 0x00000008
    }
}
