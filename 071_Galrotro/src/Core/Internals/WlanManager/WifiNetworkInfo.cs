/*
 * Three flags about a Wi-Fi network; a default instance has all three set to false.
 */
namespace Galrotro.Core.Internals.WlanManager
{
   internal struct WifiNetworkInfo
   {
      internal bool Usable;
      internal bool HasProfile;
      internal bool HasSsid;
   }
}
