/*
 * Base for handlers of a OneParamException: each instance records the message ID it handles, and
 * subclasses implement Handle and decide what its boolean result means.
 */
using Galrotro.Data;
using Galrotro.LogEngine;
using Galrotro.Base.Contracts;

namespace QUALALIA.ApplicationHost.Impl
{
    abstract internal class OneParamExceptionHandler
    {
        public MessageID HandledMessage { get; private set; }

        protected OneParamExceptionHandler( MessageID handledMessage )
        {
            HandledMessage = handledMessage;
        }

        public abstract bool Handle(OneParamException eOne, Tracer tracer);
    }
}
