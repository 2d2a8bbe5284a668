using Galrotro.Gui.Interfaces.View;
using Galrotro.Resources;
using Galrotro.View.Shared;

namespace Galrotro.Gui.View.Shortcut
{
    /// <summary>
    /// Ribbon button that deletes the selected program shortcut.
    /// </summary>
    internal sealed class DeleteShortcutTool : ToolbarButton
    {
        private const string MyKey = "ShortcutsRibbonTab.Shortcuts.Delete";

        internal DeleteShortcutTool(IToolbar toolbar) : base(MyKey, toolbar)
        {
            Decoration.Caption = Strings.ButtonDelete;
            Decoration.Image = Images.ImgDeleteProgram;
            // by default no program is selected
            Enabled = false;
        }
    }
}
