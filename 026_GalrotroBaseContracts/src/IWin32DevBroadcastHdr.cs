namespace Galrotro.Base.Contracts
{
    /// <summary>
    /// The header of a device change broadcast
    /// </summary>
    public interface IWin32DevBroadcastHdr
    {
    }
}
