/*
 * Message box request. The type, caption, text, icon, topmost flag and button texts are read-only
 * inputs. Option1IsChosen is the only settable member and carries the choice back.
 */
using System.Windows.Forms;

namespace Galrotro.Gui.Interfaces.Common
{
    public interface IDisplayMessageArguments
    {
        MessageType Type { get; }
        string MessageBoxCaption { get; }
        string MessageBoxText { get; }

        MessageBoxIcon Icon { get; }

        bool TopMost { get; }
        string OptionButton1Text { get; }
        string CancelButtonText { get; }

        bool Option1IsChosen { get; set; }
    }
}
