using System;

namespace Galrotro.Data
{
    /// <summary>
    /// Represents the UssdCanceledEventArgs state
    /// </summary>
    [Serializable]
    public sealed class UssdCanceledEventArgs : EventArgs
    {
        /// <summary>
        /// Represents the UssdType type
        /// </summary>
        public USSD UssdType { get; set; }

        /// <summary>
        /// Represents the ResultCode type
        /// </summary>
        public UssdResultCode ResultCode { get; set; }

        /// <summary>
        /// Default constructor
        /// </summary>
        public UssdCanceledEventArgs()
        {
            // An instance built without arguments reports USSD.None with OperationNotSupported.
            UssdType = USSD.None;
            ResultCode = UssdResultCode.OperationNotSupported;
        }

        /// <summary>
        /// Overloaded constructor
        /// </summary>
        /// <param name="ussdType">The type of Ussd</param>
        /// <param name="resultCode">The result code</param>
        public UssdCanceledEventArgs(USSD ussdType, UssdResultCode resultCode)
        {
            UssdType = ussdType;
            ResultCode = resultCode;
        }

        /// <summary>
        /// To string override
        /// </summary>
        /// <returns>Returns the string UssdType:ResultCode</returns>
        public override string ToString()
        {
            // Enum names joined by a colon, e.g. "None:OperationNotSupported" for a default
            // instance.
            return UssdType + ":" + ResultCode;
        }
    }
}
