/*
 * Stores a name and content string as a minimal-version precondition option. Both values are fixed
 * at construction. Clone builds a separate instance with the same name and content, so callers can
 * copy an option held through the base type.
 */
using System.Xml.Serialization;
using System.Xml.Schema;
using Galrotro.Base.Internals.DeviceLookupTable.Serializer;
using Galrotro.LogEngine;


namespace Galrotro.Base.Internals.DeviceLookupTable {
  internal class DeviceSupportOptionMinimalVersion : DeviceSupportOptionPrecondition, Galrotro.Base.Contracts.IL0DeviceSupportOptionMinimalVersion {
    public string Name { get; private set; }
    public string Content { get; private set; }

    internal override DeviceSupportOptionPrecondition Clone()
    {
      return new DeviceSupportOptionMinimalVersion(Name, Content);
    }

    internal DeviceSupportOptionMinimalVersion(string name, string content)
    {
      Name = name;
      Content = content;
    }
  }
}
