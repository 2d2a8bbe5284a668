/*
 * Holds a name and content string pair for a registry value. Both are set once by the internal
 * constructor and exposed read-only through the two contract interfaces. Neither value is checked,
 * so nulls pass through.
 */
using System.Xml.Serialization;
using System.Xml.Schema;
using Galrotro.Base.Internals.DeviceLookupTable.Serializer;
using Galrotro.LogEngine;


namespace Galrotro.Base.Internals.DeviceLookupTable {
    internal class DeviceLookupTableRegistryValue : Galrotro.Base.Contracts.IL0DeviceLookupTableRegistryValue, Galrotro.Base.Contracts.IL0DeviceLookupTableVersionDefinition {
        public string Name { get; private set; }
        public string Content { get; private set; }

    internal DeviceLookupTableRegistryValue(string name, string content)
    {
      Name = name;
      Content = content;
    }
    }
}
