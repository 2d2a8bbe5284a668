/*
 * Callback type that receives one WanEventArgs and returns nothing.
 */
namespace QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper
{
    public delegate void WanEventRaiser(WanEventArgs e);
}
