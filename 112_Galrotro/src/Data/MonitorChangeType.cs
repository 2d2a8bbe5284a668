/*
 * Names the two kinds of monitored change: something created, or something deleted.
 */
namespace Galrotro.Data
{
    public enum MonitorChangeType
    {
        Created,
        Deleted
    }
}
