/*
 * Carries an entry name and an auto-VPN flag as a value pair, and the constructor only assigns
 * both.
 */
namespace Galrotro.View.Connection.DialUp
{
    public struct SetAutoVpnParameter
    {
        public SetAutoVpnParameter(string entryName, bool autoVpn) : this()
        {
            EntryName = entryName;
            AutoVpn = autoVpn;
        }
        public string EntryName { get; set; }
        public bool AutoVpn { get; set; }
    }
}
