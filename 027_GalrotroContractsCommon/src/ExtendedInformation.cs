/*
 * Extended status values that are plain numbers, not flags: Encrypted (3) does not mean Roaming
 * plus HomeZone.
 */
namespace Galrotro.Contracts.Common
{
    public enum ExtendedInformation
    {
        None = 0,
        Roaming = 1,
        HomeZone = 2,
        Encrypted = 3
    }  
}
