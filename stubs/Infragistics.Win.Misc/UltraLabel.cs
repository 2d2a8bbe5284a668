// Stand-in for Infragistics' Infragistics.Win.Misc.UltraLabel (113's APN checker dialog), written from the callers: a label that draws its
// text wrapped, aligned and coloured as its appearance says.
using System.Drawing;
using System.Windows.Forms;

namespace Infragistics.Win.Misc
{
    public class UltraLabel : Control
    {
        private Appearance appearance;

        public UltraLabel()
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint
                     | ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor, true);
            SetStyle(ControlStyles.Selectable, false);
            Appearance = new Appearance();
        }

        public Appearance Appearance
        {
            get { return appearance; }
            set
            {
                appearance = value ?? new Appearance();
                appearance.PropChanged += (s, e) => Invalidate();
                Invalidate();
            }
        }

        protected override void OnTextChanged(System.EventArgs e) { Invalidate(); base.OnTextChanged(e); }

        /// <summary>
        /// Appearance.Image is never drawn here, unlike Infragistics' UltraLabel, which shows the
        /// image beside the text.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            if (!appearance.BackColor.IsEmpty) using (var brush = new SolidBrush(appearance.BackColor)) e.Graphics.FillRectangle(brush, ClientRectangle);
            var flags = TextFormatFlags.WordBreak
                | (appearance.TextHAlign == HAlign.Center ? TextFormatFlags.HorizontalCenter : appearance.TextHAlign == HAlign.Right ? TextFormatFlags.Right : TextFormatFlags.Left)
                | (appearance.TextVAlign == VAlign.Middle ? TextFormatFlags.VerticalCenter : appearance.TextVAlign == VAlign.Bottom ? TextFormatFlags.Bottom : TextFormatFlags.Top);
            // A disabled label always draws in the system grey-text colour, whereas Infragistics
            // uses the appearance's ForeColorDisabled when it is set.
            var fore = !Enabled ? SystemColors.GrayText : appearance.ForeColor.IsEmpty ? ForeColor : appearance.ForeColor;
            TextRenderer.DrawText(e.Graphics, Text, Font, ClientRectangle, fore, flags);
        }
    }
}
