/*
 * Enables or disables the reset tool for the current usage item and leaves all of the work to the
 * EnableToolProvider base.
 */
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Gui.Interfaces.Model;
using Galrotro.View.Shared;

namespace Galrotro.View.Usage
{
    class ResetToolProvider : EnableToolProvider<IUsage>
    {
        public ResetToolProvider(ITool tool)
            : base(tool)
        {
        }

        public override void SetItem(IUsage item)
        {
            base.SetItem(item);
        }
    }
}
