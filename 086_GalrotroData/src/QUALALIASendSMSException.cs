using System;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;

namespace Galrotro.Data
{
    /// <summary>
    /// Error definition thrown when there was a problem sending an SMS from QUALALIA
    /// </summary>
    [Serializable, ClassInterface(ClassInterfaceType.AutoDispatch)]
    public class QUALALIASendSMSException : Exception
    {
        #region Declarations

        /// <summary>
        /// Starts empty so Method and Msg read "" rather than null after the parameterless
        /// constructor.
        /// </summary>
        private string method = String.Empty;

        private string msg = String.Empty;

        #endregion

        #region Constructors

        /// <summary>
        /// Leaves Method and Msg empty; the message and inner exception are the Exception defaults.
        /// </summary>
        public QUALALIASendSMSException()
            : base()
        {
            // Empty contructor to allow passing in of exceptions
        }

        /// <summary>
        /// Overloaded constructor
        /// </summary>
        /// <param name="logMessage"></param>
        /// <param name="inner"></param>
        /// <param name="method"></param>
        /// <param name="msg"></param>
        public QUALALIASendSMSException(
            string logMessage,
            Exception inner,
            string method,
            string msg)
            : base(logMessage, inner) // call parent constructor
        {
            // Assign new properties
            this.method = method;
            this.msg = msg;
        }

        /// <summary>
        /// Constructor for deserializing the object
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        protected QUALALIASendSMSException(
            SerializationInfo info, StreamingContext context)
            : base(info, context) // call parent constructor
        {
            // Assign new properties
            this.method = info.GetString("method");
            // Keys must match GetObjectData exactly, otherwise deserialization throws on the
            // missing entry.
            this.msg = info.GetString("msg");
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
            // "method" and "msg" are the keys read back by the protected serialization
            // constructor.
            info.AddValue("msg", this.msg, typeof(string));
            // Call parent method
            base.GetObjectData(info, context);
        }

        #endregion

        #region Properties

        /// <summary>
        /// The method that was trying to carry out an action when this exception was thrown
        /// </summary>
        public string Method
        {
            get { return this.method; }
            set { this.method = value; }
        }

        /// <summary>
        /// The SMS message that was not able to be sent
        /// </summary>
        public string Msg
        {
            get { return this.msg; }
            set { this.msg = value; }
        }

        #endregion
    }
}
