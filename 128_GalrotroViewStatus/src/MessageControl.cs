/*
 * A browser fixed at 605 by 128 with scrollbars off. It shows a messaging object either by
 * navigating to its URI or by loading its content as the page's HTML.
 */
using System.Drawing;
using System.Windows.Forms;
using Galrotro.Contracts.Model;

namespace Galrotro.View.Status
{
    internal sealed class MessageControl : WebBrowser
    {
        private const int DefaultWidth = 605;
        private const int DefaultHeight = 128;

        public MessageControl()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            SuspendLayout();

            Size = new Size(DefaultWidth, DefaultHeight);
            ScrollBarsEnabled = false;

            ResumeLayout();
        }

        public void DisplayMessaging(IMessagingObject messagingObject)
        {
            if (messagingObject == null)
            {
                return;
            }

            if (!messagingObject.HasContent && !messagingObject.IsUri)
            {
                return;
            }

            // When an object has both a URI and content, the URI wins and the content is ignored.
            if (messagingObject.IsUri)
            {
                Navigate(messagingObject.Uri);
                return;
            }

            DocumentText = messagingObject.Content;
        }
    }
}
