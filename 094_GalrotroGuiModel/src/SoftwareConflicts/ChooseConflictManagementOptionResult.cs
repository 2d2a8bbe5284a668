/*
 * Holds the answer of the conflict management option dialog: three choice flags, Auto, Manual and
 * Ignore, plus the dialog result that decides whether they are acted on.
 */
namespace Galrotro.Gui.Model.SoftwareConflicts
{
    using System.Windows.Forms;
    using Galrotro.Gui.Interfaces.Common;

    internal class ChooseConflictManagementOptionResult : IChooseConflictManagementOptionResult
    {
        public bool Auto
        {
            get; set;
        }

        public bool Manual
        {
            get; set;
        }

        public bool Ignore
        {
            get; set;
        }

        public DialogResult DialogResult
        {
            get; set;
        }
    }
}
