namespace Galrotro.Base.Contracts
{
    /// <summary>
    /// The expected input format
    /// </summary>
    public enum FormatType
    {
        /// <summary>
        /// Field is required
        /// </summary>
        Required = 0,

        /// <summary>
        /// For checking phone numbers
        /// </summary>
        PhoneNumber = 1,

        /// <summary>
        /// For checking ip addresses
        /// </summary>
        IpAddress = 2,

        /// <summary>
        /// For checking email addresses
        /// </summary>
        EmailAddress = 3,

        /// <summary>
        /// For checking urls
        /// </summary>
        Url = 4,

        /// <summary>
        /// For checking phone numbers prefix
        /// </summary>
        PhonePrefix = 5,

        /// <summary>
        /// For checking trunk numbers prefix
        /// </summary>
        TrunkPrefix = 6,
        Text = Required,
        TelNumber = PhoneNumber,
        SmscPhonePrefix = PhonePrefix,
        SmscTrunkPrefix = TrunkPrefix,
    }
}
