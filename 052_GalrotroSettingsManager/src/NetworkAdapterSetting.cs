/*
 * Holds a network adapter's service, type and parent flag, writable only within the assembly, and
 * formats them as semicolon-separated key=value text.
 */
using System;
using Galrotro.Base.Contracts;
using Galrotro.Data;

namespace Galrotro.SettingsManager
{
    internal class NetworkAdapterSetting : INetworkAdapterSetting
    {
        public string Service { get; internal set; }
        public NetworkAdapterType Type { get; internal set; }
        public bool HasParent { get; internal set; }

        public override string ToString()
        {
            // A null Service concatenates as empty text, and the bool prints as True or False, so
            // output looks like Service=;Type=...;HasParent=False.
            return "Service=" + Service + ";Type=" + Type + ";HasParent=" + HasParent;
        }
    }
}
