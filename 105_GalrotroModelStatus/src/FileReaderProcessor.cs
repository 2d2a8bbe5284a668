/*
 * Loads file-backed messaging objects. When an object carries a URI, the whole text of that file
 * becomes its content before MessagingObjectProcessed is raised. Objects without a URI are raised
 * unchanged.
 */
namespace Galrotro.Model.Status
{
    using System;
    using System.Diagnostics;
    using System.IO;

    using Galrotro.Gui.Interfaces.Common;
    using Galrotro.LogEngine;

    class FileReaderProcessor : MessagingProcessorBase, IMessagingProcessor
    {
        private static readonly Logger logger = LoggerProvider.GetKnownLogger(KnownLoggerType.GalrotroSoftware);

        public void ProcessMessagingObject(IMessagingObject messagingObject)
        {
            if (!messagingObject.IsUri)
            {
                this.InvokeMessagingObjectProcessed(messagingObject);
                return;
            }

            try
            {
                messagingObject.Content = File.ReadAllText(messagingObject.Uri);

                this.InvokeMessagingObjectProcessed(messagingObject);
            }
            catch (Exception exception)
            {
                // A failed read is only logged, so subscribers receive no event for this object.
                logger.Log(TraceLevel.Error, exception, "Unable to read from URI.");
            }
        }
    }
}
