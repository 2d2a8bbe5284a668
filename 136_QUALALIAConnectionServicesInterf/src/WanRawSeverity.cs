/*
 * Raw error severity; Critical is 1, Warning 2, Optional 3 and Unknown zero.
 */
namespace QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper
{
    public enum WanRawSeverity
    {
        Optional = 3,
        Unknown = 0,
        Warning = 2,
        Critical = 1,
    }
}
