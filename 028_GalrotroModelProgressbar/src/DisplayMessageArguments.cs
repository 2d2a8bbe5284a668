/*
 * Carries the settings for one message box (caption, text, icon, top-most flag and button texts)
 * to the common dialogs model. It also carries back whether the first option was chosen.
 */
using System;
using System.Windows.Forms;
using Galrotro.Gui.Interfaces.Common;

namespace Galrotro.Model.Progressbar
{
    internal class DisplayMessageArguments : IDisplayMessageArguments
    {
        public MessageType Type { get; private set; }

        public String MessageBoxCaption { get; internal set; }

        public String MessageBoxText { get; internal set; }

        public MessageBoxIcon Icon { get; internal set; }

        public Boolean TopMost { get; internal set; }

        public String OptionButton1Text { get; internal set; }

        public String CancelButtonText { get; internal set; }

        /// <summary>
        /// Unlike the other properties, its setter is public, so the receiving dialog code outside
        /// this assembly can write the result back.
        /// </summary>
        public Boolean Option1IsChosen { get; set; }

        internal DisplayMessageArguments(MessageType type)
        {
            Type = type;
        }
    }
}
