/*
 * Hands event subscribers a single long result, set only at construction.
 */
using System;

namespace Galrotro.Base.Contracts {

    public class UnblockingPinFinishedEventArgs : EventArgs {
        public long Result { get; private set; }

        public UnblockingPinFinishedEventArgs(long result) {
            this.Result = result;
        }
    }
}
