/*
 * Describes one log entry to paint in a RichTextBox: its text, the selection start, length and
 * color used to highlight it, its line number and its matches.
 */
namespace Galrotro.MisaliaDebug
{
    using System.Windows.Forms;
    using System.Drawing;
    using System.Collections.Generic;

    /// <summary>The display unit needed for drawing into a RichTextBox-Control.</summary>
    public interface ILogEntry
    {
        string Text { get; set; }

        int SelectionStart { get; set; }

        int SelectionLength { get; set; }

        Color SelectionColor { get; set; }

        int LineNumber { get; set; }

        List<Matches> Hits { get; set; }
    }
}
