/*
 * Describes one prompt button: its fixed caption, optional click action, and flags for closing,
 * initial focus, and Accept or Cancel roles.
 */
using System;

namespace Galrotro.CommonDialogs
{
    public struct PromptButton
    {
        public string Text { get; private set; }

        public Action ClickHandler { get; set; }
        public bool IsClosingAction { get; set; }
        public bool IsFocusedButton { get; set; }
        public bool IsAcceptButton { get; set; }
        public bool IsCancelButton { get; set; }

        public PromptButton(string text) : this()
        {
            this.Text = text;
        }
    }
}
