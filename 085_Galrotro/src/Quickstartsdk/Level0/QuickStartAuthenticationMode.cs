/*
 * Declares authentication modes with explicit values: None 0, PAP 1, CHAP 2.
 */
namespace Quickstartsdk.Level0
{
    public enum QuickStartAuthenticationMode
    {
        None=0,
        PAP = 1,
        CHAP = 2
    }
}
