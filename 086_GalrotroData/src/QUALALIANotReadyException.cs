using System;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;

namespace Galrotro.Data
{
    /// <summary>
    /// This exception will be thrown, if something didn't succeed prior to the call.
    /// </summary>
    [Serializable]
    [ClassInterface(ClassInterfaceType.AutoDispatch)]
    public class QUALALIANotReadyException : Exception
    {
        /// <summary>
        /// Starts empty, so Method is not null after the parameterless constructor.
        /// </summary>
        private String method = String.Empty;

        /// <summary>
        /// Standard constructor.
        /// </summary>
        public QUALALIANotReadyException() { }

        /// <summary>
        /// Create and initialize exception explicitly.
        /// </summary>
        /// <param name="message">Additional information</param>
        /// <param name="inner">Inner exception</param>
        /// <param name="method">Affected method</param>
        public QUALALIANotReadyException(string message, Exception inner, string method)
            : base(message, inner)
        {
            this.method = method;
        }

        /// <summary>
        /// Standard serialization constructor (cross domain architecture)
        /// </summary>
        /// <param name="info">Serialization info</param>
        /// <param name="context">Serialization context</param>
        protected QUALALIANotReadyException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // Reads the key written by GetObjectData. Both must use "method", or deserialization
            // throws SerializationException.
            method = info.GetString("method");
        }

        /// <summary>
        /// Standard overridden serialization
        /// </summary>
        /// <param name="info">Serialization info</param>
        /// <param name="context">Serialization context</param>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Added before base.GetObjectData, which writes the standard exception fields such as
            // the message and inner exception.
            info.AddValue(@"method", method, typeof(String));
            base.GetObjectData(info, context);
        }

        /// <summary>
        /// Affected method
        /// </summary>
        public String Method
        {
            get
            {
                return method;
            }
            set
            {
                method = value;
            }
        }
    }
}
