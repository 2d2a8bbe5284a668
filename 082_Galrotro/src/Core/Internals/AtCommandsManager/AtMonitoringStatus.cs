/*
 * Four monitoring lifecycle states, numbered 0 to 3 in order from starting to stopped.
 */
namespace Galrotro.Core.Internals.AtCommandsManager
{
    enum AtMonitoringStatus
    {
        Starting = 0,
        Started = 1,
        Stopping = 2,
        Stopped = 3
    }
}
