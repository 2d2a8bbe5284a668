using Galrotro.Core.Contracts;
using Galrotro.Data;
using Galrotro.Gui.Interfaces.Adapter;
using Galrotro.LogEngine;

namespace QUALALIA.ApplicationHost.Impl
{
    /// <summary>
    /// Handles one kind of core error before it is reported; Handle returns whether the report is
    /// dropped.
    /// </summary>
    internal abstract class MisaliaExceptionHandler
    {
        public abstract bool Handle(QualaliaException exception, Tracer tracer);
    }

    /// <summary>
    /// Gives the handler for a core error's message ID. The handlers of the tree take the older
    /// OneParamException (see OneParamExceptionHandlerFactory, not built): no message ID has one
    /// here, so every error is reported.
    /// </summary>
    internal class MisaliaExceptionHandlerFactory
    {
        internal MisaliaExceptionHandlerFactory(IProgressbarAdapter progressbar, ServiceManager serviceManager, ICoreInstanceProvider coreInstanceProvider)
        {
        }

        internal MisaliaExceptionHandler CreateHandler(QualaliaException exception)
        {
            return null;
        }
    }
}
