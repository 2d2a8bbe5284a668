namespace Galrotro.Base.Contracts
{
    /// <summary>
    /// This interface describes a simple key/value profile data item.
    /// </summary>
    public interface IProfileDataItem
    {
        /// <summary>
        /// Gets the key of this data entry.
        /// </summary>
        string Key
        {
            get;
        }

        /// <summary>
        /// Gets the value of this data entry.
        /// </summary>
        string Value
        {
            get;
        }
    }
}
