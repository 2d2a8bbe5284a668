using Galrotro.DeviceAccess.Contracts;

namespace Galrotro.Core.Contracts
{
    /// <summary>
    /// This class is the event args class of the wlan manager events.
    /// </summary>
    public class WlanManagerEventArgs : TickCountEventArgs
    {
        /// <summary>
        /// Gets the type of the change.
        /// </summary>
        /// <value>
        /// The type of the change, which can be a combination of the enum values.
        /// </value>
        public WlanManagerChange Change { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="WlanManagerEventArgs"/> class.
        /// </summary>
        /// <param name="change">
        /// The type of the change.
        /// </param>
        public WlanManagerEventArgs(WlanManagerChange change)
        {
            // Change may hold several WlanManagerChange flags at once. Test single changes with a
            // bit mask or HasFlag, never with ==.
            Change = change;
        }
    }
}
