/*
 * A rich text box that never keeps focus and ignores being enabled while disabled; MakeBold
 * toggles bold on the first case-insensitive match of a string.
 */
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

namespace Galrotro.View.Shared
{
    public class NotFocusableRichTextBox : RichTextBox
    {
        private static readonly UserInterfaceLog logger = UserInterfaceLog.GetLogger();
        private const int WM_SETFOCUS = 0x0007;
        private const int WM_KILLFOCUS = 0x0008;
        private const int WM_ENABLE = 0x0A;

        public void MakeBold(string s)
        {     
            // A null argument throws here, outside the try; an empty one matches at 0 and selects
            // nothing.
            int start = Text.IndexOf(s, System.StringComparison.OrdinalIgnoreCase);
            if (start < 0)
            {
                return;
            }

            int length = s.Length;

            try
            {
                Select(start, length);
                // SelectionFont is null when the selection mixes fonts, so the control font is
                // used instead; a match that is already bold becomes regular.
                Font selectionFont = SelectionFont ?? Font;
                FontStyle fontStyle = selectionFont.Bold ? FontStyle.Regular : FontStyle.Bold;
                Font boldFont = new Font(selectionFont, fontStyle);
                SelectionFont = boldFont;
            }
            catch (System.ArgumentOutOfRangeException ex)
            {
                logger.Log(TraceLevel.Warning, ex, "Failed to make font bold");
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            e.Graphics.TextRenderingHint = Fonts.GetFonts().TextRenderingHint;
            base.OnPaint(e);
        }

        protected override void WndProc(ref Message m)
        {
            switch (m.Msg)
            {
                case WM_SETFOCUS:
                    // Focus arriving is rewritten as focus lost before the base class handles it.
                    m.Msg = WM_KILLFOCUS;
                    break;

                case WM_ENABLE:
                    // The enable message is dropped while Enabled is false.
                    if (!Enabled)
                    {
                        /* Do not enable this control as the base class sometimes tries to */
                        return;
                    }
                    break;
            }

            base.WndProc(ref m);
        }
    }
}
