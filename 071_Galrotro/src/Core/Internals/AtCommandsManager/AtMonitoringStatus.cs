/*
 * Four monitoring states; an unset field defaults to Starting, which is 0.
 */
namespace Galrotro.Core.Internals.AtCommandsManager
{
   internal enum AtMonitoringStatus
   {
      Starting,
      Started,
      Stopping,
      Stopped,
   }
}
