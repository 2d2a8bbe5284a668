/*
 * A port broadcast that extends the common header with the port name.
 */
namespace Galrotro.Base.Contracts
{
    public interface IWin32DevBroadcastPort : IWin32DevBroadcastHdr
    {
        string Name { get; }
    }
}
