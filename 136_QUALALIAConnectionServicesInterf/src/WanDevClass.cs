/*
 * Device class index; ClassNone equals NumClasses (2), one past the last real class.
 */
namespace QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper
{
    public enum WanDevClass
    {
        ClassNone = 2,
        NumClasses = 2,
        ClassPort = 1,
        ClassModem = 0,
    }
}
