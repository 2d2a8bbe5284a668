/*
 * GUI mobile device entry that can also set its preferred WAN connection and update its core.
 */
using Galrotro.Data;
using Galrotro.Core.Contracts;

namespace Galrotro.Contracts.Model
{
  public interface IDeviceEntry : IGuiMobileDevice
  {
    void SetPreferredConnection( PreferredWanConnection value );
    void UpdateCore();
  }
}
