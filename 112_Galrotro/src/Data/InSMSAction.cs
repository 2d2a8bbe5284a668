namespace Galrotro.Data
{
    /// <summary>
    /// Possible actions to define what to do when the received SMS is matched
    /// </summary>
    public enum InSMSAction
    {
        /// <summary>
        /// Shows the received SMS message to the user
        /// </summary>
        MessageBox = 0, 

        /// <summary>
        /// Launch the default browser and navigates to certain website
        /// </summary>
        Browser, 

        /// <summary>
        /// Passes the message body using the send SMS function
        /// </summary>
        Plugin, 

        /// <summary>
        /// Updates the homezone board
        /// </summary>
        HomeZone, 

        /// <summary>
        /// Updates the msisdn board
        /// </summary>
        MSISDN, 

        /// <summary>
        /// Updates the voucher board
        /// </summary>
        Voucher
    }
}
