/*
 * Enables a combo box tool when an item is set, and at construction rejects any tool that is not
 * an IComboBoxTool.
 */
using System;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Gui.Interfaces.View;

namespace Galrotro.View.Shared
{
    public class ComboBoxProvider<TItem> : EnableToolProvider<TItem>
    {
        public IComboBoxTool ComboBoxTool { get; private set; }

        public ComboBoxProvider(ITool tool)
            : base(tool)
        {
            this.ComboBoxTool = this.Tool as IComboBoxTool;

            // The base constructor has already thrown for a null tool, so null here means the tool
            // is the wrong type.
            if (this.ComboBoxTool == null)
            {
                throw new ArgumentException("Tools custom tool must implement IOptionTool", "tool");
            }
        }

        public override void SetItem(TItem item)
        {
            base.SetItem(item);            
        }
    }
}
