using Galrotro.DeviceAccess.Contracts;

namespace Galrotro.Core.Contracts
{
    /// <summary>
    /// This class is the event args class of the lan manager events.
    /// </summary>
    public class LanManagerEventArgs : TickCountEventArgs
    {
        /// <summary>
        /// Gets the type of the change.
        /// </summary>
        /// <value>
        /// The type of the change, which can be a combination of the enum values.
        /// </value>
        public LanManagerChange Change { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="LanManagerEventArgs"/> class.
        /// </summary>
        /// <param name="change">
        /// The change.
        /// </param>
        public LanManagerEventArgs(LanManagerChange change)
        {
            // Change may hold several LanManagerChange flags at once. Test single changes with a
            // bit mask or HasFlag, never with ==.
            Change = change;
        }
    }
}
