/*
 * Run states; a default value of this type is Normal.
 */
namespace Galrotro.DeviceAccess.Obridex
{
  internal enum SyncRunState
  {
    Normal,
    Suspend,
    Resume,
    Exit,
    Close,
    Kill
  }
}
