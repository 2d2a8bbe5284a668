namespace Galrotro.NtService.Core
{
    using System;
    using System.Diagnostics;
    using System.Threading;
    using Base.Contracts;
    using LogEngine;

    /// <summary>
    /// Asynchronously moves network binding paths on a background thread.
    /// </summary>
    internal class BindingPathModifier
    {
        private readonly Logger logger;

        private readonly IWin32NetCfgBinding networkConfigurator;
        
        /// <summary>
        /// Moves the given bindings path after Rndis.
        /// </summary>
        /// <param name="instanceId">The instance id.</param>
        internal void MoveRndisBindingPathAfter(Guid instanceId)
        {
            // The call returns at once. The caller gets no result or exception, and failures only
            // reach the log.
            var movingBindingThread = new Thread(this.MovingRndisBindingPathAfter);
            // As a background thread it does not keep the process alive, so a move still running
            // at service shutdown may be cut off.
            movingBindingThread.IsBackground = true;
            movingBindingThread.Name = "RBP";
            movingBindingThread.Start(instanceId);
        }

        /// <summary>
        /// Writes the error message.
        /// </summary>
        /// <param name="message">The message.</param>
        private void WriteErrorMessage(string message)
        {
            this.logger.Log(TraceLevel.Error, message);
        }

        /// <summary>
        /// Moving the rndis binding path after.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        private void MovingRndisBindingPathAfter(object parameter)
        {
            // All exceptions are caught here, including a bad cast of the parameter. An exception
            // escaping a thread started this way would end the process.
            try
            {
                // Start always passes a Guid from MoveRndisBindingPathAfter, so this unboxing
                // matches what is passed in.
                var instanceId = (Guid) parameter;
                this.networkConfigurator.RndisMoveAfter(instanceId);
            }
            catch (Exception ex)
            {
                this.WriteErrorMessage(ex.ToString());
            }
        }

        ///<summary>
        /// Initializes a new instance of the <see cref="BindingPathModifier"/> object.
        ///</summary>
        /// <param name="networkConfigurator">The network configurator.</param>
        internal BindingPathModifier(IWin32NetCfgBinding networkConfigurator)
        {
            // The logger is created before the configurator is stored, so any later failure on the
            // worker thread can always be logged.
            this.logger = LoggerProvider.GetKnownLogger(KnownLoggerType.InfrastructureExtension, "BINDINGMODIFIER");
            this.networkConfigurator = networkConfigurator;
        }
    }
}
