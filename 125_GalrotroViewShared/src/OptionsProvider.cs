/*
 * Wraps a container tool whose custom tool must be an option tool, and clears that tool's options
 * whenever the item is set to null.
 */
using System;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Gui.Interfaces.View;

namespace Galrotro.View.Shared
{
    public class OptionsProvider<TItem> : EnableToolProvider<TItem>
    {
        public IOptionTool OptionTool { get; private set; }

        public OptionsProvider(ITool tool)
            : base(tool)
        {
            // Either failed cast throws ArgumentException naming "tool", so OptionTool is never
            // null after construction.
            var container = Tool as IContainerTool;

            if (container == null)
            {
                throw new ArgumentException("Tool must implement IContainerTool", "tool");
            }

            OptionTool = container.CustomTool as IOptionTool;

            if (OptionTool == null)
            {
                throw new ArgumentException("Tools custom tool must implement IOptionTool", "tool");
            }
        }

        public override void SetItem(TItem item)
        {
            //Call the base implementation.
            base.SetItem(item);
            //If the item is null, reset the custom tool's options.
            if (item == null)
            {
                // Runs after the base call; for a value-type TItem the null check is never true,
                // so options are never reset.
                OptionTool.ResetOptions();
            }
        }
    }
}
