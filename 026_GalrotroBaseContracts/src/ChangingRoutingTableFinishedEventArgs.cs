/*
 * Carries the outcome of a routing-table change to event subscribers: a success flag plus failure
 * text, both fixed at construction.
 */
using System;

namespace Galrotro.Base.Contracts {

    public class ChangingRoutingTableFinishedEventArgs : EventArgs {
        public bool IsSuccessful { get; private set; }
        public string FailureInformation { get; private set; }

        public ChangingRoutingTableFinishedEventArgs(bool isSuccessful, string failureInformation) {
            this.IsSuccessful = isSuccessful;
            this.FailureInformation = failureInformation;
        }
    }
}
