/*
 * Lists the networks a connection may use, with fixed values 0 to 3; the later names are aliases
 * sharing those values.
 */
namespace Galrotro.Gui.Interfaces.Common
{
  public enum NetworkPreferenceOptions
  {
    HomeNetworkOnly = 0,
    AbroadNetworkOnly = 1,
    AllNetworks = 2,
    NotSet = 3,

    // Names the connection profile dialog (015) uses
    Automatic = AllNetworks,
    Home = HomeNetworkOnly,
    Roaming = AbroadNetworkOnly,
    Undefined = NotSet
  }
}
