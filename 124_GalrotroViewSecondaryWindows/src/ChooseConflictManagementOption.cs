using System;
using System.Windows.Forms;

namespace Galrotro.View.SecondaryWindows
{
    /// <summary>
    /// The conflict management option dialog for a named application; help requests go to the
    /// subscribers of HelpShouldBeDisplayed instead of opening the help file directly.
    /// </summary>
    internal sealed class ChooseConflictManagementOption : frmConflictManagementOptions
    {
        internal event Action<Form> HelpShouldBeDisplayed;

        internal ChooseConflictManagementOption(string applicationName)
            : base(applicationName)
        {
        }

        protected override void DisplayHelp()
        {
            var eventHandler = HelpShouldBeDisplayed;
            if (eventHandler != null)
            {
                eventHandler(this);
            }
        }
    }
}
