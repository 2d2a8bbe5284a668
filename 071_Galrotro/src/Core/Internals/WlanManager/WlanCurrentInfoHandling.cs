namespace Galrotro.Core.Internals.WlanManager
{
    using Galrotro.Core.Contracts;

    /// <summary>
    /// This data type encapsulates required current information of the
    /// (currently active) WLAN connection.
    /// </summary>
    internal class WlanCurrentInfoHandling : IL2WlanCurrentInfoHandling
    {
    }
}
