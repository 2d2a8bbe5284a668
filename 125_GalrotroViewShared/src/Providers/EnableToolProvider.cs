/*
 * Ties a tool's Enabled flag to whether an item is present.
 */
using System;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Gui.Interfaces.View;

namespace Galrotro.View.Shared
{
    public class EnableToolProvider<TItem> : IItemProvider<TItem>
    {
        public ITool Tool { get; private set; }

        public EnableToolProvider(ITool tool)
        {
            if (tool == null)
            {
                throw new ArgumentNullException("tool");
            }

            Tool = tool;
        }

        public virtual void SetItem(TItem item)
        {
            // For a value-type TItem the item is never null, so the tool is always enabled.
            Tool.Enabled = item != null;
        }
    }
}
