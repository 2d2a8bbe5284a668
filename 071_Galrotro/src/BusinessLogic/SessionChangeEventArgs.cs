/*
 * Event arguments carrying a SessionChange, set once in the constructor, on top of the inherited
 * tick-count data.
 */
using Galrotro.DeviceAccess.Contracts;

namespace Galrotro.BusinessLogic
{
    internal class SessionChangeEventArgs : TickCountEventArgs
    {
        public SessionChange Change
        {
            get;
            private set;
        }

        internal SessionChangeEventArgs(SessionChange change)
        {
            this.Change = change;
        }
    }
}
