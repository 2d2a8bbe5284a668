namespace Galrotro.Core.Contracts
{
    /// <summary>
    /// A wired (LAN) connection, as the user interface sees it beside IL2WlanConnection and
    /// IL2WwanConnection; the members it needs are those of IL2Connection.
    /// </summary>
    public interface IL2LanConnection : IL2Connection
    {
    }
}
