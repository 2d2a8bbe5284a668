/*
 * Pairs a combo box tool with a label tool so that both follow the same program: each SetItem call
 * passes the item to the label's own EnableToolProvider first, then to the base combo box
 * provider.
 */
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Core.Contracts;
using Galrotro.View.Shared;

namespace Galrotro.View.Shortcut
{
    internal class ComboBoxWithLabelProgramProvider : ComboBoxProvider<IProgram>
    {
        private readonly EnableToolProvider<IProgram> labelProvider;
        
        public ComboBoxWithLabelProgramProvider (ITool label, ITool tool) : base (tool)
        {
            this.labelProvider = new EnableToolProvider<IProgram> (label);
        }

        public override void SetItem (IProgram item)
        {
            this.labelProvider.SetItem (item);
            base.SetItem (item);
        }
    }
}
