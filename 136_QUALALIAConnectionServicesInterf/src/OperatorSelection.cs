/*
 * Operator selection mode; Automatic is zero, Manual is one and Locked is minus one.
 */
namespace QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper
{
    public enum OperatorSelection
    {
        Manual = 1,
        Automatic = 0,
        Locked = -1,
    }
}
