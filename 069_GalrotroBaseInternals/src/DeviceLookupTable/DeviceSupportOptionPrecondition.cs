/*
 * Abstract base for precondition options that declares Clone, so callers can copy an option
 * without knowing its concrete type. Only subclasses can construct it.
 */
using System.Xml.Serialization;
using System.Xml.Schema;
using Galrotro.Base.Internals.DeviceLookupTable.Serializer;
using Galrotro.LogEngine;


namespace Galrotro.Base.Internals.DeviceLookupTable {
  internal abstract class DeviceSupportOptionPrecondition : Galrotro.Base.Contracts.IL0DeviceSupportOptionPrecondition {
      internal abstract DeviceSupportOptionPrecondition Clone();

    protected DeviceSupportOptionPrecondition()
    {
    }
  }
}
