// Stand-in for the interop assembly of FortiClient's COM type library (FCCOMINTDLLLib), written from
// the callers (082's VpnFortinetWrapper): the VPN interface with the members it calls. FortiClient is
// not installed here, and nothing creates the client object.
namespace FCCOMINTDLLLib
{
    public interface VPN
    {
        void Connect(string tunnel);

        void Disconnect(string tunnel);

        void SendXAuthResponse(string tunnel, string userName, string password, bool savePassword);

        bool IsConnected(string tunnel);
    }
}
