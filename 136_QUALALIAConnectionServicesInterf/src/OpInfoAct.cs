/*
 * Access technology of an operator entry, 0–7, with Unknown as -1 outside that range.
 */
namespace QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper
{
    public enum OpInfoAct
    {
        Eutran = 7,
        HsdpaHsupa = 6,
        Hsupa = 5,
        Hsdpa = 4,
        Edge = 3,
        Utran = 2,
        GsmCompact = 1,
        Gsm = 0,
        Unknown = -1,
    }
}
