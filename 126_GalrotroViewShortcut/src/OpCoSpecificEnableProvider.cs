/*
 * Enables its tool for programs that are not OpCo and disables it for OpCo ones after the base
 * update; a null item leaves the state unchanged.
 */
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Core.Contracts;
using Galrotro.View.Shared;

namespace Galrotro.View.Shortcut
{
    internal sealed class OpCoSpecificEnableProvider : EnableToolProvider<IProgram>
    {
        public OpCoSpecificEnableProvider(ITool tool) : base(tool) { }

        public override void SetItem(IProgram item)
        {
            base.SetItem(item);

            if (item != null)
            {
                Tool.Enabled = !item.IsOpCo;
            }
        }
    }
}
