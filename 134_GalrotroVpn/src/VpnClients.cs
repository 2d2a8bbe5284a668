/*
 * Names the VPN client kinds, ending with Other and None.
 */
namespace Galrotro.Vpn
{
    internal enum VpnClients
    {
        Microsoft
        , AnyConnect
        , F5Networks
        , NCP
        , Nortel
        , SonicWall
        , Fortinet
        , Checkpoint
        , Cisco
        , Other
        , None
    }
}
