/*
 * Direction of a device-monitor trace; Rx is zero, so it is the default.
 */
namespace QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper
{
    public enum DevMonDataType
    {
        Tx = 1,
        Rx = 0,
    }
}
