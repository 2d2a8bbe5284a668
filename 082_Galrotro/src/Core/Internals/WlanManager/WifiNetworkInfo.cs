/*
 * Three independent yes-or-no facts about one Wi-Fi network, all false by default.
 */
namespace Galrotro.Core.Internals.WlanManager
{
    struct WifiNetworkInfo
    {
        public bool HasSsid;
        public bool HasProfile;
        public bool Usable;
    }
}
