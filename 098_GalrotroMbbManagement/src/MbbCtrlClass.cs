using System;

namespace Galrotro.MbbManagement
{
    /// <summary>
    /// Control capabilities of a device as bits; the values are those of MBN_CTRL_CAPS.
    /// </summary>
    [Flags]
    public enum MbbCtrlClass
    {
        NONE = 0x00000000,
        REG_MANUAL = 0x00000001,
        HW_RADIO_SWITCH = 0x00000002,
        CDMA_MOBILE_IP = 0x00000004,
        CDMA_SIMPLE_IP = 0x00000008,
        PROTECT_UNIQUEID = 0x00000010
    }
}
