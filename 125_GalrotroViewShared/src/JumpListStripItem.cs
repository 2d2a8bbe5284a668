using System;
using Galrotro.Gui.Interfaces.Common;

namespace Galrotro.View.Shared
{
    /// <summary>
    /// A tool of the taskbar's jump list (and of its thumbnail button): a menu item with a command, kept in a tool strip
    /// that is never shown. The taskbar runs its command as the item's click runs it.
    /// </summary>
    public class JumpListStripItem : AccountStripItem, IJumpListTool
    {
        public JumpListStripItem(ICommand command, string caption)
            : base(command, caption, null, null)
        {
        }

        /// <summary>
        /// The number of the task's image (054's JumpListImages).
        /// </summary>
        public int ImageLocator { get; set; }

        public void PerformJumpListCommand()
        {
            OnClick(EventArgs.Empty);
        }

        /// <summary>
        /// The item's own state: Visible of a menu item also asks whether its strip is shown, and this strip never is.
        /// </summary>
        bool IJumpListTool.Visible
        {
            get { return Available; }
            set { Available = value; }
        }
    }
}
