namespace Galrotro.Core.Contracts
{
    /// <summary>
    /// Handling of the current information of the (currently active) Wi-Fi connection, as offered
    /// by the Wi-Fi manager through IL2WlanManager.CurrentInfoHandling; it declares no members.
    /// </summary>
    public interface IL2WlanCurrentInfoHandling
    {
    }
}
