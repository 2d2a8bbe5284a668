/*
 * Roaming preference values 0, 1, 2 and 8; NotSupported is the zero default.
 */
namespace QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper
{
    public enum RoamPref
    {
        AlwaysRoam = 8,
        AlwaysHome = 2,
        Default = 1,
        NotSupported = 0
    }
}
