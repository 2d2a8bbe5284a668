/*
 * Ties the reset tool to the selected usage item through EnableToolProvider, and the SetItem
 * override only forwards to the base.
 */
using Galrotro.View.Shared;

using Galrotro.Gui.Interfaces.Common;

namespace Galrotro.Gui.View.Usage
{
    internal class ResetToolProvider : EnableToolProvider<IUsage>
    {
        internal ResetToolProvider(ITool tool)
            : base(tool)
        { }

        public override void SetItem(IUsage item)
        {
            base.SetItem(item);
        }
    }
}
