namespace Galrotro.Core.Contracts
{
    /// <summary>
    /// Passes the events of the mobile core on to the statistics and the reporting manager; it
    /// declares no members, the implementer subscribes to the core's events itself.
    /// </summary>
    public interface IL2ReportingNotifier
    {
    }
}
