using System;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;

namespace Galrotro.Data
{
    /// <summary>
    /// Exception definition thrown when there is a parameter problem in the QUALALIA final stage
    /// </summary>
    [Serializable, ClassInterface(ClassInterfaceType.AutoDispatch)]
    public class QUALALIAParameterErrorException : Exception
    {
        #region Declarations

        /// <summary>
        /// Starts as an empty string so Method reads "" rather than null when the parameterless
        /// constructor is used.
        /// </summary>
        private string method = String.Empty;

        private string param = String.Empty;

        #endregion

        #region Constructors

        /// <summary>
        /// Leaves Method and Param empty; the message and inner exception are the Exception
        /// defaults.
        /// </summary>
        public QUALALIAParameterErrorException()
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
        /// <param name="param"></param>
        public QUALALIAParameterErrorException(
            string message,
            Exception inner,
            string method,
            string param)
            : base(message, inner) // call parent constructor
        {
            // Assign new properties
            this.method = method;
            this.param = param;
        }

        /// <summary>
        /// Constructor for deserializing the object
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        protected QUALALIAParameterErrorException(
            SerializationInfo info, StreamingContext context)
            : base(info, context) // call parent constructor
        {
            // Assign new properties
            this.method = info.GetString("method");
            // These key names must match the ones written in GetObjectData. If a key is renamed on
            // one side only, GetString throws while deserializing.
            this.param = info.GetString("param");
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
            // Custom fields are added before the base data. "method" and "param" are the keys the
            // serialization constructor reads back.
            info.AddValue("param", this.param, typeof(string));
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
            get { return this.method; }
            set { this.method = value; }
        }

        /// <summary>
        /// The parameter that was causing the exception to be thrown
        /// </summary>
        public string Param
        {
            get { return this.param; }
            set { this.param = value; }
        }

        #endregion
    }
}
