/*
 * Status qualifier; Unknown is zero, Submit one and Command two.
 */
namespace QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper
{
    public enum WanStatusQualifier
    {
        Command = 2,
        Submit = 1,
        Unknown = 0,
    }
}
