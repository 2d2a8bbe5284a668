/*
 * Routes URI-backed messaging objects by file extension. Files ending in .htm and .html go to the
 * wrapped file reader, and everything else is raised unchanged. The constructor relays the
 * reader's MessagingObjectProcessed event through this processor's own event, so subscribers here
 * also receive the objects the reader fills in.
 */
namespace Galrotro.Model.Status
{
    using System.IO;

    using Galrotro.Gui.Interfaces.Common;

    class HtmlFileTypeProcessor : MessagingProcessorBase, IMessagingProcessor
    {
        private readonly IMessagingProcessor fileReaderProcessor;

        internal HtmlFileTypeProcessor(IMessagingProcessor fileReaderProcessor)
        {
            this.fileReaderProcessor = fileReaderProcessor;
            // Without this relay, objects handed to the reader would never reach this processor's
            // subscribers.
            this.fileReaderProcessor.MessagingObjectProcessed += (message) => this.InvokeMessagingObjectProcessed(message);
        }

        public void ProcessMessagingObject(IMessagingObject messagingObject)
        {
            if (!messagingObject.IsUri)
            {
                this.InvokeMessagingObjectProcessed(messagingObject);
                return;
            }

            var fileInfo = new FileInfo(messagingObject.Uri);
            // The string switch compares ordinally and with case, so ".HTML" falls to the default
            // branch and is not read.
            switch (fileInfo.Extension)
            {
                case ".htm":
                case ".html":
                    this.fileReaderProcessor.ProcessMessagingObject(messagingObject);
                    break;
                
                default:
                    this.InvokeMessagingObjectProcessed(messagingObject);
                    break;
            }
        }
    }
}
