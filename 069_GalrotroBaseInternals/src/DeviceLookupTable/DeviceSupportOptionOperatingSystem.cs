/*
 * Keeps an architecture string and a content string as an operating-system precondition option.
 * Both are set once in the internal constructor and are read-only afterwards. Clone creates a new
 * instance that carries the same architecture and content values.
 */
using System.Xml.Serialization;
using System.Xml.Schema;
using Galrotro.Base.Internals.DeviceLookupTable.Serializer;
using Galrotro.LogEngine;


namespace Galrotro.Base.Internals.DeviceLookupTable {
  internal class DeviceSupportOptionOperatingSystem : DeviceSupportOptionPrecondition, Galrotro.Base.Contracts.IL0DeviceSupportOptionOperatingSystem {
    public string Architecture { get; private set; }
    public string Content { get; private set; }

    internal override DeviceSupportOptionPrecondition Clone()
    {
      return new DeviceSupportOptionOperatingSystem(Architecture, Content);
    }

    internal DeviceSupportOptionOperatingSystem(string architecture, string content)
    {
      Architecture = architecture;
      Content = content;
    }
  }
}
