/*
 * Device operations for the GUI: list RAS devices, enable, disable or remove devices, edit a RAS
 * device, and raise events for roaming data, locking and WAN device changes.
 */
using System.Collections.Generic;

using Galrotro.Data;
using Galrotro.Core.Contracts;

using Galrotro.Base.Contracts;

using Galrotro.Platform;

namespace Galrotro.Contracts.Model
{
  public interface IDeviceManager
  {
    IEnumerable<string> RasDevices { get; }
    bool IsWorkingOnDevice { set; }
    void EnableDisableMobileDevice( IGuiMobileDevice device, bool enable );
    void BlRemoveDevice( IGuiDevice device );
    void EditRasDevice();
    /// <summary>
    /// Takes a caller-supplied list of device entries instead of returning a new one.
    /// </summary>
    void GetalvoZoDevices( IList<IDeviceEntry> mobileDevices );

    void RoamI13y( bool roam );
    event MisaliaAction<State, ImsiType> SetRoamI13yData;

    event MisaliaAction CheckLocking;

    event MisaliaAction UpdateWanDevices;
    event MisaliaAction SignalCurrentDeviceChanges;
  }
}
