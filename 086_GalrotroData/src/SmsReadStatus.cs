using System;

namespace Galrotro.Data
{
    /// <summary>
    /// SMS Reading Status Enumeration
    /// </summary>
    [Serializable]
    public enum SmsReadStatus
    {
        /// <summary>
        /// Read and Unread Status is Important
        /// </summary>
        All,

        /// <summary>
        /// Unread Status is Important
        /// </summary>
        NotRead,

        /// <summary>
        /// Read Status is Important
        /// </summary>
        Read,

        // Names the API (018's VMCAPI) uses
        Any = All,
        Yes = Read,
        No = NotRead,
    }
}
