/*
 * Describes a group of devices exposed three ways: as a read-only list of IDevice items, as a
 * count, and through an enumerator.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Galrotro.DeviceAccess.Interfaces
{
   internal interface IDeviceCollection
   {
      ReadOnlyCollection<IDevice> Devices { get; }
      int Count { get; }

      IEnumerator<IDevice> GetEnumerator();
   }
}
