/*
 * Keeps a label tool's enabled state in step with a combo box: SetItem enables or disables the
 * label first, then the combo box, both according to whether the item is null.
 */
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Gui.Interfaces.View;

namespace Galrotro.View.Shared
{
    public class ComboBoxWithLabelProvider : ComboBoxProvider<IUsage>
    {
        private readonly EnableToolProvider<IUsage> labelProvider;

        public ComboBoxWithLabelProvider(ITool label, ITool tool)
            : base(tool)
        {
            this.labelProvider = new EnableToolProvider<IUsage>(label);
        }

        public override void SetItem(IUsage item)
        {
            this.labelProvider.SetItem(item);
            base.SetItem(item);
        }
    }
}
