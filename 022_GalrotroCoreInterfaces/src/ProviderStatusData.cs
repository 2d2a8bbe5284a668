/*
 * Defines provider states and a value type pairing one state with a Guid.
 */
namespace Galrotro.Core.Interfaces
{
    using System;

    internal enum ProviderState {
        Active, NotActive, NotReady
    };

    /// <summary>
    /// A default instance holds Active, the zero enum member, and Guid.Empty.
    /// </summary>
    internal struct ProviderStatusData
    {
        public ProviderState state;
        public Guid devId;

        public ProviderStatusData(ProviderState s, Guid id)
        {
            this.state = s;
            this.devId = id;
        } 
    }
}
