/*
 * Sets up a shortcuts ribbon button with the new-program caption and image, and leaves Enabled
 * untouched, whereas the delete button starts disabled.
 */
using Galrotro.Gui.Interfaces.View;
using Galrotro.Resources;
using Galrotro.View.Shared;

namespace Galrotro.Gui.View.Shortcut
{
    /// <summary>
    /// Ribbon button that adds a new program shortcut.
    /// </summary>
    internal sealed class NewShortcutTool : ToolbarButton
    {
        /// <summary>
        /// Shares its tab-and-group prefix with the delete button's key.
        /// </summary>
        private const string MyKey = "ShortcutsRibbonTab.Shortcuts.New";

        internal NewShortcutTool(IToolbar toolbar) : base(MyKey, toolbar)
        {
            Decoration.Caption = Strings.ButtonNew;
            Decoration.Image = Images.ImgNewProgram;
        }
    }
}
