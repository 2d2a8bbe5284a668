/*
 * Event arguments that carry a query's network list. The list reference is stored as given, so
 * later changes to it show through.
 */
using System;
using System.Collections.Generic;
using Galrotro.Data;

namespace Galrotro.DeviceAccess.Contracts {

	[CLSCompliant(false)]
    public class OnQueryAvailableNetworksEventArgs : TickCountEventArgs {
        public List<Network> Networks { get; private set; }

        public OnQueryAvailableNetworksEventArgs(List<Network> Networks) {
            this.Networks = Networks;
        }
    }
}
