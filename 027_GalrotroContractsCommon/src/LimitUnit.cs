/*
 * Limit units backed by int: MB 0, GB 1, Min 2, Hour 3.
 */
namespace Galrotro.Contracts.Common
{
    public enum LimitUnit : int
    {
        MB = 0,
        GB,
        Min,
        Hour
    }  
}
