/*
 * Describes one network adapter by instance id, index, unique id and adapter type. Every value is
 * fixed at construction except Index, whose internal setter allows it to be changed later.
 */
using System;

using Galrotro.Base.Contracts;

namespace Galrotro.NtService.Core
{
    internal class NetworkAdapter : IL0NetworkAdapter
    {
        public string InstanceId { get; private set; }

        public long Index { get; internal set; }

        public Guid UniqueId { get; private set; }

        public L0NetworkAdapterType Type { get; private set; }
        
        internal NetworkAdapter(string instanceId, long index, Guid uniqueId, L0NetworkAdapterType type)
        {
            this.InstanceId = instanceId;
            this.Index = index;
            this.UniqueId = uniqueId;
            this.Type = type;
        }
    }
}
