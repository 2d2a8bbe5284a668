namespace Galrotro.Data
{
    /// <summary>
    /// Defines the valid vouchers type
    /// </summary>
    public enum VoucherType
    {
        /// <summary>
        /// Vouchers applied with USSD operation
        /// </summary>
        USSD = 0, 

        /// <summary>
        /// Vouchers applied with SMS
        /// </summary>
        SMS
    }
}
