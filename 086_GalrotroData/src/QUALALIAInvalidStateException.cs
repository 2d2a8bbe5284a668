using System;
using System.Runtime.Serialization;
using System.Runtime.InteropServices;

namespace Galrotro.Data
{
    /// <summary>
    /// This exception will be thrown, when a QUALALIA service method has been called within a wrong state. To avoid this issue, check
    /// the device state before the call.
    /// </summary>
    [Serializable]
    [ClassInterface(ClassInterfaceType.AutoDispatch)]
    public class QUALALIAInvalidStateException : Exception
    {
        /// <summary>
        /// Defaults seen after the parameterless constructor: empty method and allowed states, and
        /// State.Unknown.
        /// </summary>
        private String method = String.Empty;
        private State wrongState = State.Unknown;
        private String allowedStates = String.Empty;

        /// <summary>
        /// Standard constructor.
        /// </summary>
        public QUALALIAInvalidStateException() { }

        /// <summary>
        /// Create and initialize exception explicitly.
        /// </summary>
        /// <param name="message">Additional information</param>
        /// <param name="inner">Inner exception</param>
        /// <param name="method">Affected method</param>
        /// <param name="wrongState">Given state (wrong one)</param>
        /// <param name="allowedStates">A list of allowed states</param>
        public QUALALIAInvalidStateException(string message, Exception inner, string method, State wrongState, string allowedStates)
            : base(message, inner)
        {
            // Values are stored as given; null is accepted and is serialized as null.
            this.method = method;
            this.wrongState = wrongState;
            this.allowedStates = allowedStates;
        }

        /// <summary>
        /// Standard serialization constructor (cross domain architecture)
        /// </summary>
        /// <param name="info">Serialization info</param>
        /// <param name="context">Serialization context</param>
        protected QUALALIAInvalidStateException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // The keys must match those written in GetObjectData. A missing key makes
            // deserialization throw SerializationException, so renaming one side breaks transport
            // across app domains.
            method = info.GetString("method");
            wrongState = (State)info.GetValue("wrongState", typeof(State));
            allowedStates = info.GetString("allowedStates");
        }

        /// <summary>
        /// Standard overridden serialization
        /// </summary>
        /// <param name="info">Serialization info</param>
        /// <param name="context">Serialization context</param>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // These key names are the contract with the serialization constructor; the base
            // exception fields are added after them.
            info.AddValue(@"method", method, typeof(String));
            info.AddValue(@"wrongState", wrongState, typeof(State));
            info.AddValue(@"allowedStates", allowedStates, typeof(String));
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

        /// <summary>
        /// The state, which would cause an error.
        /// </summary>
        public State WrongState
        {
            get
            {
                return wrongState;
            }
            set
            {
                wrongState = value;
            }
        }

        /// <summary>
        /// Ennumeration of allowed states (for debug only)
        /// </summary>
        public String AllowedStates
        {
            get
            {
                return this.allowedStates;
            }
            set
            {
                this.allowedStates = value;
            }
        }
    }
}
