/*
 * Defines the exceptions raised when a C++/CLI module fails to load. ModuleLoadException carries a
 * message and an optional inner exception. ModuleLoadExceptionHandlerException adds a second,
 * nested exception, for a failure that happens while the first one is being handled. The nested
 * exception is written into the serialization data and read back from it under the same key.
 * ToString prints both the inner and the nested exception.
 */
using System.Runtime.Serialization;
using System;

namespace CrtImplementationDetails
{
    /// <summary>
    /// Occurs when an error was encountered while loading a C++/CLI module.
    /// </summary>
    [Serializable]
    class ModuleLoadException : Exception
    {
        /// <summary>
        /// Deserialization constructor; it only restores the state kept by the Exception base
        /// class.
        /// </summary>
        protected ModuleLoadException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        public ModuleLoadException(String message, Exception innerException) : base(message, innerException)
        {
        }

        public ModuleLoadException(String message) : base(message)
        {
        }

        /// <summary>
        /// Message text for a second failure that occurs after the primary load failure; nothing in
        /// this class reads it.
        /// </summary>
        public const String Nested = "A nested exception occurred after the primary exception that caused the C++ module to fail to load.\n";
    }

    /// <summary>
    /// Occurs when an error is encountered while handling a ModuleLoadException or ModuleLoadExceptionHandlerException.
    /// </summary>
    [Serializable]
    class ModuleLoadExceptionHandlerException : ModuleLoadException
    {
        /// <summary>
        /// The secondary exception; the primary one stays in InnerException.
        /// </summary>
        private Exception nestedException;

        /// <summary>
        /// Placeholders: {0} is the runtime type, {1} the message, {2} the primary (inner)
        /// exception text and {3} the nested exception text, each framed by start and end markers.
        /// </summary>
        private const String formatString = "\n{0}: {1}\n--- Start of primary exception ---\n{2}\n--- End of primary exception ---\n\n--- Start of nested exception ---\n{3}\n--- End of nested exception ---\n";

        protected ModuleLoadExceptionHandlerException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // Reads the key that GetObjectData writes, so the nested exception survives a
            // serialize and deserialize round trip; the cast yields null when null was stored.
            NestedException = (Exception)info.GetValue("NestedException", typeof(Exception));
        }

        public ModuleLoadExceptionHandlerException(String message, Exception innerException, Exception nestedException) 
            : base(message, innerException)
        {
            NestedException = nestedException;
        }

        public Exception NestedException
        {
            get
            {
                return nestedException;
            }

            set
            {
                nestedException = value;
            }
        }

        /// <summary>
        /// Returns the fully qualified name of this exception and its possibly empty caught and nested unwrapped exceptions.
        /// </summary>
        /// <returns>Returns a string that represents the current Exception.</returns>
        public override String ToString() 
        {
            // A missing inner or nested exception becomes an empty string, so the format still
            // prints its markers with nothing between them.
            var innerExceptionString = InnerException != null ? InnerException.ToString() : String.Empty;
            var nestedExceptionString = NestedException != null ? NestedException.ToString() : String.Empty;

            // GetType() goes into {0} through its ToString, which gives the full name of the
            // actual runtime type, including subclasses.
            return String.Format(formatString, GetType(), Message != null ? Message : String.Empty, innerExceptionString != null ? innerExceptionString : String.Empty, nestedExceptionString != null ? nestedExceptionString : String.Empty);
        }

        /// <summary>
        /// Calls the base first so the standard exception fields are stored, then adds the nested
        /// exception under the key that the deserialization constructor reads.
        /// </summary>
        [System.Security.SecurityCritical]
        public override void GetObjectData(SerializationInfo info, StreamingContext context) 
        {
            base.GetObjectData(info, context);
            info.AddValue("NestedException", NestedException, typeof(Exception));
        }
    }
}
