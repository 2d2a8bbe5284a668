/*
 * Four lifecycle states of an SDK handler, with NotStarted as the zero default.
 */
namespace Galrotro.DeviceAccess.Jalnetia
{
    internal enum SdkHandlerStatus
    {
        NotStarted = 0,
        Starting = 1,
        Stopping = 2,
        Started = 3
    }
}
