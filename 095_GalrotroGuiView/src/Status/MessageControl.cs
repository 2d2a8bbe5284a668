/*
 * Embeds a browser panel with a fixed default size and no scroll bars, and shows a messaging
 * object in it. A URI is navigated to and wins over inline content. With no object, or with
 * neither a URI nor content, the current page stays as it is.
 */
namespace Galrotro.Gui.View.Status
{
    using System.Drawing;
    using System.Windows.Forms;

    using Galrotro.Gui.Interfaces.Common;

    internal sealed class MessageControl : WebBrowser
    {
        private const int DefaultWidth = 605;
        private const int DefaultHeight = 143;

        public MessageControl()
        {
            this.InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.Size = new Size(DefaultWidth, DefaultHeight);
            ScrollBarsEnabled = false;
            this.ResumeLayout();
        }

        public void DisplayMessaging(IMessagingObject messagingObject)
        {
            if (messagingObject is null)
            {
                return;
            }

            if (!messagingObject.HasContent && !messagingObject.IsUri)
            {
                return;
            }

            if (messagingObject.IsUri)
            {
                this.Navigate(messagingObject.Uri);
            }
            else
            {
                this.DocumentText = messagingObject.Content;
            }
        }
    }
}
