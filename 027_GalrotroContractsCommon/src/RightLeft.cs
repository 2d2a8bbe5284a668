/*
 * Side selector backed by int: Right is 0, Left is 1.
 */
namespace Galrotro.Contracts.Common
{
    public enum RightLeft : int
    {
        Right = 0,
        Left = 1
    }  
}
