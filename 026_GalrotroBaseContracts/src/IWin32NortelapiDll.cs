/*
 * Loads a VPN API library from a file, reports this through Loaded, then connects, queries status
 * and disconnects, with int results.
 */
namespace Galrotro.Base.Contracts
{
    public interface IWin32NortelapiDll
    {
        bool Loaded { get; }
        bool Load(string file);
        bool Unload();
        int CliNortelVpnConnect(string cliArgs);
        int CliNortelVpnStatus();
        int CliNortelVpnDisconnect();
    }
}
