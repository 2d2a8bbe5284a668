/*
 * Network preference choices backed by int; NotSet is last, with value 3.
 */
namespace Galrotro.Contracts.Common
{
    public enum NetworkPreferenceOptions : int
    {
        HomeNetworkOnly,
        AbroadNetworkOnly,
        AllNetworks,
        NotSet
    }  
}
