/*
 * Event data telling whether a routing change succeeded, with text describing any failure; both
 * values are fixed in the constructor and exposed read-only.
 */
using System;

namespace Galrotro.Data
{
    public class RoutingChangeEventArgs : EventArgs
    {
        private readonly bool isSuccessful;
        private readonly string failureInformation;

        public bool IsSuccessful
        {
            get { return isSuccessful; }
        }

        public string FailureInformation
        {
            get { return failureInformation; }
        }

        public RoutingChangeEventArgs(bool isSuccessful, string failureInformation)
        {
            this.isSuccessful = isSuccessful;
            // Stored as given with no check, so it may be null.
            this.failureInformation = failureInformation;
        }
    }
}
