namespace Galrotro.DeviceAccess.Contracts
{
    #region Event arguments

    /// <summary>
    /// L1 LAN Device Access event arguments type <see cref="TickCountEventArgs"/>.
    /// </summary>
    public class L1LanDeviceAccessEventArgs : TickCountEventArgs
    {
        /// <summary>
        /// Gets the <see cref="L1LanDeviceAccessChange"/> LAN Device Access change argument types
        /// </summary>
        public L1LanDeviceAccessChange Change
        {
            // The setter is private, so Change only changes inside this class; the shown code sets
            // it only in the constructor.
            get;
            private set;
        }

        /// <summary>
        /// Constructor of <see cref="L1LanDeviceAccessEventArgs"/> class
        /// </summary>
        /// <param name="change"><see cref="L1LanDeviceAccessChange"/>Lan Device Access change arguments</param>
        public L1LanDeviceAccessEventArgs(L1LanDeviceAccessChange change)
        {
            // Change is only assigned here and its setter is private, so a handler sees the value
            // the event was raised with for the life of the instance.
            Change = change;
        }
    }

    /// <summary>
    /// L1 WLAN Device Access event arguments type <see cref="TickCountEventArgs"/>.
    /// </summary>
    public class L1WlanDeviceAccessEventArgs : TickCountEventArgs
    {
        /// <summary>
        /// Gets the <see cref="L1WlanDeviceAccessChange"/> WLAN Device Access change argument types
        /// </summary>
        public L1WlanDeviceAccessChange Change
        {
            get;
            private set;
        }

        /// <summary>
        /// Constructor of <see cref="L1WlanDeviceAccessEventArgs"/> class
        /// </summary>
        /// <param name="change"><see cref="L1WlanDeviceAccessChange"/>WLAN Device Access change arguments</param>
        public L1WlanDeviceAccessEventArgs(L1WlanDeviceAccessChange change)
        {
            // Same pattern as the LAN arguments: the change is fixed at construction and handlers
            // cannot replace it.
            Change = change;
        }
    }

    /// <summary>
    /// L1 Master Device Manager event arguments type <see cref="TickCountEventArgs"/>.
    /// </summary>
    public class L1MasterDeviceManagerEventArgs : TickCountEventArgs
    {
        /// <summary>
        /// Gets the <see cref="L1MasterDeviceManagerChange"/> Master Device Manager change argument types
        /// </summary>
        public L1MasterDeviceManagerChange Change
        {
            get;
            private set;
        }

        /// <summary>
        /// Constructor of <see cref="L1MasterDeviceManagerEventArgs"/> class
        /// </summary>
        /// <param name="change"><see cref="L1MasterDeviceManagerChange"/>Master Device Manager change arguments</param>
        public L1MasterDeviceManagerEventArgs(L1MasterDeviceManagerChange change)
        {
            // Master Device Manager changes are carried the same way, set once here and read-only
            // to handlers.
            Change = change;
        }
    }
   
    #endregion
}
