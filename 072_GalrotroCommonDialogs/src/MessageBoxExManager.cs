using System;
using System.Drawing;
using System.Windows.Forms;

namespace Galrotro.CommonDialogs
{
    /// <summary>
    /// Creates the product's message boxes; the caller adds the buttons and shows the box.
    /// The name is not kept: every box is a form named MessageBoxExForm.
    /// </summary>
    public static class MessageBoxExManager
    {
        public static MessageBoxEx CreateMessageBox(string name, string caption, string text, Font font, MessageBoxIcon icon, bool topMost)
        {
            return CreateMessageBox(name, caption, text, font, icon, topMost, null);
        }

        /// <summary>
        /// With a handler, the web addresses in the text are links; a click passes the address to
        /// linkClicked.
        /// </summary>
        public static MessageBoxEx CreateMessageBox(string name, string caption, string text, Font font, MessageBoxIcon icon, bool topMost, Action<string> linkClicked)
        {
            return new MessageBoxEx(caption, text, font, icon, topMost, linkClicked);
        }
    }
}
