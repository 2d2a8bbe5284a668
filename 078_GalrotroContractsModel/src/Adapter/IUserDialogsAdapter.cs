using System.Windows.Forms;

namespace Galrotro.Contracts.Adapter
{
    /// <summary>
    /// The host's user dialogs that the models open: help pages and the PIN change.
    /// </summary>
    public interface IUserDialogsAdapter
    {
        /// <summary>
        /// Form used as owner for the dialogs.
        /// </summary>
        Form MainForm { get; }

        /// <summary>
        /// Shows the HTML file under the caption; showHelpSupport adds the help and support part.
        /// </summary>
        void ShowHtmlFile(string fn, string caption, bool showHelpSupport);

        /// <summary>
        /// Opens the PIN change dialog; enterNewPin asks for a new PIN.
        /// </summary>
        void ToolsChangePIN(bool enterNewPin);
    }
}
