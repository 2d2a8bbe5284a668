namespace Galrotro.DeviceAccess.Contracts
{
    /// <summary>
    ///     Represents the result of a read or search operation with the result set to
    ///     NumberLengthError.
    /// </summary>
    public interface IL1PhonebookResultNumberLengthError : IL1PhonebookResult
    {
        /// <summary>
        ///     MaximumLength
        /// </summary>
        int MaximumLength { get; }
    }
}
