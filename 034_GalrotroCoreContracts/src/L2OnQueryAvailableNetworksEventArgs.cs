/*
 * Event data holding the networks returned by an available-networks query; only the constructor
 * sets the list.
 */
using System;
using System.Collections.Generic;
using Galrotro.Data;

namespace Galrotro.Core.Contracts
{
    [CLSCompliant(false)]
    public class L2OnQueryAvailableNetworksEventArgs : EventArgs
    {
        public List<Network> Networks { get; private set; }

        public L2OnQueryAvailableNetworksEventArgs(List<Network> Networks)
        {
            this.Networks = Networks;
        }
    }
}
