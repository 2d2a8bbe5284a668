/*
 * Shows the current program's name on a text tool and clears the text when no program is set.
 */
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Core.Contracts;
using Galrotro.View.Shared;

namespace Galrotro.View.Shortcut
{
    internal sealed class LabelProvider : TextToolProvider<IProgram>
    {
        private bool vpn;

        public LabelProvider(ITool tool, bool vpn) : base(tool)
        {
            this.vpn = vpn;
        }

        public override void SetItem(IProgram item)
        {
            base.SetItem(item);

            if (item != null)
            {
                // The tool is enabled when vpn is true or the program is not OpCo; a null item
                // leaves the enabled state as it was.
                Tool.Enabled = vpn || !item.IsOpCo;
            }

            TextTool.SetText(item == null ? string.Empty : item.Name);
        }
    }
}
