/*
 * Two roaming situations backed by int: Home is 0, Abroad is 1.
 */
namespace Galrotro.Contracts.Common
{
    public enum RoamingSituation : int
    {
        Home,
        Abroad
    }  
}
