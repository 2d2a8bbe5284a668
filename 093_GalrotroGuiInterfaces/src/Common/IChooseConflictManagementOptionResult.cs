/*
 * Dialog outcome: the chosen conflict handling as Auto, Manual and Ignore flags, plus the
 * DialogResult.
 */
using System.Windows.Forms;

namespace Galrotro.Gui.Interfaces.Common
{
    public interface IChooseConflictManagementOptionResult
    {
        bool Auto { get; set; }
        bool Manual { get; set; }
        bool Ignore { get; set; }
        DialogResult DialogResult { get; set; }
    }
}
