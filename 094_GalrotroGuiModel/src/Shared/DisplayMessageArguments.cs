/*
 * Holds the settings for one message box (caption, text, icon, top-most flag and button labels),
 * with the message type fixed at construction and a flag that records whether the first option was
 * chosen.
 */
using System.Windows.Forms;
using Galrotro.Gui.Interfaces.Common;

namespace Galrotro.Gui.Model.Shared
{
    internal class DisplayMessageArguments : IDisplayMessageArguments
    {
        public MessageType Type { get; private set; }

        public string MessageBoxCaption { get; internal set; }

        public string MessageBoxText { get; internal set; }

        public MessageBoxIcon Icon { get; internal set; }

        public bool TopMost { get; internal set; }

        public string OptionButton1Text { get; internal set; }

        public string CancelButtonText { get; internal set; }

        /// <summary>
        /// Unlike the other properties, this one has a public setter, so code outside this assembly
        /// can write the result back.
        /// </summary>
        public bool Option1IsChosen { get; set; }

        internal DisplayMessageArguments(MessageType type)
        {
            Type = type;
        }
    }
}
