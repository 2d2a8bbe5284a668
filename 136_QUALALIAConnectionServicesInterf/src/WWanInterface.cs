/*
 * Interface generation selector; Old is zero and is therefore the default.
 */
namespace QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper
{
    public enum WWanInterface
    {
        Win7 = 1,
        Old = 0,
    }
}
