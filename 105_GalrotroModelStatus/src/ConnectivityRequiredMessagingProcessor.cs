/*
 * Filters messaging content by connectivity. Content that references a remote http source is
 * passed on only while a network is available. Any other content is passed on with its content
 * cleared. Results leave through the base class's MessagingObjectProcessed event, and an exception
 * is logged without raising any event.
 */
namespace Galrotro.Model.Status
{
    using System;
    using System.Net.NetworkInformation;

    using Galrotro.Gui.Interfaces.Common;
    using Galrotro.LogEngine;

    class ConnectivityRequiredMessagingProcessor : MessagingProcessorBase, IMessagingProcessor
    {
        private const string SrcTag = "src=\"http://";
        private static readonly Logger Logger = LoggerProvider.GetKnownLogger(KnownLoggerType.GalrotroSoftware);

        public void ProcessMessagingObject(IMessagingObject messagingObject)
        {
            try
            {
                // Objects without content are dropped silently, so no event is raised for them.
                if (!messagingObject.HasContent)
                {
                    return;
                }

                var isNetworkAvailable = NetworkInterface.GetIsNetworkAvailable();

                if (messagingObject.Content.Contains(SrcTag))
                {
                    if (!isNetworkAvailable)
                    {
                        // Offline, a newly built MessagingObject is raised in place of the one
                        // received.
                        this.InvokeMessagingObjectProcessed(new MessagingObject(false, string.Empty));
                        return;
                    }

                    this.InvokeMessagingObjectProcessed(messagingObject);
                }
                else
                {
                    messagingObject.Content = null;
                    this.InvokeMessagingObjectProcessed(messagingObject);
                }
            }
            catch (Exception exception)
            {
                Logger.Log(System.Diagnostics.TraceLevel.Error, exception, "ProcessMessagingObject");
            }
        }
    }
}
