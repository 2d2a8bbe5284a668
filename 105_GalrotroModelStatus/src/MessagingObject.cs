/*
 * Holds one message as either a URI or inline content; the constructor fills only one of them, and
 * IsUri and HasContent are true when the matching string is non-empty.
 */
using Galrotro.Gui.Interfaces.Common;

namespace Galrotro.Model.Status
{
    internal class MessagingObject : IMessagingObject
    {
        public bool IsUri { get { return !string.IsNullOrEmpty(Uri); } }

        public string Uri { get; set; }

        public string Content { get; set; }

        public bool HasContent { get { return !string.IsNullOrEmpty(Content); } }

        internal MessagingObject(bool isUri, string content)
        {
            if (isUri)
            {
                Uri = content;
            }
            else
            {
                Content = content;
            }
        }
    }
}
