/*
 * Operator list status; Unknown is zero, so it is the default value.
 */
namespace QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper
{
    public enum OpInfoStat
    {
        Forbidden = 3,
        Current = 2,
        Available = 1,
        Unknown = 0,
    }
}
