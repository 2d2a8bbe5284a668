using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Gui.Interfaces.View;

namespace Galrotro.View.Shared
{
    /// <summary>
    /// The custom control of a popup container tool that lists options, one editor (a check box,
    /// a radio button) each, top down. A choice runs the command registered for the tool's key.
    /// </summary>
    public abstract class OptionListTool : UserControl, ICustomTool, IOptionTool, IKeyObject
    {
        private readonly FlowLayoutPanel panel;

        public event Action ToolFinished;

        protected OptionListTool(string key, IEnumerable<IOption> options)
        {
            Key = key;
            Name = key;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            panel = new FlowLayoutPanel
                {
                    AutoSize = true,
                    AutoSizeMode = AutoSizeMode.GrowAndShrink,
                    FlowDirection = FlowDirection.TopDown,
                    WrapContents = false,
                    Dock = DockStyle.Fill
                };
            Controls.Add(panel);

            foreach (var option in options)
            {
                Add(option.DisplayName, option, option.Selected);
            }
        }

        public string Key { get; private set; }

        protected abstract Control CreateEditor(string displayName, IOption option, bool selected);

        protected abstract void ApplyOptionChange(Control editor, IOption option);

        protected abstract void ResetOptionFor(Control editor);

        /// <summary>
        /// Runs the command of this tool with the chosen option.
        /// </summary>
        protected void Execute(object option)
        {
            CommandFactory.PerformCommand(this, option);
        }

        protected void OnToolFinished()
        {
            var handler = ToolFinished;
            if (handler != null)
            {
                handler();
            }
        }

        public void SetOption(IOption option)
        {
            ApplyOptionChange(EditorOf(option.Value, true), option);
        }

        public void SetOption(IOption option, bool enable)
        {
            SetOption(option);
            EditorOf(option.Value, true).Enabled = enable;
        }

        public void Add(string displayName, IOption option, bool selected)
        {
            panel.Controls.Add(CreateEditor(displayName, option, selected));
        }

        public void Clear()
        {
            panel.Controls.Clear();
        }

        public void ResetOptions()
        {
            foreach (Control editor in panel.Controls)
            {
                ResetOptionFor(editor);
            }
        }

        public void SetOptionName(object value, string displayName)
        {
            EditorOf(value, true).Text = displayName;
        }

        public void EnableOption<T>(T optionValue, bool enable)
        {
            EditorOf(optionValue, true).Enabled = enable;
        }

        public bool IsOptionAvailable<T>(T optionValue)
        {
            return EditorOf(optionValue, false) != null;
        }

        public void ShowOption<T>(T optionValue, bool visible)
        {
            EditorOf(optionValue, true).Visible = visible;
        }

        /// <summary>
        /// The editor of the option with the given value; a value no option has throws
        /// ArgumentException when required, else gives null.
        /// </summary>
        private Control EditorOf(object value, bool required)
        {
            foreach (Control editor in panel.Controls)
            {
                var option = editor.Tag as IOption;
                if (option != null && Equals(option.Value, value))
                {
                    return editor;
                }
            }

            if (required)
            {
                throw new ArgumentException("No option with the value " + value, "value");
            }
            return null;
        }
    }
}
