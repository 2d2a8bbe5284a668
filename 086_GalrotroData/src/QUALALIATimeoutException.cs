using System;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;

namespace Galrotro.Data
{
    /// <summary>
    /// Exception definition thrown when there is a timeout problem in the QUALALIA final stage
    /// </summary>
    [Serializable, ClassInterface(ClassInterfaceType.AutoDispatch)]
    public class QUALALIATimeoutException : Exception
    {
        #region Declarations

        /// <summary>
        /// Starts empty so Method reads "" rather than null after the parameterless constructor.
        /// </summary>
        private string method = String.Empty;

        #endregion

        #region Constructors

        /// <summary>
        /// Leaves Method empty; the message and inner exception are the Exception defaults.
        /// </summary>
        public QUALALIATimeoutException()
            : base()
        {
            // Empty contructor to allow passing in of exceptions
        }

        /// <summary>
        /// Overloaded constructor
        /// </summary>
        /// <param name="message"></param>
        /// <param name="inner"></param>
        /// <param name="method"></param>
        public QUALALIATimeoutException(
            string message,
            Exception inner,
            string method)
            : base(message, inner) // call parent constructor
        {
            // Assign new properties
            this.method = method;
        }

        /// <summary>
        /// Constructor for deserializing the object
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        protected QUALALIATimeoutException(
            SerializationInfo info, StreamingContext context)
            : base(info, context) // call parent constructor
        {
            // Assign new properties
            this.method = info.GetString("method");
        }

        /// <summary>
        /// For serializing the object
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>

        public override void GetObjectData(
            SerializationInfo info, StreamingContext context)
        {
            // Add data to the serialized state
            info.AddValue("method", this.method, typeof(string));
            // Call parent method
            base.GetObjectData(info, context);
        }

        #endregion

        #region Properties

        /// <summary>
        /// The function trying to carry out an operation when this exception was thrown
        /// </summary>
        public string Method
        {
            // The value is serialized under the key "method"; the serialization constructor reads
            // that same key back.
            get { return this.method; }
            set { this.method = value; }
        }

        #endregion
    }
}
