/*
 * Usage limit choices backed by int: PreventConnection 0, AllowConnection 1.
 */
namespace Galrotro.Contracts.Common
{
    public enum UsageLimitOptions : int
    {
        PreventConnection = 0,
        AllowConnection
    }  
}
