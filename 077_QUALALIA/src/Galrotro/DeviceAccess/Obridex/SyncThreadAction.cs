/*
 * Execution actions and strategies.
 */
namespace Galrotro.DeviceAccess.Obridex
{
  internal enum SyncExecAction
  {
    Block,
    Execute,
    Postpone,
    Discard,
    InternalError
  }

  internal enum SyncExecStrategy
  {
    Normal,
    /// <summary>
    /// Standard shares Normal's value of zero, so Suspend is still one.
    /// </summary>
    Standard = Normal,
    Suspend,
    Exit,
    Cleanup,
    Resume,
  }
}
