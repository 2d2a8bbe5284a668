/*
 * Toolbar button that runs an ICommand when clicked and carries that command over when the toolbar
 * framework clones it.
 */
using Infragistics.Win.UltraWinToolbars;

using Galrotro.View.Shared;
using Galrotro.Gui.Interfaces.Common;

namespace Galrotro.Gui.View.Prepay
{
    internal class PrepayButtonTool : ToolbarButton
    {
        protected PrepayButtonTool(string key)
            : base(key)
        {
        }

        internal PrepayButtonTool(string key, Toolbar toolbar, ICommand command)
            : base(key, toolbar)
        {
            Command = command;
        }

        private ICommand Command { get; set; }

        protected override void OnToolClick(ToolClickEventArgs e)
        {
            if (Command != null)
                Command.Execute();
        }

        /// <summary>
        /// The clone starts from the key-only constructor with no command; InitializeFrom then
        /// copies the command reference, so the clone runs the same command as the original.
        /// </summary>
        protected override ToolBase Clone(bool cloneNewInstance)
        {
            PrepayButtonTool cloned = new PrepayButtonTool(Key);
            cloned.InitializeFrom(this, cloneNewInstance);
            return cloned;
        }

        protected override void InitializeFrom(ToolBase sourceTool, bool cloneNewInstance)
        {
            // A source that is not a PrepayButtonTool or a subclass of it is refused with
            // ArgumentException before any state is copied.
            if (!typeof(PrepayButtonTool).IsAssignableFrom(sourceTool.GetType()))
                throw new System.ArgumentException("sourceTool");

            PrepayButtonTool fromSource = (PrepayButtonTool)sourceTool;
            Command = fromSource.Command;

            base.InitializeFrom(sourceTool, cloneNewInstance);
        }
    }
}
