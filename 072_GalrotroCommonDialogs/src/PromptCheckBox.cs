/*
 * Describes a prompt checkbox: its caption and the callback that receives the new checked state,
 * both fixed at construction.
 */
using System;

namespace Galrotro.CommonDialogs
{
    public struct PromptCheckBox
    {
        public string Text { get; private set; }

        public Action<bool> CheckedChangedHandler { get; private set; }

        public PromptCheckBox(string text, Action<bool> checkedChangedHandler) : this()
        {
            Text = text;
            CheckedChangedHandler = checkedChangedHandler;
        }
    }
}
