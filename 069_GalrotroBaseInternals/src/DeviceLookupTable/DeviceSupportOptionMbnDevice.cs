/*
 * Wraps a single boolean as a precondition option. The flag is set only through the internal
 * constructor. Clone returns a new instance holding the same flag, as the abstract base requires.
 */
using System.Xml.Serialization;
using System.Xml.Schema;
using Galrotro.Base.Internals.DeviceLookupTable.Serializer;
using Galrotro.LogEngine;


namespace Galrotro.Base.Internals.DeviceLookupTable {
  internal class DeviceSupportOptionMbnDevice : DeviceSupportOptionPrecondition, Galrotro.Base.Contracts.IL0DeviceSupportOptionMbnDevice {
    public bool Content { get; private set; }

    internal override DeviceSupportOptionPrecondition Clone()
    {
      return new DeviceSupportOptionMbnDevice(Content);
    }

    internal DeviceSupportOptionMbnDevice(bool content)
    {
      Content = content;
    }
  }
}
